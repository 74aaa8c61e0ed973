/*
 * Promotion popup. On Start it randomly shows one of three panels, and each play button opens that
 * panel's link with Application.OpenURL and then closes the popup. The roll is made once per
 * Start, so re-enabling the object keeps the same panel.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class NewGamePanel : MonoBehaviour {

	public GameObject obj1;
	public GameObject obj2;
	public GameObject obj3;

	private string googleStoreUrl1 = "https://play.google.com/store/apps/details?id=com.meltavik.rollingninja";

	private string googleStoreUrl2 = "https://play.google.com/store/apps/details?id=com.meltavik.squashybug";

	private string googleStoreUrl3 = "https://play.google.com/store/apps/details?id=com.meltavik.loopcar";


	// Use this for initialization
	void Start () {

		// These are the default lower bounds, highest first. Because thresholdsText is empty, the
		// parsing branch is skipped. A comma list would overwrite entries in order, and more than
		// three parts would overflow the array.
		int[] thresholds = new int[3]{65, 35, 0};
		string thresholdsText = string.Empty;
		if (thresholdsText != string.Empty) {
			string[] thresholdParts = thresholdsText.Split(',');
			for(int i = 0; i < thresholdParts.Length; i++){
				thresholds[i] = int.Parse(thresholdParts[i]);
			}
		}
		// roll is 0 to 99. Values 65 to 99 (35%) show obj1, 35 to 64 (30%) show obj2, and 0 to 34
		// (35%) show obj3.
		int roll = UnityEngine.Random.Range (0, 100);
		if (roll >= thresholds [0]) {
			obj1.SetActive (true);
			obj2.SetActive (false);
			obj3.SetActive (false);
		} else if (roll >= thresholds[1]) {
			obj1.SetActive (false);
			obj2.SetActive (true);
			obj3.SetActive (false);
		} else {
			obj1.SetActive (false);
			obj2.SetActive (false);
			obj3.SetActive (true);
		}
	}

	public void ButtonClose(){
		this.gameObject.SetActive (false);
	}

	public void ButtonPlay1 () {
		Application.OpenURL(googleStoreUrl1);
		this.gameObject.SetActive (false);
	}

	public void ButtonPlay2 () {
		Application.OpenURL(googleStoreUrl2);
		this.gameObject.SetActive (false);
	}

	public void ButtonPlay3 () {
		Application.OpenURL(googleStoreUrl3);
		this.gameObject.SetActive (false);
	}
}
