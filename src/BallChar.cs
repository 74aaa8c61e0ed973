using UnityEngine;

/// <summary>
/// A ball shown in the ball garage. BallPanel fills its bars from these two values.
/// </summary>
public class BallChar : Character
{
	// Size of the ball, shown against a maximum of 3.
	public float mBallScale = 1.8f;

	// Hitting power, shown against a maximum of 100.
	public int mShowPower = 50;
}
