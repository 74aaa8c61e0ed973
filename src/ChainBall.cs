using UnityEngine;

/// <summary>
/// The wrecking ball dragged by the car. It hangs on a chain of fixed length from the car's hook:
/// it keeps its own momentum, so it swings wide in turns, and the chain pulls it back whenever it
/// runs past its length. What it touches during a run takes a hit.
/// Needs a trigger collider and a Rigidbody on the ball so it gets OnTriggerEnter.
/// </summary>
public class ChainBall : MonoBehaviour
{
	// Distance from the hook to the ball's centre when the chain is tight.
	public float mChainLength = 4f;

	// Share of the ball's speed lost per second while the chain is slack.
	public float mDamping = 2f;

	// Hit points taken from a Destructible on each touch.
	public int mHitPoints = 1;

	// Optional link pieces, spread evenly from the hook to the ball.
	public Transform[] mChainLinks;

	private Rigidbody mHook;
	private bool isRunning = false;
	private Vector3 velocity = Vector3.zero;

	/// <summary>
	/// Ties the ball to the hook and starts it, laid out behind the hook at the chain's length.
	/// </summary>
	public void SetHook(Rigidbody hook)
	{
		mHook = hook;
		velocity = Vector3.zero;

		if (mHook != null)
		{
			transform.position = mHook.transform.position - mHook.transform.forward * mChainLength;
			UpdateLinks();
		}

		StartBall();
	}

	public void StartBall()
	{
		isRunning = true;
	}

	public void StopBall()
	{
		isRunning = false;
		velocity = Vector3.zero;
	}

	void LateUpdate()
	{
		// Runs after the car has moved this frame.
		if (!isRunning || mHook == null)
		{
			return;
		}

		float lDelta = Time.deltaTime;
		if (lDelta <= 0)
		{
			return;
		}

		Vector3 lHookPos = mHook.transform.position;
		Vector3 lOldPos = transform.position;

		// The ball coasts, kept level with the hook.
		Vector3 lPos = lOldPos + velocity * lDelta;
		lPos.y = lHookPos.y;

		// The chain never stretches: past its length the ball is pulled back onto it.
		Vector3 lOffset = lPos - lHookPos;
		if (lOffset.magnitude > mChainLength)
		{
			lPos = lHookPos + lOffset.normalized * mChainLength;
		}

		// The speed is what the ball really moved, less the damping.
		velocity = (lPos - lOldPos) / lDelta;
		velocity *= Mathf.Clamp01(1f - mDamping * lDelta);

		transform.position = lPos;
		UpdateLinks();
	}

	private void UpdateLinks()
	{
		if (mChainLinks == null || mHook == null)
		{
			return;
		}

		Vector3 lHookPos = mHook.transform.position;
		for (int i = 0; i < mChainLinks.Length; i++)
		{
			if (mChainLinks[i] == null)
				continue;

			float lPerc = (i + 1) / (float)(mChainLinks.Length + 1);
			mChainLinks[i].position = Vector3.Lerp(lHookPos, transform.position, lPerc);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// The ball only hits things while it runs in a run.
		if (!isRunning || GameManager.Instance == null || GameManager.Instance.mGameState != GameState.GameRun)
		{
			return;
		}

		Destructible lDestructible = other.GetComponent<Destructible>();
		if (lDestructible != null)
		{
			lDestructible.BulletHit(mHitPoints);
			return;
		}

		// Other avatars, such as the flyers, take the hit themselves; the car is left alone.
		Avatar lAvatar = other.GetComponent<Avatar>();
		if (lAvatar != null && !(lAvatar is PlayerCtrl))
		{
			lAvatar.Hurt();
		}
	}
}
