/*
 * Spinning gift chest. OnEnable resets it closed and picks a random reward mesh and one random
 * gift object to display. OpenBox sets the open flag, which GiftPanel checks, speeds up the spin
 * and replays the scale tween. DestoryBox shows the particle effect and hides the chest.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class PrizeBox : MonoBehaviour {

	/// <summary>
	/// 宝箱shake
	/// </summary>
	public TweenScale meshScale;
	/// <summary>
	/// 宝箱特效
	/// </summary>
	public ParticleSystem prizeEffect;
	/// <summary>
	/// 宝箱奖励的模型
	/// </summary>
	public GameObject meshGift;
	/// <summary>
	/// 奖励
	/// </summary>
	public List<Mesh> giftMeshs;
	/// <summary>
	/// 车模型
	/// </summary>
	public List<GameObject> giftObjMeshs;

	[HideInInspector]
	public bool open;

	// Use this for initialization
	void Start () {
	
	}

	private void OnEnable(){
		open = false;
		meshScale.enabled = false;
		meshScale.gameObject.transform.localScale = Vector3.one;
		// The mesh is swapped only when there are at least two choices.
		if (meshGift != null && giftMeshs.Count > 1) {
			meshGift.GetComponent<MeshFilter> ().mesh = giftMeshs [UnityEngine.Random.Range (0, giftMeshs.Count)];
		}
		for (int i = 0; i < giftObjMeshs.Count; i++) {
			giftObjMeshs [i].SetActive (false);
		}
		if (giftObjMeshs.Count > 0) {
			giftObjMeshs [UnityEngine.Random.Range (0, giftObjMeshs.Count)].SetActive (true);
		}
	}

	public void OpenBox(){
		open = true;
		meshScale.gameObject.SetActive (true);
		meshScale.Reset ();
		meshScale.enabled = true;
	}

	private void DestoryBox(){
		prizeEffect.gameObject.SetActive (true);
		this.gameObject.SetActive (false);
	}

	void Update(){
		if (open) {
			// Rotation is in degrees per frame, so the spin speed (12 open, 1 closed) depends on
			// frame rate.
			gameObject.transform.Rotate(Vector3.up, 12f);
		} else {
			gameObject.transform.Rotate(Vector3.up, 1f);
		}
	}
}
