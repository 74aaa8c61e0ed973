/*
 * Turret behaviour. Each frame in GameRun it scans the Destructible layer, picks the nearest hit,
 * swings mFireBody toward it and fires. Shots happen only while the player is within mLookAtArea.
 * On each cooldown of sourceRateOfFire seconds it spawns one bullet per fire point through
 * Projectiles, plus an optional sound and muzzle flash.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankSkill: MonoBehaviour {

	[Header("Fire")]
	public Transform mFireBody;
	public List<Transform> mFirePoint;
	public GameObject mBullet;
	public GameObject muzzleFlash;

	public float mLookAtArea = 10f;
	public bool mIsLookAtPlayer = false;
	public float sourceRateOfFire;
	private float cooldown;
	private List<Collider> closeColliders;

	void Start () {
		closeColliders = new List<Collider> ();
	}
	
	void Update () {

		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;

		AtkCondition ();
	}

	public void AtkCondition() {
		// Targets must be one unit closer than the scan radius. With mLookAtArea at 10, the sphere
		// reaches 10, but only objects whose position is within 9 qualify.
		float searchRadius = mLookAtArea - 1f;
		GameObject closeObj = null;
		
		Collider[] colliders = Physics.OverlapSphere(gameObject.transform.position, mLookAtArea, LayerMask.GetMask("Destructible"));
		
		closeColliders.Clear();
		
		for (int i = 0; i < colliders.Length; ++i) {
			if (Vector3.Distance(transform.position, colliders[i].gameObject.transform.position) <= searchRadius) {
				closeColliders.Add(colliders[i]);
			}
		}
		
		if (closeColliders.Count > 0) {
			// Linear search for the smallest distance; on a tie, the earlier collider is kept.
			float dis = Vector3.Distance(transform.position, closeColliders[0].gameObject.transform.position);
			closeObj = closeColliders[0].gameObject;
			for (int i = 1; i < closeColliders.Count; ++i) {
				if (Vector3.Distance(transform.position, closeColliders[i].gameObject.transform.position) < dis) {
					dis = Vector3.Distance(transform.position, closeColliders[i].gameObject.transform.position);
					closeObj = closeColliders[i].gameObject;
				}
			}
		}
		
		if (closeObj != null) {
			LookAtTarget (closeObj);
			Fire ();
		}
	}
	
	void LookAtTarget(GameObject obj) {
		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;
		
		if (Vector3.Distance(transform.position, obj.transform.position) < mLookAtArea) {
			Vector3 targetPos = obj.transform.position;
			targetPos.y = mFireBody.position.y;
			Quaternion targetRotation = Quaternion.LookRotation(targetPos - transform.position);
			// Slerp by deltaTime * 5 closes about 8% of the remaining angle per frame at 60 fps,
			// so the turret eases into its aim.
			mFireBody.rotation = Quaternion.Slerp(mFireBody.rotation, targetRotation, Time.deltaTime * 5f);
		}
	}
	
	void Fire() {
		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;
		
		if (GameManager.Instance.mPlayer != null) {
			if (Vector3.Distance(transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) > mLookAtArea) {
				return;
			}
		}
		
		// cooldown only counts down on frames that reach this line. Frames with no target, or with
		// the player out of range, do not advance the next shot.
		cooldown = Mathf.Max (0, cooldown - Time.deltaTime);		
		if (cooldown == 0) {
			cooldown = sourceRateOfFire;
			for (int i = 0; i < mFirePoint.Count; ++i) {
				GameObject obj = Projectiles.Create(mBullet, mFirePoint[i].position);
				obj.transform.rotation = mFireBody.rotation;
				if (mFirePoint[i].GetComponent<AudioSource>() != null) {
					mFirePoint[i].GetComponent<AudioSource>().Play();
				}
				if (muzzleFlash != null) {
					Effects.Create(muzzleFlash, mFirePoint[i].position, true);
				}
			}
		}
	}
}
