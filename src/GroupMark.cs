using UnityEngine;
using System.Collections;

public class GroupMark : MonoBehaviour {
	void OnEnable () {
		StartCoroutine(InitGroup());
	}
	private IEnumerator InitGroup() {
		yield return new WaitForSeconds(0.1F);
		// Includes inactive children and turns one Destructible on per frame, spreading the
		// activation cost.
		Destructible[] dust = transform.GetComponentsInChildren<Destructible>(true);
		for (int i = 0; i < dust.Length; i ++) {
			dust[i].gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();
		}
	}
}
