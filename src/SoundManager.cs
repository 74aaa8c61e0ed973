/*
 * Plays one-shot sound effects through a single AudioSource. Awake stores this instance in the
 * static Instance, and PlaySoundByType maps each GameSoundType to its clip. Types backed by arrays
 * pick a random clip each time, and the two enemy-death types play at 0.35 volume.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it is null before then or when no SoundManager is in the scene.
	/// </summary>
	public static SoundManager Instance;

	public AudioClip pickUpCoinSound;
	public AudioClip pickUpHealthSound;
	public AudioClip pickUpPowerSound;
	public AudioClip uiGachaResultSound;
	public AudioClip uiOpenGiftSound;
	public AudioClip uiGetWingSound;
	public AudioClip playerDieSound;
	public AudioClip uiButtonWrongSound;
	public AudioClip gaChaButtonSound;
	public AudioClip gachaWheelSound;
	public AudioClip gachaEndSound;
	public AudioClip levelProgressSound;
	public AudioClip levelUpSound;
	public AudioClip[] enemyDieSound;
	public AudioClip[] bigEnemyDieSound;
	public AudioClip[] buttonSound;
	public AudioClip[] bannerSound;
	public AudioClip[] scrollTapSound;

	/// <summary>
	/// Taken from the same GameObject in Awake. Every effect shares it, and PlayOneShot lets clips
	/// overlap.
	/// </summary>
	private AudioSource audioSource;

	void Awake() {
		Instance = this;
		audioSource = GetComponent<AudioSource> ();
	}
	
	public void PlaySoundByType(GameSoundType type) {
		// A type with no case here plays nothing.
		switch (type) {
		case GameSoundType.PickUpCoin:
			audioSource.PlayOneShot(pickUpCoinSound);
			break;
		case GameSoundType.PickUpHealth:
			audioSource.PlayOneShot(pickUpHealthSound);
			break;
		case GameSoundType.PickUpPower:
			audioSource.PlayOneShot(pickUpPowerSound);
			break;
		case GameSoundType.EnemyDie:
			// Random.Range with int arguments excludes the upper bound, so an array of 3 yields
			// index 0, 1 or 2. An empty array would throw here.
			audioSource.PlayOneShot(enemyDieSound[UnityEngine.Random.Range(0, enemyDieSound.Length)], 0.35f);
			break;
		case GameSoundType.BigEnemyDie:
			audioSource.PlayOneShot(bigEnemyDieSound[UnityEngine.Random.Range(0, bigEnemyDieSound.Length)], 0.35f);
			break;
		case GameSoundType.UIGachaResult:
			audioSource.PlayOneShot(uiGachaResultSound);
			break;
		case GameSoundType.UIGetWing:
			audioSource.PlayOneShot(uiGetWingSound);
			break;
		case GameSoundType.UIOpenGift:
			audioSource.PlayOneShot(uiOpenGiftSound);
			break;
		case GameSoundType.UIBanner:
			// Banner, button and scroll-tap sounds also pick a random clip, but they play at full
			// volume.
			audioSource.PlayOneShot(bannerSound[UnityEngine.Random.Range(0, bannerSound.Length)]);
			break;
		case GameSoundType.ClickButton:
			audioSource.PlayOneShot(buttonSound[UnityEngine.Random.Range(0, buttonSound.Length)]);
			break;
		case GameSoundType.PlayerDie:
			audioSource.PlayOneShot(playerDieSound);
			break;
		case GameSoundType.UIButtonWrong:
			audioSource.PlayOneShot(uiButtonWrongSound);
			break;
		case GameSoundType.UIScrollTap:
			audioSource.PlayOneShot(scrollTapSound[UnityEngine.Random.Range(0, scrollTapSound.Length)]);
			break;
		case GameSoundType.GaChaButton:
			audioSource.PlayOneShot(gaChaButtonSound);
			break;
		case GameSoundType.GachaWheel:
			audioSource.PlayOneShot(gachaWheelSound);
			break;
		case GameSoundType.GachaEnd:
			audioSource.PlayOneShot(gachaEndSound);
			break;
		case GameSoundType.LevelProgress:
			audioSource.PlayOneShot(levelProgressSound);
			break;
		case GameSoundType.LevelUp:
			audioSource.PlayOneShot(levelUpSound);
			break;
		}
	}
}
