/*
 * Pushes the object out along the forward direction it had at Start, moving it maxOffset units
 * over timeToEndPosition seconds with a sine ease that starts fast and stops at the end.
 */
using UnityEngine;

/// <summary>
/// 沿自身前方快速推出物体
/// </summary>
[ExecuteInEditMode]
public class BlastScript : MonoBehaviour {
	
	public float timeToEndPosition = 0.2f;
	
	public float maxOffset = 10;
	public Vector3 direction = Vector3.up;
	
	void Start () {
		direction = this.gameObject.transform.forward;
		sourcePosition = this.gameObject.transform.position;
	}
	
	private float timer = 0;

	private Vector3 sourcePosition;

	void Update () {
		timer = Mathf.Min(timeToEndPosition, timer + Time.deltaTime);
		float lPerc = (timer / timeToEndPosition);
		lPerc = Mathf.Sin(lPerc * 90 * Mathf.Deg2Rad);
		this.gameObject.transform.position = sourcePosition + (direction * (maxOffset * lPerc));
	}
}
