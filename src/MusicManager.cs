/*
 * Fades an AudioSource up toward 0.45 volume while playing and down toward 0 after OffMusic,
 * starting from silence. The static mInstance is set in Start.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {

	public static MusicManager mInstance;

	private AudioSource audioSource;
	private bool isPlay;

	// Use this for initialization
	void Start () {
		mInstance = this;
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = 0;
		isPlay = false;
	}
	
	public void PlayMusic() {
		isPlay = true;
		audioSource.Play();
	}
	
	public void OffMusic() {
		// Does not stop the source. Update fades the volume down to near zero instead.
		isPlay = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (isPlay) {
			// Lerp by deltaTime closes that fraction of the gap each frame, about 1/60 at 60 fps.
			audioSource.volume = Mathf.Lerp(audioSource.volume, 0.45F, Time.deltaTime);
		} else {
			audioSource.volume = Mathf.Lerp(audioSource.volume, 0F, Time.deltaTime);
		}
	}
}
