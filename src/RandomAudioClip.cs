using UnityEngine;

/// <summary>
/// Plays one of its clips, picked at random, through the AudioSource on the same object.
/// </summary>
public class RandomAudioClip : MonoBehaviour
{
	public AudioClip[] clips;

	public void Play()
	{
		if (clips == null || clips.Length == 0)
		{
			return;
		}

		AudioSource lSource = GetComponent<AudioSource>();
		if (lSource == null)
		{
			return;
		}

		lSource.PlayOneShot(clips[Random.Range(0, clips.Length)]);
	}
}
