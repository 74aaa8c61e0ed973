/*
 * Reward popup with three variants: coins, keys and a car. Each Show method activates only its own
 * anchor and, for coins and keys, stores the amount. The matching Button method then pays it,
 * counts one activity claim, closes the activity panel if open, and hides the popup.
 */
using UnityEngine;

public class GameTip : MonoBehaviour {

	public GameObject bounsAnchor;

	public GameObject getCoinAnchor;
	public GameObject getKeyAnchor;
	public GameObject getCarAnchor;

	public UILabel coinNumLabel;
	public UILabel keyNumLabel;

	/// <summary>
	/// These hold the amounts from the last ShowCoinBouns or ShowKeyBouns call and are paid by the
	/// matching button. They are never cleared, so a button pressed again repays the same amount.
	/// </summary>
	private int addCoin;
	private int addKey;

	// Use this for initialization
	void Start () {
	
	}

	public void ShowCoinBouns(int count){
		this.gameObject.SetActive (true);
		getCoinAnchor.SetActive (true);
		getKeyAnchor.SetActive (false);
		getCarAnchor.SetActive (false);

		coinNumLabel.text = "+" + count;
		addCoin = count;
	}

	public void ButtonAddCoin(){
		GameManager.Instance.UpdateCoin (addCoin);
		GameManager.ActivityGetTimes++;
		if (GameManager.Instance.activityPanel.gameObject.activeSelf) {
			GameManager.Instance.activityPanel.Hide (false);
		}
		Hide ();
	}

	public void ShowKeyBouns(int count){
		this.gameObject.SetActive (true);
		getCoinAnchor.SetActive (false);
		getKeyAnchor.SetActive (true);
		getCarAnchor.SetActive (false);

		keyNumLabel.text = "+" + count;
		addKey = count;
	}

	public void ButtonAddKey(){
		GameManager.Instance.UpdateKey (addKey);
		GameManager.ActivityGetTimes++;
		if (GameManager.Instance.activityPanel.gameObject.activeSelf) {
			GameManager.Instance.activityPanel.Hide (false);
		}
		Hide ();
	}

	public void ShowCarBouns(int count){
		this.gameObject.SetActive (true);
		getCoinAnchor.SetActive (false);
		getKeyAnchor.SetActive (false);
		getCarAnchor.SetActive (true);
	}

	/// <summary>
	/// The car reward ignores the shown count; it always unlocks and selects character "014", then
	/// refreshes the menu car.
	/// </summary>
	public void ButtonAddCar(){
		GameManager.ActivityGetTimes++;
		GameManager.Instance.UnLockCharacterById ("014");
		GameManager.mCurrentCharId = "014";
		GameManager.Instance.menuPanel.UpdateMenuCar ();
		if (GameManager.Instance.activityPanel.gameObject.activeSelf) {
			GameManager.Instance.activityPanel.Hide (false);
		}
		Hide ();
	}

	public void Hide(){
		this.gameObject.SetActive (false);
	}
}
