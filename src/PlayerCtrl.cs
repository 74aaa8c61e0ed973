/*
 * Drives the player. In GameRun it ramps speed up to runSpeed, turns from keys or the
 * TurnLeft/TurnRight flags, and moves forward each frame. Collisions subtract health, and a
 * repeating HurtPower call subtracts 2 power every 0.8 seconds. When either bar reaches zero, a
 * one-time revive through PreRevive is offered if the score and ad checks pass; otherwise GameOver
 * runs after 0.1 seconds and stops the drain. PayerRevive refills both bars and starts a
 * three-second invulnerable, blinking window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerCtrl: Avatar {

	/// <summary>
	/// Set to this instance in Awake, so the last PlayerCtrl to wake is the one other scripts
	/// reach.
	/// </summary>
	public static PlayerCtrl rc;
	public static float rot = 1f;

	public bool isTank = false;
	public Rigidbody mChainHook;
	public GameObject mBrokenEffect;

	public float rotRange;
	public float myTime;

	public float health;
	public float power;

	public float speed = 15f;
	public float runSpeed = 15f;
	public float rotSpeed = 90f;
	public float forceSpeed = 15f;
	public float maxSpeed = 5f;

	public float healthMax = 100f;
	public float powerMax = 100f;

	private Rigidbody myRig;

	private ChainBall chainBall;

	private bool isRevive = false;
	private bool reviveOffered = false;
	private bool tLeft = false;
	private bool tRight = false;

	void Awake () {
		rc = this;
		myRig = GetComponent<Rigidbody> ();
		tLeft = false;
		tRight = false;
		reviveOffered = false;

		health = healthMax;
		power = powerMax;
		// The drain starts 0.2 seconds after waking. At 2 power per tick and a powerMax of 100, a
		// full bar empties in 50 ticks, about 40 seconds, unless it is refilled.
		InvokeRepeating ("HurtPower", 0.2f ,0.8f);
	}
	
	public void InitChainBall(ChainBall chainBallPrefab) {
		// Tanks get no chain ball, so chainBall stays null and every later if (chainBall) check
		// skips.
		if (isTank)
			return;
		chainBall = Instantiate (chainBallPrefab);
		chainBall.gameObject.transform.position = transform.position;
		chainBall.SetHook (mChainHook);
	}
	
	public void ClearChainBall() {
		if (chainBall) {
			Destroy(chainBall.gameObject);
		}
	}

	public void TurnLeft(bool left){
		tLeft = left;
	}

	public void TurnRight(bool right){
		tRight = right;
	}

	void Update () {

		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;
		
		// Falling below y = -5 destroys the player and its chain ball through DestoryObj.
		if (transform.position.y < -5) {
			DestoryObj();
		}

		if (GameManager.Instance.mGameState == GameState.GameFail)
			return;

		if (GameManager.Instance.isReviveShow)
			return;

		if (GameManager.Instance.mGameState == GameState.GameRun) {
			// Speed climbs by 5 units per second and is then held at runSpeed; going from 5 to 15
			// takes 2 seconds.
			if (speed < runSpeed) {
				speed += Time.deltaTime * 5f;
			} else {
				speed = runSpeed;
			}
		}
		if (Input.GetKey (KeyCode.A) || tLeft || Input.GetKey(KeyCode.LeftArrow)) {
			transform.Rotate (Vector3.up * -rotSpeed * Time.deltaTime * rot);
		}
		if (Input.GetKey (KeyCode.D) || tRight || Input.GetKey(KeyCode.RightArrow)) {
			transform.Rotate (Vector3.up * rotSpeed * Time.deltaTime * rot);
		}
		
		transform.position += transform.forward * speed * Time.deltaTime;

		// The damage effect shows while either bar is under a fifth of its maximum (below 20 of
		// 100), and it hides once both bars are back at or above that level.
		if (mBrokenEffect != null && !mBrokenEffect.activeSelf) {
			if (health < healthMax / 5f || power < powerMax / 5f) {
				mBrokenEffect.SetActive (true);
			}
		}
		if (mBrokenEffect != null && mBrokenEffect.activeSelf) {
			if (health >= healthMax / 5f && power >= powerMax / 5f) {
				mBrokenEffect.SetActive (false);
			}
		}
	}

	void OnTriggerEnter(Collider coll) {

		// Light objects (destructionWeight below 5) are broken and cost their attack damage.
		// Heavier ones deal healthMax, which empties any health at or below the maximum.
		if (coll.tag == "Monster" || coll.tag  == "Civilian") {
			if (coll.GetComponent<Destructible> ().destructionWeight < 5) {
				coll.GetComponent<Destructible> ().Hurt ();
				Hurt (coll.GetComponent<Destructible> ().mAttackDamage);
			} else {
				Hurt(healthMax);
				SoundManager.Instance.PlaySoundByType(GameSoundType.PlayerDie);
			}
		}
	}

	public void PowerScore(float share){
		AddPower(powerMax * share);
	}

	/// <summary>
	/// Ignored outside GameRun, while the revive prompt shows, and during the post-revive window.
	/// Deaths with isRiver set never get a revive offer.
	/// </summary>
	public void Hurt(float damage, bool isRiver = false) {
		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;

		if (GameManager.Instance.isReviveShow)
			return;

		if (isRevive)
			return;

		health -= damage;
		GameManager.Instance.gamePanel.UpdateBloodBar (health / healthMax, false);
		// The cast applies before the negation, so 12.7 damage is shown as -12.
		GameManager.Instance.gamePanel.UpdatePlayerBlood ((int) damage * -1);

		if (health <= 0) {
			// reviveOffered is only cleared in Awake, so after the first offer any later death
			// goes straight to GameOver.
			if (!isRiver && GameManager.HighScore > 0 && GameManager.Score >= 30 && CanPlayAds() && !reviveOffered) {
				GameManager.Instance.PreRevive();

				if (chainBall) {
					chainBall.StopBall();
				}
				reviveOffered = true;
			} else {
				if (chainBall) {
					chainBall.StopBall();
				}
				Invoke("GameOver", 0.1f);
			}
		}
	}

	public void HurtToDie() {
		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;
		
		if (GameManager.Instance.isReviveShow)
			return;
		
		health = 0;
		GameManager.Instance.gamePanel.UpdateBloodBar (health / healthMax, false);

		if (chainBall) {
			chainBall.StopBall();
		}
		Invoke("GameOver", 0.1f);
	}

	private bool CanPlayAds() {
		return SDKManager.Instance.CanPlayVideoAd ();
	}

	public void PayerDie() {
		if (chainBall) {
			chainBall.StopBall();
		}
		Invoke("GameOver", 0.1f);
	}

	public void PayerRevive() {
		GameManager.Instance.hasRevive = true;

		isRevive = true;
		Invoke ("CancelReviveState", 3f);
		if (chainBall) {
			chainBall.StartBall();
		}

		// AddBlood clamps to healthMax, so 999 fills health when the state is GameRun. isRevive
		// blocks Hurt until CancelReviveState runs 3 seconds later.
		AddBlood (999);
		AddPower (powerMax);

		StartCoroutine (PlayerIsReviving ());
	}

	/// <summary>
	/// Toggles the renderers under the object found by the name Mesh every 0.1 seconds while
	/// isRevive holds, then leaves them visible.
	/// </summary>
	IEnumerator PlayerIsReviving() {
		while (isRevive) {
			SetChildMeshRenderVisible(GameObject.Find("Mesh"), false);
			yield return new WaitForSeconds(0.1f);
			SetChildMeshRenderVisible(GameObject.Find("Mesh"), true);
			yield return new WaitForSeconds(0.1f);
		}
		SetChildMeshRenderVisible(GameObject.Find("Mesh"), true);
	}

	void SetChildMeshRenderVisible(GameObject child, bool visible) {
		MeshRenderer[] render = child.GetComponentsInChildren<MeshRenderer> ();
		for (int i = 0; i < render.Length; ++i) {
			render[i].enabled = visible;
		}
	}

	void CancelReviveState() {
		isRevive = false;
		StopCoroutine (PlayerIsReviving ());
	}

	public void AddBlood(float amount) {
		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;

		health += amount;
		// The popup shows the raw amount before clamping, so AddBlood(999) displays 999 even when
		// less health is restored.
		GameManager.Instance.gamePanel.UpdatePlayerBlood ((int) amount);
		if (health > healthMax) {
			health = healthMax;
		} 
		GameManager.Instance.gamePanel.UpdateBloodBar (health / healthMax, true);
	}

	public void AddPower(float amount) {
		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;
		
		power += amount;
		if (power > powerMax) {
			power = powerMax;
		}
		
		GameManager.Instance.gamePanel.UpdatePowerBar (power / powerMax, true);
	}

	public void HurtPower() {
		if (GameManager.Instance.mGameState != GameState.GameRun)
			return;
		
		if (GameManager.Instance.isReviveShow)
			return;

		power -= 2;
		GameManager.Instance.gamePanel.UpdatePowerBar (power / powerMax, false);
		if (power <= 0) {
			if (GameManager.HighScore > 0 && GameManager.Score >= 30 && CanPlayAds() && !reviveOffered) {
				GameManager.Instance.PreRevive();

				if (chainBall) {
					chainBall.StopBall();
				}
				reviveOffered = true;
			} else {
				if (chainBall) {
					chainBall.StopBall();
				}
				Invoke("GameOver", 0.1f);
			}
		}
	}

	private void GameOver(){
		GameManager.Instance.GameOver(false);
		// Cancelling the repeating HurtPower keeps the drain from reaching zero again after the
		// game has ended.
		CancelInvoke ("HurtPower");
	}

	public override void DestoryObj()
	{
		base.DestoryObj ();
		Destroy(this.gameObject);
		if (chainBall != null) {
			Destroy(chainBall.gameObject);
		}
	}
}
