/*
 * Shows a tip popup. ShowTips restarts the popup's tween, hides every child, then shows either one
 * random tip or the number object, depending on whether kills is above zero.
 */
using UnityEngine;

public class GameTips : MonoBehaviour {

	public GameObject tipObject;

	public GameObject tipChildNumObject;
	public GameObject[] tipChildbject;	

	void Start () {
		tipObject.SetActive(false);
	}
	
	public void ShowTips(int kills = 0) {
		tipObject.SetActive(true);
		tipObject.GetComponent<UITweener>().Reset();
		tipObject.GetComponent<UITweener>().enabled = true;

		for (int i = 0; i < tipChildbject.Length; i ++) {
			tipChildbject[i].SetActive(false);
		}
		tipChildNumObject.SetActive(false);

		// With kills at 0 or below, a random tip is chosen. tipChildbject must not be empty,
		// because the int Range excludes its upper bound and picks an index from 0 to Length-1.
		if (kills <= 0) {
			int randomTips = Random.Range(0, tipChildbject.Length);
			tipChildbject[randomTips].SetActive(true);
		} else {
			tipChildNumObject.SetActive(true);
		}
	}
}
