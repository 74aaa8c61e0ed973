/*
 * Each time the object is enabled, waits 0.1 s and then activates every Destructible beneath it,
 * inactive ones included, one per frame.
 */
using UnityEngine;
using System.Collections;

public class GroupMark : MonoBehaviour {
	void OnEnable () {
		StartCoroutine(InitGroup());
	}
	private IEnumerator InitGroup() {
		yield return new WaitForSeconds(0.1F);
		Destructible[] destructibles = transform.GetComponentsInChildren<Destructible>(true);
		for (int i = 0; i < destructibles.Length; i ++) {
			destructibles[i].gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();
		}
	}
}
