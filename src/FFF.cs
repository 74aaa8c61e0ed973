/*
 * Enemy that homes on the player: each frame it turns its forward vector toward the player by at
 * most rotSpeed degrees per second, then moves forward at speed. Being hurt removes it, spawns
 * blood and pays out score and player power. Touching the player deals atk damage.
 */
using UnityEngine;

public class FFF: Avatar {

	public float speed = 15f;
	public float rotSpeed = 90f;
	public float smoothTime = 0.3f;
	public int myScore = 1;
	/// <summary>
	/// Fraction of the player's powerMax that is added on death through PowerScore. With powerMax
	/// at 100, 0.05 adds 5 power.
	/// </summary>
	public float ps = 0.05f;

	public Transform player;
	private Vector3 target;
	public GameObject blood;
	public float atk = 20f;

	// Use this for initialization
	void Start () {
		player = GameManager.Instance.mPlayer.transform;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 targetDir = player.position - transform.position;
		
		float step = rotSpeed * Mathf.Deg2Rad * Time.deltaTime;
		
		Vector3 newDir = Vector3.RotateTowards (transform.forward, targetDir, step, 0);
		Debug.DrawRay (transform.position, newDir, Color.red);
		
		transform.rotation = Quaternion.LookRotation (newDir);
		
		transform.position += transform.forward * speed * Time.deltaTime;
		
	}

	public override void Hurt ()
	{
		Destroy (gameObject);
		// Destroy only takes effect at the end of the frame, so transform.position is still valid
		// for the blood effect.
		Instantiate (blood, transform.position, Quaternion.identity);
		GameManager.Instance.AddScore(myScore);
		PlayerCtrl.rc.PowerScore(ps);
	}
	
	void OnTriggerEnter(Collider coll) {
		if (coll.tag == "Player") {
			PlayerCtrl.rc.Hurt(atk);
		}
	}
}
