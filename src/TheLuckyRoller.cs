/*
 * Spins a wheel on its z axis to a weighted random slot. StartMove picks the slot and its target
 * direction. Update spins fast for at least keepTime seconds, then slows until the wheel reaches
 * the target. endMove then reports the slot index and the ads flag through resultCallback.
 */
using UnityEngine;
using System.Collections;

public class TheLuckyRoller : MonoBehaviour {

	public  System.Action<int, bool> resultCallback;

	public Vector3 targetDir;

	private bool isMoving = false;

	public float speed;
	public int moveState;


	public float maxSpeed=10;
	public float minSpeed=0.8f;

	private float rotateTimer = 2f;
	public int keepTime = 3;

	private int randIndex;
	private bool isRollByAds=false;

	/// <summary>
	/// The weights sum to 1000, the roll range in StartMove; slot i ends the spin at
	/// rewardAngles[i].
	/// </summary>
	private int[] rewardAngles = { 0,60, 120, 180, 240, 300 };
	private int[] rewardAngleWeights = { 2,200, 400, 200, 48 ,150};

	private int[] bouns = { 0, 200, 1, 500, 20 ,3};

	static System.Action bg;
	// Use this for initialization
	void Start () {
		targetDir = Vector3.up;
	}

	void Update () {
		if (isMoving) {
			// moveState 1 holds while the timer runs or the wheel is under 270 degrees from the
			// target; once in state 2 it never comes back here.
			if (moveState == 1 && (rotateTimer > 0 || getAngle () < 270)) {
				rotateTimer -= Time.deltaTime;
				if (speed < maxSpeed) {
					speed+=1f;
				}

				transform.Rotate (new Vector3 (0, 0, speed));
			} else {
				moveState = 2;
				if (speed > minSpeed) {
					
					speed -= 0.3f *speed/10;

				}
				if (getAngle () > 2) {
					transform.Rotate (new Vector3 (0, 0, speed));
				} else {
					endMove ();
				}
			}

		}
	}


	float getAngle(){
		return calAngle (targetDir, transform.up);
	}

	float calAngle(Vector3 dir1, Vector3 dir2){
		float endAngle = Vector3.Angle (dir1, dir2);
		// The sign of the cross product's z maps the unsigned angle into 0 to 360.
		endAngle=Vector3.Cross(dir1,dir2).z > 0 ? endAngle : 360- endAngle;

		return endAngle;

	}


	private Vector3 calculateDir(float endAngle){
		// Adding 90 degrees makes an angle of 0 point straight up.
		float x =Mathf.Cos(Mathf.PI * ( endAngle+90) / 180); 
		float y = Mathf.Sin(Mathf.PI * ( endAngle+90) / 180); 
		return new Vector3(x,y,0);

	}
	public bool IsRolling(){
		return  isMoving;
	}

	void endMove(){	
		speed = 0;
		isMoving = false;
		moveState = 0;

		resultCallback (randIndex,isRollByAds);
	}

	public void StartMove(bool isByAds){
		if (isMoving)
			return;


		isRollByAds = isByAds;
		// A roll of 350 passes the cumulative sums 2 and 202 and stops at 602, picking index 2.
		int roll = Random.Range (0, 1000);
		int weightSum = 0;
		for (int i = 0; i < rewardAngleWeights.Length; i++) {
			weightSum += rewardAngleWeights [i];
			if (roll < weightSum) {
				randIndex = i;
				break;
			} 
		}
	
	
		float endAngle = rewardAngles [randIndex];
		targetDir = calculateDir (endAngle);
		rotateTimer = keepTime;
		isMoving = true;
		moveState = 1;

		StartCoroutine (DelayActoin (0.5f, () => {
			SoundManager.Instance.PlaySoundByType(GameSoundType.GachaWheel);
		}));

	}

	public  IEnumerator DelayActoin(float dtime,System.Action callback){

		yield return new WaitForSeconds (dtime);
		callback ();
	}
}
