using UnityEngine;

/// <summary>
/// Shakes the camera it sits on by tilting it with Perlin noise; the shake fades out over the
/// given time. It turns the rotation only, so it works beside CamRoot, which moves the position.
/// </summary>
public class CamShake : MonoBehaviour
{
	public static CamShake cs;

	// Largest tilt in degrees at the start of a shake.
	public float mAngle = 3f;

	// How fast the noise changes.
	public float mFrequency = 25f;

	private float shakeTime = 0;
	private float shakeTimer = 0;
	private float noiseTime = 0;
	private Quaternion sourceRotation;

	void Awake()
	{
		cs = this;
	}

	/// <summary>
	/// Shakes for the given seconds. A new shake restarts at full strength.
	/// </summary>
	public void Shake(float seconds)
	{
		if (shakeTimer <= 0)
		{
			sourceRotation = transform.localRotation;
		}
		shakeTime = Mathf.Max(seconds, 0.0001f);
		shakeTimer = seconds;
	}

	void OnDisable()
	{
		// A view switched off mid-shake is left level.
		if (shakeTimer > 0)
		{
			shakeTimer = 0;
			transform.localRotation = sourceRotation;
		}
	}

	void LateUpdate()
	{
		if (shakeTimer <= 0)
		{
			return;
		}

		shakeTimer -= Time.deltaTime;
		if (shakeTimer <= 0)
		{
			shakeTimer = 0;
			transform.localRotation = sourceRotation;
			return;
		}

		// Strength falls from 1 to 0 over the shake.
		float lStrength = shakeTimer / shakeTime;
		noiseTime += Time.deltaTime * mFrequency;
		float lX = (Mathf.PerlinNoise(noiseTime, 0) * 2 - 1) * mAngle * lStrength;
		float lY = (Mathf.PerlinNoise(0, noiseTime) * 2 - 1) * mAngle * lStrength;
		float lZ = (Mathf.PerlinNoise(noiseTime, noiseTime) * 2 - 1) * mAngle * lStrength;

		transform.localRotation = sourceRotation * Quaternion.Euler(lX, lY, lZ);
	}
}
