/*
 * Pause screen. Show freezes the game with timeScale 0, swaps in the resume button and shows an
 * interstitial. Resuming runs a 3-2-1 countdown and then restores timeScale 1 and hides the panel.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 游戏暂停面板
/// </summary>
public class PausePanel : MonoBehaviour {

	public UIButton unPauseButton;
	public UILabel unPauseLable;

	void Start () {

	}

	public void Show(){
		Time.timeScale = 0;
		unPauseButton.gameObject.SetActive (true);
		unPauseLable.gameObject.SetActive (false);
		this.gameObject.SetActive (true);
		SDKManager.Instance.ShowInterstitial ();
	}

	void BtnUnPause(){
		Debug.Log ("unPause");
		// The coroutine is started by name, so the string must match the method name exactly.
		StartCoroutine ("unPause");
	}

	IEnumerator unPause(){
		
		unPauseButton.gameObject.SetActive (false);
		unPauseLable.gameObject.SetActive (true);
		unPauseLable.text = "3";
		// Scaled time does not advance at timeScale 0, so each one-second step waits on
		// realtimeSinceStartup instead.
		float pauseEndTime = Time.realtimeSinceStartup + 1f;
		while (Time.realtimeSinceStartup < pauseEndTime) {
			yield return null; // 等待1秒  
		} 
		unPauseLable.text = "2";
		pauseEndTime = Time.realtimeSinceStartup + 1f;
		while (Time.realtimeSinceStartup < pauseEndTime) {
			yield return null; // 等待1秒  
		} 
		unPauseLable.text = "1";
		pauseEndTime = Time.realtimeSinceStartup + 1f;
		while (Time.realtimeSinceStartup < pauseEndTime) {
			yield return null; // 等待1秒  
		}
		Time.timeScale = 1f;
		this.gameObject.SetActive (false);
	}
}
