using UnityEngine;

/// <summary>
/// The game camera rig: it follows the player, and its child camera moves out to a wider view
/// while a run is on (ZoomOut) and back in when it ends (ZoomIn).
/// </summary>
public class CamRoot : MonoBehaviour
{
	public static CamRoot Instance;

	// The camera moved by the zoom; the first child when left empty.
	public Transform mCamera;

	// Local offsets of the camera from the rig.
	public Vector3 mZoomInOffset = new Vector3(0, 12, -10);
	public Vector3 mZoomOutOffset = new Vector3(0, 18, -15);

	public float mZoomSpeed = 2f;
	public float mFollowSpeed = 8f;

	private Vector3 targetOffset;

	void Awake()
	{
		Instance = this;

		if (mCamera == null && transform.childCount > 0)
			mCamera = transform.GetChild(0);

		targetOffset = mZoomInOffset;
		if (mCamera != null)
			mCamera.localPosition = targetOffset;
	}

	public void ZoomOut()
	{
		targetOffset = mZoomOutOffset;
	}

	public void ZoomIn()
	{
		targetOffset = mZoomInOffset;
	}

	void LateUpdate()
	{
		// Runs after the player has moved this frame.
		PlayerCtrl lPlayer = GameManager.Instance != null ? GameManager.Instance.GetPlayerCtrl() : null;
		if (lPlayer != null)
		{
			transform.position = Vector3.Lerp(transform.position, lPlayer.transform.position, Mathf.Clamp01(mFollowSpeed * Time.deltaTime));
		}

		if (mCamera != null)
		{
			mCamera.localPosition = Vector3.Lerp(mCamera.localPosition, targetOffset, Mathf.Clamp01(mZoomSpeed * Time.deltaTime));
		}
	}
}
