using UnityEngine;

public class RotateSelf : MonoBehaviour
{
	public RotAxis mRotAxis;

	/// <summary>
	/// Degrees added per frame, so the turning speed depends on the frame rate, e.g. 0.5 at 60 fps
	/// is 30 degrees per second.
	/// </summary>
	public float mRotSpeed = 0.5f;

	// Use this for initialization
	void Start()
	{
	
	}

	// Update is called once per frame
	void Update()
	{
		// Any axis value other than X, Y or Z leaves the object still.
		switch(mRotAxis)
		{
			case RotAxis.AxisX:
				transform.Rotate(Vector3.right, mRotSpeed);
				break;
			case RotAxis.AxisY:
				transform.Rotate(Vector3.up, mRotSpeed);
				break;
			case RotAxis.AxisZ:
				transform.Rotate(Vector3.forward, mRotSpeed);
				break;
		}
	}
}
