/*
 * Gift-box screen. OnEnable resets it to a closed box with the pre-open button visible.
 * PrizeButton opens the box and, 0.8 s later, SplashEffect runs RandPrize. That awards and
 * persists the coins, records the free spin and swaps to the post-open buttons. Disabling the
 * panel turns off the light, box anchor and effect.
 */
using UnityEngine;
using DG.Tweening;

public class GiftPanel : MonoBehaviour {

	public GameObject prizeLight;
	public GameObject prizeBoxAncthor;
	public GameObject effect;
	public PrizeBox prizeBox;
	public GameObject BtnPre;
	public GameObject BtnBehind;

	public GameObject giftContent;
	public UILabel giftLabel;
	public UILabel buttomTip;
	public TweenAlpha splash;

	// Use this for initialization
	void Start () {

	}

	public void Show(){
		this.gameObject.SetActive (true);
	}

	public void Hide(){
		this.gameObject.SetActive (false);
	}

	void OnEnable(){
		effect.SetActive (false);
		prizeBox.gameObject.SetActive (true);
		GameManager.Instance.SwitchOnGameLight (GameLightType.TypeGacha);
		prizeBoxAncthor.SetActive (true);
		giftContent.SetActive (false);
		splash.enabled = false;
		splash.gameObject.SetActive (false);
		BtnPre.SetActive (true);
		BtnBehind.SetActive (false);
		buttomTip.gameObject.SetActive (false);
		// prizeLight is optional and only toggled when assigned.
		if (prizeLight) {
			prizeLight.SetActive (true);
		}
	}

	void OnDisable(){
		if (prizeLight) {
			prizeLight.SetActive (false);
		}
		if (prizeBoxAncthor) {
			prizeBoxAncthor.SetActive (false);
		}
		if (effect) {
			effect.SetActive (false);
		}
	}

	void Update(){
		if(Input.GetMouseButtonDown(0)){
			if(!prizeBox.open){
			}
		}
	}

	void SplashEffect(){
		splash.gameObject.SetActive (true);
		splash.enabled = true;
		splash.Reset ();
		RandPrize ();
	}

	/// <summary>
	/// The very first prize (stored stage 0) pays GameManager.mGachaGold. Later prizes use
	/// Random.Range(30, 65), which for ints returns 30 to 64 inclusive. The stage counter only
	/// matters as zero versus non-zero.
	/// </summary>
	void RandPrize(){
		effect.SetActive (true);
		int gold = 30;
		int stage = PlayerPrefs.GetInt ("PrizeStage", 0);
		if (stage == 0) {
			gold = GameManager.mGachaGold;
		} else {
			gold = UnityEngine.Random.Range (30, 65);
		}
		stage++;
		GameManager.Instance.UpdateCoin (gold);
		giftLabel.text = gold + "@";
		giftContent.SetActive (true);
		giftContent.GetComponent<TweenScale>().Reset();
		giftContent.GetComponent<TweenScale> ().enabled = true;
		PlayerPrefs.SetInt ("PrizeStage", stage);
		PlayerPrefs.Save ();
		GameManager.Instance.SetLastFreeSpinDateAsNow();

		buttomTip.gameObject.SetActive (true);
		SoundManager.Instance.PlaySoundByType (GameSoundType.UIOpenGift);
		BtnPre.SetActive (false);
		BtnBehind.SetActive (true);
	}

	void PrizeButton(){
		// The open flag makes repeated presses ignored, so a prize is scheduled only once per box.
		if(!prizeBox.open){
			prizeBox.OpenBox();
			// The delay runs on scaled time, so a paused timeScale would hold the prize back.
			Invoke ("SplashEffect", 0.8f);
		}
	}

	void PlayButton(){
		this.gameObject.SetActive (false);
		GameManager.Instance.endPanel.Show (false);
	}

	void CloseButton(){
		this.gameObject.SetActive (false);
		GameManager.Instance.endPanel.Show (false);
	}
}
