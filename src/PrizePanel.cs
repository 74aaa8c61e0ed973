/*
 * Runs the prize screen, where spending coins gives either a random character from a prize box or
 * a payout from the lucky roller or the three rotating reels. Show switches to the gacha camera
 * and opens the panel; OnEnable resets the box, buttons and spin counters and subscribes
 * ResultCallback to the roller, and OnDisable unsubscribes it and destroys any spawned character.
 * Update counts down to the next free spins and refills three when the wait ends, then drives the
 * reels, which slow one by one until all stop and GachaEnd pays out. gachaState gates the spin and
 * close buttons, and ResultCallback and GachaEnd set it back to Ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrizePanel : MonoBehaviour
{
	/// <summary>
	/// Ready lets the spin and close buttons act and makes the reel update return at once; Run and
	/// End cover a reel spin and its payout.
	/// </summary>
	public enum GachaState
	{
		Ready,
		Run,
		End,
	}

	/// <summary>
	/// Per-reel phase: Run turns at a fixed speed, Slowing decelerates and snaps to the target
	/// angle, and Stop leaves the reel untouched.
	/// </summary>
	public enum ReelState
	{
		Stop,
		Run,
		Slowing,
	}

	public TheLuckyRoller theLuckyRoller;
	public UILabel timeUILabel;
	public UILabel numberUILabel;
	public GameObject timeUIAnchor;
	public GameObject numberUIAnchor;
	public GameObject prizeBoxAncthor;
	public GameObject effect;
	public PrizeBox prizeBox;
	public GameObject BtnPre;
	public GameObject BtnBehind;
	public UILabel buttomTip;
	public UILabel timeLabel;
	public UILabel numberLabel;
	public List<Character> characters;
	public TweenAlpha splash;
	public TweenPosition laoHuJiButtonAnim;
	public Transform reel1;
	public Transform reel2;
	public Transform reel3;
	public GameObject rewardAnchor;

	private GachaState gachaState = GachaState.Ready;
	private ReelState reelState1;
	private ReelState reelState2;
	private ReelState reelState3;
	private float reelSpeed1;
	private float reelSpeed2;
	private float reelSpeed3;
	private float reelRandAngle1;
	private float reelRandAngle2;
	private float reelRandAngle3;
	private Character character;
	private float[] bonusAngles = { 0, 60, 120, 180, 240, 300 }; // [0] random character
	/// <summary>
	/// Payout per slot index, read by GachaEnd and ResultCallback: 0 or less gives the special
	/// character reward, under 10 goes to UpdateKey, the rest to UpdateCoin; e.g. index 3 gives 500
	/// coins, index 5 gives 3 keys.
	/// </summary>
	private int[] bouns = { 0, 200, 1, 500, 20, 3 }; // [0] random character
	private float[] bonusRate = { 0.001f, 0.045f, 0.2f, 0.2f, 0.15f, 0.39f };
	/// <summary>
	/// 999 is the no-prize marker: GachaEnd pays only when randBonus is below it.
	/// </summary>
	private int randBonus = 999;
	/// <summary>
	/// Maps character id to prefab; filled once in Start together with randCharacterIds.
	/// </summary>
	private Dictionary<string, Character> characterPrefabs = new Dictionary<string, Character>();
	private List<string> randCharacterIds;
	private string prizeTxt = string.Empty;
	private bool randCharacter;
	private string randCharacterId;

	// Use this for initialization
	private void Start()
	{
		characterPrefabs.Clear();
		randCharacterIds = new List<string>();
		// A repeated id overwrites the earlier prefab in the dictionary but is added to
		// randCharacterIds again, so that id is drawn more often.
		foreach (Character c in characters) { characterPrefabs[c.id] = c; randCharacterIds.Add(c.id); }
	}

	public void Show()
	{
		CameraManager.Instance.ChangeToCameraGacha();
		gameObject.SetActive(true);
		// Resetting to Ready lets the spin buttons act even if the panel was hidden mid-spin.
		gachaState = GachaState.Ready;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		GameManager.Instance.SwitchOnGameLight(GameLightType.TypeGacha);

		effect.SetActive(false);
		prizeBox.gameObject.SetActive(true);
		prizeBoxAncthor.SetActive(true);
		splash.enabled = false;
		splash.gameObject.SetActive(false);
		BtnPre.SetActive(true);
		BtnBehind.SetActive(false);
		// Both label pairs show the same count; they are refreshed here, in Update's refill, after
		// each spin and in PlayAdsSuccess.
		numberLabel.text = GameManager.GachaTimes + " " + Language.Get("LABEL_TIMES");
		numberUILabel.text = GameManager.GachaTimes + " " + Language.Get("LABEL_TIMES");
		// Exactly one of the countdown anchor and the spins-left anchor is shown, chosen by
		// CanGacha.
		timeUIAnchor.SetActive(!GameManager.CanGacha);
		numberUIAnchor.SetActive(GameManager.CanGacha);
		// Added on each enable and removed in OnDisable, so the handler is attached once while the
		// panel is active.
		theLuckyRoller.resultCallback += ResultCallback;

		// A character from an earlier box draw is removed so the box starts empty.
		if(character != null)
		{
			Destroy(character.gameObject);
		}
	}

	private void OnDisable()
	{
		theLuckyRoller.resultCallback -= ResultCallback;
		// The Unity null checks cover teardown, when these objects may already be destroyed.
		if(prizeBoxAncthor) { prizeBoxAncthor.SetActive(false); }
		if (effect) { effect.SetActive(false); }
		if (character != null)
		{
			Destroy(character.gameObject);
		}
	}

	// Update is called once per frame
	private void Update()
	{

		if(GameManager.CanGacha)
		{
			timeLabel.text = "00:00:00";
			timeUILabel.text = "00:00:00";
		}
		else
		{
			// Only hours, minutes and seconds are shown, so whole days are dropped; e.g. 1 day 2 h
			// 3 min 4 s reads 02:03:04.
			TimeSpan timeToNextSpin = GameManager.Instance.GetTimeToNextSpin();
			if (timeToNextSpin.TotalSeconds > 0)
			{
				timeLabel.text = string.Format("{0:D2}", timeToNextSpin.Hours) + ":" + string.Format("{0:D2}", timeToNextSpin.Minutes) + ":" + string.Format("{0:D2}", timeToNextSpin.Seconds);
				timeUILabel.text = string.Format("{0:D2}", timeToNextSpin.Hours) + ":" + string.Format("{0:D2}", timeToNextSpin.Minutes) + ":" + string.Format("{0:D2}", timeToNextSpin.Seconds);
			}
			else
			{
				timeLabel.text = "00:00:00";
				timeUILabel.text = "00:00:00";
				if(!GameManager.CanGacha)
				{
					// The wait has run out: grant three free spins and swap the countdown anchor
					// for the spins-left one.
					GameManager.CanGacha = true;
					GameManager.GachaTimes = 3;
					numberLabel.text = GameManager.GachaTimes + " " + Language.Get("LABEL_TIMES");
					numberUILabel.text = GameManager.GachaTimes + " " + Language.Get("LABEL_TIMES");
					timeUIAnchor.SetActive(false);
					numberUIAnchor.SetActive(true);
				}
			}
		}

		UpdateLaoHuJi();
	}

	private void SplashEffect()
	{
		// Called by Invoke 0.8 s after the box opens; Reset restarts the flash tween before the
		// prize is drawn.
		splash.gameObject.SetActive(true);
		splash.enabled = true;
		splash.Reset();
		RandPrize();
	}

	private void RandPrize()
	{
		effect.SetActive(true);
		if (character != null)
		{
			Destroy(character.gameObject);
		}
		// Start fills randCharacterIds and characterPrefabs from characters, so every id drawn has its
		// prefab; an empty characters list makes this throw.
		randCharacterId = randCharacterIds[UnityEngine.Random.Range(0, randCharacterIds.Count)];
		// The prefab copy is placed under the box anchor, just below its origin.
		character = Instantiate(characterPrefabs[randCharacterId]);
		character.transform.parent = prizeBoxAncthor.transform;
		character.transform.localPosition = new Vector3(0, -0.1f, 0);
		character.SpeedUp();
		// The check runs before UnLockCharacterById, so the tip reads "new!" only on the first
		// draw of that id.
		if (GameManager.Instance.IsUnLockById(randCharacterId))
		{
			prizeTxt = "Oh! " + character.name;
		}
		else
		{
			prizeTxt = "new! " + character.name;
		}
		GameManager.Instance.UnLockCharacterById(randCharacterId);
		// The spawned copy is marked unlocked and refreshed so it shows as owned.
		character.isLock = false;
		character.UpdateCharacter();
		// randCharacter makes PlayButton start a game with this character.
		randCharacter = true;

		buttomTip.gameObject.SetActive(true);
		buttomTip.text = prizeTxt;
		SoundManager.Instance.PlaySoundByType(GameSoundType.UIGachaResult);
		BtnPre.SetActive(false);
		BtnBehind.SetActive(true);
	}

	/// <summary>
	/// Guards in order: state must be Ready, coins must reach mGachaGold, and spins must remain;
	/// with no spins left it only swaps in the after buttons, and only when a video ad can play.
	/// </summary>
	private void GachaButton()
	{
		if(gachaState != GachaState.Ready)
		{
			return;
		}

		if (GameManager.Coin < GameManager.mGachaGold)
		{
			return;
		}
		if(GameManager.GachaTimes <= 0)
		{
			if(SDKManager.Instance.CanPlayVideoAd())
			{
				BtnPre.SetActive(false);
				BtnBehind.SetActive(true);
			}
			return;
		}
		SoundManager.Instance.PlaySoundByType(GameSoundType.GaChaButton);
		// Coins and a spin are taken before the roller starts, so the payout in ResultCallback
		// always follows the charge.
		GameManager.Coin -= GameManager.mGachaGold;
		GameManager.GachaTimes--;
		numberLabel.text = GameManager.GachaTimes + " " + Language.Get("LABEL_TIMES");
		numberUILabel.text = GameManager.GachaTimes + " " + Language.Get("LABEL_TIMES");
		BtnPre.SetActive(false);
		// ButtonRunRoller ignores the request while the roller is already turning.
		ButtonRunRoller();
	}

	/// <summary>
	/// Staggers the reels: after the button tween plays for 0.3 s, each reel starts at speed 40
	/// with 0.1 s between them, spins 1.2 s, then starts slowing 0.1 s after the previous one, so
	/// each runs 1.4 s at full speed.
	/// </summary>
	private IEnumerator LaoHuJiRun()
	{
		laoHuJiButtonAnim.Reset();
		laoHuJiButtonAnim.enabled = true;
		yield return new WaitForSeconds(0.3f);
		gachaState = GachaState.Run;
		reelSpeed1 = 40;
		reelState1 = ReelState.Run;
		yield return new WaitForSeconds(0.1f);
		reelSpeed2 = 40;
		reelState2 = ReelState.Run;
		yield return new WaitForSeconds(0.1f);
		reelSpeed3 = 40;
		reelState3 = ReelState.Run;
		// sound
		SoundManager.Instance.PlaySoundByType(GameSoundType.GachaWheel);

		yield return new WaitForSeconds(1.2f);
		reelState1 = ReelState.Slowing;
		yield return new WaitForSeconds(0.1f);
		reelState2 = ReelState.Slowing;
		yield return new WaitForSeconds(0.1f);
		reelState3 = ReelState.Slowing;
	}

	/// <summary>
	/// Slowing has two phases per reel: speed drops 0.3 per frame while above 5, then the reel
	/// keeps turning until its x angle is within 6 degrees of its target, where it snaps; from 40
	/// it takes 117 frames to reach 4.9.
	/// </summary>
	private void UpdateLaoHuJi()
	{
		if(gachaState == GachaState.Ready)
		{
			return;
		}

		if (reelState1 == ReelState.Run)
		{
			// Rotation is in degrees per frame, not scaled by time, so at 30 fps with battery
			// saving the reels turn half as fast as at 60.
			reel1.Rotate(Vector3.right, reelSpeed1);
		}
		else if (reelState1 == ReelState.Slowing)
		{
			if (reelSpeed1 > 5)
			{
				reelSpeed1 -= 0.3f;
			}
			else if (Mathf.Abs(reel1.localRotation.eulerAngles.x - Quaternion.Euler(reelRandAngle1, 0, 0).eulerAngles.x) < 6)
			{
				reelState1 = ReelState.Stop;
				reel1.localRotation = Quaternion.Euler(reelRandAngle1, 0, 0);
			}
			reel1.Rotate(Vector3.right, reelSpeed1);
		}

		if (reelState2 == ReelState.Run)
		{
			reel2.Rotate(Vector3.right, reelSpeed2);
		}
		else if (reelState2 == ReelState.Slowing)
		{
			if (reelSpeed2 > 5)
			{
				reelSpeed2 -= 0.3f;
			}
			else if (Mathf.Abs(reel2.localRotation.eulerAngles.x - Quaternion.Euler(reelRandAngle2, 0, 0).eulerAngles.x) < 6)
			{
				reelState2 = ReelState.Stop;
				reel2.localRotation = Quaternion.Euler(reelRandAngle2, 0, 0);
			}
			reel2.Rotate(Vector3.right, reelSpeed2);
		}

		if (reelState3 == ReelState.Run)
		{
			reel3.Rotate(Vector3.right, reelSpeed3);
		}
		else if (reelState3 == ReelState.Slowing)
		{
			if (reelSpeed3 > 5)
			{
				reelSpeed3 -= 0.3f;
			}
			else if (Mathf.Abs(reel3.localRotation.eulerAngles.x - Quaternion.Euler(reelRandAngle3, 0, 0).eulerAngles.x) < 6)
			{
				reelState3 = ReelState.Stop;
				reel3.localRotation = Quaternion.Euler(reelRandAngle3, 0, 0);
			}
			reel3.Rotate(Vector3.right, reelSpeed3);
		}

		if (gachaState != GachaState.End && 
			reelState1 == ReelState.Stop &&
			reelState2 == ReelState.Stop &&
			reelState3 == ReelState.Stop)
		{
			// End is set before starting GachaEnd so the coroutine starts once, not on every frame
			// while all reels stay stopped.
			gachaState = GachaState.End;
			StartCoroutine(GachaEnd());
		}
	}

	/// <summary>
	/// Pays the reel result: spent spins start the free-spin cooldown first, then after 0.5 s
	/// randBonus picks the reward from bouns, and finally the panel returns to Ready.
	/// </summary>
	private IEnumerator GachaEnd()
	{
		// sound
		SoundManager.Instance.PlaySoundByType(GameSoundType.GachaEnd);

		if (GameManager.GachaTimes <= 0)
		{
			GameManager.CanGacha = false;
			GameManager.Instance.SetLastFreeSpinDateAsNow();
		}
		yield return new WaitForSeconds(0.5f);
		if (randBonus < 999)
		{
			if(bouns[randBonus] <= 0)
			{
				// character1 prize
				if (GameManager.Instance.IsUnLockById("019"))
				{
					GameManager.Instance.UpdateCoin(1000);
				}
				else
				{
					GameManager.Instance.UnLockCharacterById("019");
				}
				rewardAnchor.SetActive(true);
				rewardAnchor.GetComponent<TweenScale>().Reset();
				rewardAnchor.GetComponent<TweenScale>().enabled = true;
			}
			else if (bouns[randBonus] < 10)
			{
				GameManager.Instance.UpdateKey(bouns[randBonus]);
			}
			else
			{
				GameManager.Instance.UpdateCoin(bouns[randBonus]);
			}
		}
		gachaState = GachaState.Ready;
		BtnPre.SetActive(true);
	}

    private void ButtonRunRoller()
    {
        if (theLuckyRoller.IsRolling())
        {
            return;
        }
        theLuckyRoller.StartMove(false);
    }

    /// <summary>
    /// Called by the lucky roller with the slot index it landed on; it pays like GachaEnd, also
    /// flips the anchors to the countdown when the last spin is used, and an index outside 0 to 5
    /// pays nothing.
    /// </summary>
    public void ResultCallback(int randIndex, bool isByAds)
    {
        SoundManager.Instance.PlaySoundByType(GameSoundType.GachaEnd);
        if (GameManager.GachaTimes <= 0)
        {
            GameManager.CanGacha = false;
            GameManager.Instance.SetLastFreeSpinDateAsNow();
            timeUIAnchor.SetActive(true);
            numberUIAnchor.SetActive(false);
        }
        switch (randIndex)
        {
            case 0:
                if (GameManager.Instance.IsUnLockById("019"))
                {
                    GameManager.Instance.UpdateCoin(1000);
                }
                else
                {
                    GameManager.Instance.UnLockCharacterById("019");
                }
                rewardAnchor.SetActive(true);
                rewardAnchor.GetComponent<TweenScale>().Reset();
                rewardAnchor.GetComponent<TweenScale>().enabled = true;
                break;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                // e.g. index 1 pays 200 coins, index 2 one key.
                if (bouns[randIndex] < 10)
                {
                    GameManager.Instance.UpdateKey(bouns[randIndex]);
                }
                else
                {
                    GameManager.Instance.UpdateCoin(bouns[randIndex]);
                }
                break;
        }
        gachaState = GachaState.Ready;
        BtnPre.SetActive(true);
		// Saving after the payout and the Ready reset stores the reward and the spin count
		// together.
		GameManager.Instance.SaveData();
	}

	/// <summary>
	/// Box path: needs mGachaGold coins and a closed box; it charges through UpdateCoin and draws
	/// the character via SplashEffect 0.8 s later.
	/// </summary>
	private void PrizeButton()
	{
		if(GameManager.Coin < GameManager.mGachaGold)
		{
			return;
		}

		if (!prizeBox.open)
		{
			prizeBox.OpenBox();
			Invoke("SplashEffect", 0.8f);
			GameManager.Instance.UpdateCoin(-GameManager.mGachaGold);
		}
	}

	/// <summary>
	/// Repeats OnEnable's reset of the box, effect and buttons, then opens the box if closed;
	/// without enough coins it plays the wrong-button sound and changes nothing.
	/// </summary>
	private void PrizeAgainButton()
	{
		if (GameManager.Coin < GameManager.mGachaGold)
		{
			SoundManager.Instance.PlaySoundByType(GameSoundType.UIButtonWrong);
			return;
		}

		effect.SetActive(false);
		prizeBox.gameObject.SetActive(true);
		GameManager.Instance.SwitchOnGameLight(GameLightType.TypeGacha);
		prizeBoxAncthor.SetActive(true);
		splash.enabled = false;
		splash.gameObject.SetActive(false);
		BtnPre.SetActive(true);
		BtnBehind.SetActive(false);
		if (character != null)
		{
			Destroy(character.gameObject);
		}
		if (!prizeBox.open)
		{
			prizeBox.OpenBox();
			Invoke("SplashEffect", 0.8f);
			GameManager.Instance.UpdateCoin(-GameManager.mGachaGold);
		}
	}

	/// <summary>
	/// After a character prize the game restarts with it as the current character; otherwise the
	/// end panel and game camera come back.
	/// </summary>
	private void PlayButton()
	{
		if(randCharacter)
		{
			Hide();
			GameManager.mCurrentCharId = randCharacterId;
			GameManager.Instance.SaveData();
			GameManager.Instance.GameReset();
		}
		else
		{
			Hide();
			GameManager.Instance.endPanel.Show(false);
			CameraManager.Instance.ChangeToCameraGame();
		}
	}

	private void ButtonSkipTime()
	{
		SDKManager.Instance.PlayVideoAd(1);
        SDKManager.Instance.UmengGameEvent("PlayAdsToSkipTimeInGacha");

    }

	private void ShareButton()
	{
		string sharedURL = "https://play.google.com/store/apps/details?id=com.example.SmashZombieTown";
		// prizeTxt names the last character drawn and stays empty before any box draw.
		SDKManager.Instance.DF_ShareWithPic("Smashy Zombie Town! " + prizeTxt, sharedURL, "");
	}


	private void CloseButton()
	{
		// Closing is blocked while the reels or the wheel are spinning so the payout cannot be lost.
		if (gachaState != GachaState.Ready || theLuckyRoller.IsRolling())
		{
			return;
		}
		gameObject.SetActive(false);
		// After a run the scene reloads to the menu, as the end screen's Home does.
		if (GameManager.Instance.mGameState == GameState.GameFail)
		{
			GameManager.mLoadSceneType = LoadSceneType.TypeHome;
			GameManager.Instance.GameReset();
			return;
		}
		// Otherwise the menu comes back without a scene reload.
		GameManager.Instance.menuPanel.Show();
		CameraManager.Instance.ChangeToCameraMenu();
	}

	/// <summary>
	/// Grants three spins at once and clears the cooldown, with the same label and anchor updates
	/// as Update's refill, and restores the spin button.
	/// </summary>
	public void PlayAdsSuccess()
	{
		GameManager.CanGacha = true;
		GameManager.GachaTimes = 3;
		numberLabel.text = GameManager.GachaTimes + " " + Language.Get("LABEL_TIMES");
		numberUILabel.text = GameManager.GachaTimes + " " + Language.Get("LABEL_TIMES");
		timeUIAnchor.SetActive(false);
		numberUIAnchor.SetActive(true);
		BtnPre.SetActive(true);
		BtnBehind.SetActive(false);
	}

	/// <summary>
	/// Waits dtime seconds and then runs callback; it only does so when passed to StartCoroutine.
	/// </summary>
	public IEnumerator DelayActoin(float dtime, Action callback)
	{
		yield return new WaitForSeconds(dtime);
		callback();
	}
}
