/*
 * Main menu. It shows the selected car, a player-level row and a Chinese or English title, and
 * routes buttons to other panels. It also runs a seven-step daily login gift persisted in
 * PlayerPrefs: "GetDailyGiftNum" counts claims and "GetDailyGiftDay" holds the last claim date. A
 * claim is accepted once per calendar day, and only on the slot matching the current position in
 * the cycle.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class MenuPanel : MonoBehaviour
{
	public GameObject[] MenuCars;
	public GameObject[] DailyIcons;
	public GameObject[] DailyGetIcons;
	public UISprite[] DailyButtonBgs;
	public GameObject[] DailyButtonObjs;
	public GameObject AnchorDailyGift;
	public TweenScale tweenDailyGift;
	public GameObject ClickTitle;

	public GameObject playerLevelAnchor;
	public UILabel playerLevelLast;
	public UILabel playerLevelNow;
	public UILabel playerLevelNext;

	public GameObject titleZH;
	public GameObject titleEN;

	private int getGiftNums;
	/// <summary>
	/// Rewards of 100 or more are paid as coins and smaller ones as keys, so slots 2 and 6 (15 and
	/// 30) give keys.
	/// </summary>
	private int[] dailyGiftRewards = new int[7]{300, 500, 15, 800, 1000, 1200, 30};


	// Use this for initialization
	private void Start ()
	{
		InitDailyGift ();
		UpdatePlayerLevel ();
		// Both Chinese codes show the Chinese title; every other language shows the English one.
		if (Language.CurrentLanguage () == LanguageCode.ZH || Language.CurrentLanguage () == LanguageCode.ZH_CN) {
			titleEN.SetActive (false);
			titleZH.SetActive (true);
		} else {
			titleEN.SetActive (true);
			titleZH.SetActive (false);
		}
	}

	public void Show ()
	{
		this.gameObject.SetActive (true);
		GameManager.Instance.SwitchOnGameLight (GameLightType.TypeMenu);
		UpdateDailyIcon ();
		UpdateMenuCar ();
		UpdatePlayerLevel ();
		if (Language.CurrentLanguage () == LanguageCode.ZH || Language.CurrentLanguage () == LanguageCode.ZH_CN) {
			titleEN.SetActive (false);
			titleZH.SetActive (true);
		} else {
			titleEN.SetActive (true);
			titleZH.SetActive (false);
		}
	}
	
	public void UpdateMenuCar(){
		for (int i = 0; i < MenuCars.Length; i++) {
			// The id is parsed as an array index, so "014" shows MenuCars[14] and hides the rest.
			// A non-numeric id makes int.Parse throw.
			if (int.Parse (GameManager.mCurrentCharId) == i) {
				MenuCars [i].SetActive (true);
			} else {
				MenuCars [i].SetActive (false);
			}
		}
	}

	private void UpdatePlayerLevel(){
		// The level row is hidden at level 1, where the previous level would read 0.
		playerLevelAnchor.SetActive (GameManager.PlayerLevel > 1);
		playerLevelLast.text = (GameManager.PlayerLevel - 1).ToString ();
		playerLevelNow.text = GameManager.PlayerLevel.ToString ();
		playerLevelNext.text = (GameManager.PlayerLevel + 1).ToString ();
	}


	public void Hide(){
		GameManager.Instance.newGamePanel.gameObject.SetActive (false);
		this.gameObject.SetActive (false);
	}



	void InitDailyGift(){
		getGiftNums = PlayerPrefs.GetInt ("GetDailyGiftNum", 0);
		// The stored count can reach 7 after a full cycle; the modulo turns 7 back into 0 to start
		// a new cycle.
		getGiftNums = getGiftNums % 7;
		UpdateDailyIcon ();
	}


	public void ShowDailyGift(){
		// The gift panel does not open over an open activity panel.
		if (GameManager.Instance.activityPanel.gameObject.activeSelf) {
			return;
		}
		tweenDailyGift.enabled = true;
		tweenDailyGift.Reset ();
		AnchorDailyGift.SetActive (true);
		ClickTitle.SetActive (false);
		playerLevelAnchor.SetActive (false);
	}

	public void HideDailyGift(){
		AnchorDailyGift.SetActive (false);
		ClickTitle.SetActive (true);
		playerLevelAnchor.SetActive (GameManager.PlayerLevel > 1);
	}

	private void GetDailyGift(int index = 0){
		DateTime lastGetTime;
		// When no date is stored, it is seeded as yesterday so a first claim succeeds today. The
		// date is written and parsed as a short date string in the current culture.
		if (!String.IsNullOrEmpty (PlayerPrefs.GetString ("GetDailyGiftDay"))) {
			lastGetTime =  DateTime.Parse (PlayerPrefs.GetString ("GetDailyGiftDay"));
		} else {
			lastGetTime = DateTime.Now.Date.AddDays (-1);
			PlayerPrefs.SetString("GetDailyGiftDay",lastGetTime.ToShortDateString());
			PlayerPrefs.Save();
		}
		// A claim is allowed only when now is later than the stored date and the date differs.
		if (DateTime.Compare (DateTime.Now, lastGetTime) > 0) {
			if (DateTime.Now.Date != lastGetTime.Date) {
				//goto get gitft
			} else {
				return;
			}
		} else {
			return;
		}

		getGiftNums = PlayerPrefs.GetInt ("GetDailyGiftNum", 0);

		// Only the slot at the current cycle position pays; any other slot plays the wrong-button
		// sound. DailyButton1 relies on the default index 0.
		if (index != getGiftNums % 7) {
			SoundManager.Instance.PlaySoundByType (GameSoundType.UIButtonWrong);
			return;
		}
		getGiftNums = getGiftNums % 7;
		if (dailyGiftRewards [getGiftNums] >= 100) {
			GameManager.Instance.UpdateCoin (dailyGiftRewards [getGiftNums]);
		} else {
			GameManager.Instance.UpdateKey (dailyGiftRewards [getGiftNums]);
		}

		DailyGetIcons [getGiftNums].GetComponent<TweenScale> ().Reset ();
		DailyGetIcons [getGiftNums].GetComponent<TweenScale> ().enabled = true;
		SoundManager.Instance.PlaySoundByType (GameSoundType.UIOpenGift);
		// After the seventh claim this becomes 7, so all seven icons show as collected until
		// InitDailyGift wraps it to 0 on the next Start.
		getGiftNums++;


		PlayerPrefs.SetInt ("GetDailyGiftNum", getGiftNums);


		// Only the date is stored, so the next claim needs a later calendar day, not a full 24
		// hours.
		PlayerPrefs.SetString("GetDailyGiftDay",DateTime.Now.Date.ToShortDateString());

		PlayerPrefs.Save ();
		UpdateDailyIcon ();
		HideDailyGift ();
	}


	/// <summary>
	/// Slots before the claim count show as collected, and the slot at the count gets the highlight
	/// sprite and a pulsing tween. The highlight is removed again when today's gift has already
	/// been claimed. The stored date is re-read, and seeded if missing, on every iteration.
	/// </summary>
	private void UpdateDailyIcon(){
		for (int i = 0; i < DailyIcons.Length; i++) {
			if (i < getGiftNums) {
				DailyIcons [i].SetActive (false);
				DailyGetIcons [i].SetActive (true);
			} else {
				DailyIcons [i].SetActive (true);
				DailyGetIcons [i].SetActive (false);
			}

			if (i == getGiftNums) {
				DailyButtonBgs [i].spriteName = "button_zs_01_small";
				DailyButtonObjs [i].GetComponent<TweenScale> ().enabled = true;
			} else {
				DailyButtonBgs [i].spriteName = "k_hs_jb_small";
				DailyButtonObjs [i].GetComponent<TweenScale> ().enabled = false;
			}
			DateTime lastGetTime;
			if (!String.IsNullOrEmpty (PlayerPrefs.GetString ("GetDailyGiftDay"))) {
				lastGetTime =  DateTime.Parse (PlayerPrefs.GetString ("GetDailyGiftDay"));
			} else {
				lastGetTime = DateTime.Now.Date.AddDays (-1);
				PlayerPrefs.SetString("GetDailyGiftDay",lastGetTime.ToShortDateString());
				PlayerPrefs.Save();
			}
			if (DateTime.Compare (DateTime.Now, lastGetTime) > 0) {
				if (DateTime.Now.Date != lastGetTime.Date) {
					//goto get gitft
				} else {
					DailyButtonBgs [i].spriteName = "k_hs_jb_small";
					DailyButtonObjs [i].GetComponent<TweenScale> ().enabled = false;
				}
			} else {
				DailyButtonBgs [i].spriteName = "k_hs_jb_small";
				DailyButtonObjs [i].GetComponent<TweenScale> ().enabled = false;
			}
		}
	}

	//按钮事件

	public void BtnActivity(){
		GameManager.Instance.activityPanel.Show (false);
	}

	public void BtnDailyLogin(){
		ShowDailyGift ();
	}

	public void BtnCharacter(){
		GameManager.Instance.menuPanel.Hide ();
		GameManager.Instance.characterPanel.Show ();
		CameraManager.Instance.ChangeToCameraChar ();
	}

	public void BtnBallChar(){
		GameManager.Instance.menuPanel.Hide ();
		GameManager.Instance.ballPanel.Show ();
		CameraManager.Instance.ChangeToCameraBall ();
	}

	public void BtnSetting(){
		GameManager.Instance.menuPanel.Hide ();
		GameManager.Instance.settingPanel.Show ();
	}

	public void BtnEveryPlay(){
		GameManager.Instance.menuPanel.Hide ();
		GameManager.Instance.everyPlayPanel.Show ();
	}

	public void BtnGacha(){
		Hide ();
		GameManager.Instance.prizePanel.Show ();
	}

	public void BtnStartGame(){
		GameManager.Instance.StartGame ();
	}

	public void BtnRank(){
		// It connects first if needed, then shows leaderboards without waiting for the connection
		// result.
		if (!SDKManager.Instance.GameServerIsConnected ()) {
			SDKManager.Instance.GameCenterConnect();
		}
		SDKManager.Instance.ShowLeaderboards ();
	}

	public void DailyButton1(){
		GetDailyGift ();
	}

	public void DailyButton2(){
		GetDailyGift (1);
	}

	public void DailyButton3(){
		GetDailyGift (2);
	}

	public void DailyButton4(){
		GetDailyGift (3);
	}

	public void DailyButton5(){
		GetDailyGift (4);
	}

	public void DailyButton6(){
		GetDailyGift (5);
	}

	public void DailyButton7(){
		GetDailyGift (6);
	}
}
