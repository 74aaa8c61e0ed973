/*
 * Drives the menu panels through taps on named widgets and finger drags. It checks coins, keys,
 * PlayerPrefs entries, sprite names, active anchors and which camera is main. Saved values are
 * written to PlayerPrefs before world.Load so the game's start-up reads them. gm.GameReset
 * followed by a second of frames acts as a relaunch that keeps PlayerPrefs. Random.InitState
 * before a spin or box draw fixes which slot or car comes up, and every test ends by asserting the
 * engine logged no errors.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Xunit;

/// <summary>Daily gift, settings, car and ball garages, prize wheel and prize box.</summary>
public class PanelTests
{
	/// <summary>
	/// Whichever camera is currently main; comparing it with CameraManager's cameras tells which
	/// view is up.
	/// </summary>
	static GameObject Main { get { return Camera.main.gameObject; } }
	/// <summary>
	/// Yesterday in short-date form, the same form the daily gift stores in GetDailyGiftDay.
	/// </summary>
	static string Yesterday { get { return DateTime.Now.Date.AddDays(-1).ToShortDateString(); } }
	/// <summary>
	/// True if the SoundManager's source has played a clip of that name at any time since the world
	/// was built.
	/// </summary>
	static bool Played(string clip) { return SoundManager.Instance.GetComponent<AudioSource>().Played.Any(c => c.name == clip); }

	/// <summary>A finger drag of dx pixels over the world (no widget under it), then the garage settles.</summary>
	static void Swipe(GameWorld world, float dx)
	{
		Input.SetMousePosition(new Vector3(400, 300, 0));
		Input.SetMouseButton(0, true);
		// The button is held for one frame at the start point before the move, so the drag begins
		// with the finger down.
		world.Run(1f / 60);
		Input.SetMousePosition(new Vector3(400 + dx, 300, 0));
		world.Run(1f / 60);
		Input.SetMouseButton(0, false);
		// Releasing and then waiting 1.5 s lets the garage snap onto the item the drag landed on.
		world.Run(1.5f);
	}

	[Fact]
	public void DailyGiftPaysTheDueSlotOncePerDayAndWrapsTheWeek()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = world.Load(1f);   // first launch: yesterday is stored and the gift shows
			MenuPanel menu = gm.menuPanel;
			Assert.True(menu.AnchorDailyGift.activeInHierarchy);
			UICamera.Tap("DailyButton2");   // not the due slot
			// A slot that is not due plays the wrong-button sound and pays nothing.
			Assert.True(Played("ButtonWrong"));
			Assert.Equal(0, GameManager.Coin);

			UICamera.Tap("DailyButton1");
			// The first slot pays 300 coins, raises the count to 1 and stores today as the claim
			// day.
			Assert.Equal(300, GameManager.Coin);
			Assert.Equal(1, PlayerPrefs.GetInt("GetDailyGiftNum"));
			Assert.Equal(DateTime.Now.Date.ToShortDateString(), PlayerPrefs.GetString("GetDailyGiftDay"));
			Assert.False(menu.AnchorDailyGift.activeInHierarchy);
			Assert.True(menu.DailyGetIcons[0].activeSelf);

			UICamera.Tap("BtnDailyLogin");   // the same day: the next slot pays nothing
			UICamera.Tap("DailyButton2");
			Assert.Equal(300, GameManager.Coin);
			Assert.Equal(0, GameManager.Key);

			// a later day, the seventh slot due: keys; the day after, the cycle starts again
			PlayerPrefs.SetInt("GetDailyGiftNum", 6);
			PlayerPrefs.SetString("GetDailyGiftDay", Yesterday);
			UICamera.Tap("DailyButton7");
			Assert.Equal(30, GameManager.Key);
			Assert.Equal(7, PlayerPrefs.GetInt("GetDailyGiftNum"));
			// With the count at 7, the next day's due slot wraps back to the first, paying 300
			// more coins (600 in all) and resetting the count to 1.
			PlayerPrefs.SetString("GetDailyGiftDay", Yesterday);
			UICamera.Tap("BtnDailyLogin");
			UICamera.Tap("DailyButton1");
			Assert.Equal(600, GameManager.Coin);
			Assert.Equal(1, PlayerPrefs.GetInt("GetDailyGiftNum"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void SettingsTogglesChangeIconsTakeEffectAreSavedAndLinksOpen()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = world.Load(1f);
			SettingPanel p = gm.settingPanel;
			UICamera.Tap("BtnSetting");
			Assert.False(gm.menuPanel.gameObject.activeSelf);
			// The icons start as sound on and vibrate on.
			Assert.Equal("sound", p.SoundIcon.spriteName);
			Assert.Equal("zd", p.VibrateIcon.spriteName);

			UICamera.Tap("ButtonSound");
			UICamera.Tap("ButtonBattery");
			UICamera.Tap("ButtonVibrate");
			Assert.Equal("jingyin", p.SoundIcon.spriteName);
			Assert.False(Main.GetComponent<AudioListener>().enabled);
			Assert.Equal(0f, AudioListener.volume);
			Assert.Equal("button_hs_01_small", p.Batterybg.spriteName);
			Assert.Equal("gbzd", p.VibrateIcon.spriteName);
			// The default of −1 tells a missing key apart from a stored 0. The saved values are 1
			// for sound off, 1 for battery save and 0 for vibrate.
			Assert.Equal(new[] { 1, 1, 0 }, new[] { "SoundOff", "BatterySave", "Vibrate" }.Select(k => PlayerPrefs.GetInt(k, -1)));
			gm.HandheldVibrate();   // what a smash calls: vibrate is off
			Assert.Empty(MoreMountains.NiceVibrations.MMVibrationManager.Played);

			// Turning sound back on re-enables the listener, restores the volume to 1 and saves 0.
			UICamera.Tap("ButtonSound");
			Assert.Equal("sound", p.SoundIcon.spriteName);
			Assert.True(Main.GetComponent<AudioListener>().enabled);
			Assert.Equal(1f, AudioListener.volume);
			Assert.Equal(0, PlayerPrefs.GetInt("SoundOff", -1));

			UICamera.Tap("BtnTermsOfService");
			UICamera.Tap("BtnPrivacyPolicy");
			// Both links open in tap order.
			Assert.Equal(2, Application.OpenedUrls.Count);
			Assert.EndsWith("/tos.html", Application.OpenedUrls[0]);
			Assert.EndsWith("/privacy.html", Application.OpenedUrls[1]);
			UICamera.Tap("ButtonClose");
			Assert.False(p.gameObject.activeSelf);
			Assert.True(gm.menuPanel.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void SavedSoundAndBatterySettingsApplyAtTheNextStartAndBatterySaveCapsTheFrameRate()
	{
		using (var world = new GameWorld())
		{
			// Set before the load so the first start reads them.
			PlayerPrefs.SetInt("SoundOff", 1);
			PlayerPrefs.SetInt("BatterySave", 1);
			GameManager gm = world.Load(1f);
			Assert.False(Main.GetComponent<AudioListener>().enabled);
			Assert.Equal(0f, AudioListener.volume);
			// Battery save caps the frame rate at 30, and the frame-rate display reports it.
			Assert.Equal(30, Application.targetFrameRate);
			Assert.Equal(" 30.00", GUILayout.LastLabelText);   // the frame-rate display
			UICamera.Tap("BtnSetting");
			Assert.Equal("button_hs_01_small", gm.settingPanel.Batterybg.spriteName);

			UICamera.Tap("ButtonSound");
			UICamera.Tap("ButtonBattery");
			// Turning battery save off restores 60 at once.
			Assert.Equal(60, Application.targetFrameRate);
			// After the relaunch the saved choices hold: sound on, 60 frames a second, and the
			// battery button shows the off sprite.
			gm.GameReset();
			world.Run(1f);
			Assert.True(Main.GetComponent<AudioListener>().enabled);
			Assert.Equal(1f, AudioListener.volume);
			Assert.Equal(60, Application.targetFrameRate);
			UICamera.Tap("BtnSetting");
			Assert.Equal("button_zs_01_small", GameManager.Instance.settingPanel.Batterybg.spriteName);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void LanguageButtonSwitchesBetweenEnglishAndChineseAndTheChoiceHoldsAfterARelaunch()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = world.Load(1f);
			// The starting language is whatever the game picked. The loop switches away from it,
			// checks it holds across a relaunch, then switches back and stops.
			bool chinese = gm.menuPanel.titleZH.activeSelf;
			foreach (bool now in new[] { !chinese, chinese })
			{
				UICamera.Tap("BtnSetting");
				UICamera.Tap("ButtonLanguage");
				UICamera.Tap("UI Root/SettingPanel/ButtonClose");
				Assert.Equal(now, gm.menuPanel.titleZH.activeSelf);
				Assert.Equal(!now, gm.menuPanel.titleEN.activeSelf);
				UICamera.Tap("BtnCharacter");
				// The garage's name label follows the chosen language.
				Assert.Equal(now ? "车辆" : "CAR", gm.characterPanel.characterName.text);
				UICamera.Tap("UI Root/CharacterPanel/ButtonClose");
				if (now == chinese) break;
				gm.GameReset();   // a relaunch keeps the choice
				world.Run(1f);
				gm = GameManager.Instance;
				Assert.Equal(now, gm.menuPanel.titleZH.activeSelf);
			}
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void DailyGiftClaimedOnTheSameDayOfAnEarlierMonthIsDueAgain()
	{
		using (var world = new GameWorld())
		{
			DateTime last = DateTime.Now.Date.AddMonths(-1);
			// Going back one or two months keeps the same day number, so only the month differs
			// from today.
			if (last.Day != DateTime.Now.Day) last = DateTime.Now.Date.AddMonths(-2);   // e.g. the 31st
			PlayerPrefs.SetString("GetDailyGiftDay", last.ToShortDateString());
			PlayerPrefs.SetInt("GetDailyGiftNum", 1);
			MenuPanel menu = world.Load(1f).menuPanel;
			Assert.True(menu.AnchorDailyGift.activeInHierarchy);
			// The second slot is highlighted as due, and claiming it pays 500 coins.
			Assert.Equal("button_zs_01_small", menu.DailyButtonBgs[1].spriteName);
			UICamera.Tap("DailyButton2");
			Assert.Equal(500, GameManager.Coin);
			Assert.Equal(DateTime.Now.Date.ToShortDateString(), PlayerPrefs.GetString("GetDailyGiftDay"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void CarGarageSwipesShowsCarsBuysWithKeysAndChoosesACar()
	{
		using (var world = new GameWorld())
		{
			// 12 keys: enough for car "001" (10) but not for "002" (15).
			PlayerPrefs.SetInt("Key", 12);
			GameManager gm = world.Load(1f);
			CharacterPanel p = gm.characterPanel;
			UICamera.Tap("BtnCharacter");
			// Opening the garage switches the main camera to the car camera.
			Assert.Same(CameraManager.Instance.cameraChar, Main);
			UICamera.Tap("CharacterSel");   // the current car: back to the menu
			Assert.True(gm.menuPanel.gameObject.activeSelf);
			Assert.Same(CameraManager.Instance.cameraMenu, Main);

			UICamera.Tap("BtnCharacter");
			// A 30-pixel drag does not change the car, while each 60-pixel drag moves one car.
			Swipe(world, -30);   // too short: still "000"
			Assert.True(p.unlockAnchor.activeSelf);
			Swipe(world, -60);
			Swipe(world, -60);   // "002": key-only, 15 keys
			Assert.Equal("CAR", p.characterName.text);
			// One of 20 cars is owned.
			Assert.Equal("1/20", p.countLabel.text);
			Assert.True(p.lockAnchor.activeSelf && p.keyOnlyBuyAnchor.activeSelf);
			Assert.False(p.commonBuyAnchor.activeSelf || p.adsOnlyBuyAnchor.activeSelf);
			Assert.Equal("15", p.keyOnlyPriceLabel.text);
			PlayerCtrl car = GameScene.Prefab("002").GetComponent<PlayerCtrl>();
			// The stat bars are the car's health and power over 350 and its speed over 15.
			Assert.Equal(car.healthMax / 350f, p.bloodProgressBar.sliderValue, 4);
			Assert.Equal(car.powerMax / 350f, p.powerProgressBar.sliderValue, 4);
			Assert.Equal(car.runSpeed / 15f, p.speedProgressBar.sliderValue, 4);
			UICamera.Tap("ButtonKeyBuy");   // 12 keys: too few
			Assert.Equal(12, GameManager.Key);
			Assert.True(p.lockAnchor.activeSelf);

			Swipe(world, 60);   // back to "001": 10 keys
			Assert.Equal("10", p.keyOnlyPriceLabel.text);
			UICamera.Tap("ButtonKeyBuy");
			// 12 − 10 leaves 2 keys, and the owned count rises to 2 of 20.
			Assert.Equal(2, GameManager.Key);
			Assert.Equal("2/20", p.countLabel.text);
			Assert.True(p.unlockAnchor.activeSelf);
			UICamera.Tap("CharacterSel");   // choose it: saved, and the scene reloads with it
			world.Run(0.5f);
			Assert.Equal("001", PlayerPrefs.GetString("CurrentCharId"));
			// The scene reloads with the chosen car as the player.
			Assert.Equal("001(Clone)", GameManager.Instance.mPlayer.name);
			Assert.True(GameManager.Instance.IsUnLockById("001"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void BallGarageSwipesBuysWithCoinsAndGivesTheCarTheChosenBall()
	{
		using (var world = new GameWorld())
		{
			// 700 coins: enough for "02" (600) but not for "03" (900).
			PlayerPrefs.SetInt("Coin", 700);
			GameManager gm = world.Load(1f);
			BallPanel p = gm.ballPanel;
			UICamera.Tap("BtnBallChar");
			// Opening the ball garage switches the main camera to the ball camera.
			Assert.Same(CameraManager.Instance.cameraBall, Main);
			Swipe(world, -60);
			Swipe(world, -60);   // "03": 900 coins
			Assert.Equal("Stone Ball", p.characterName.text);
			Assert.Equal("900", p.priceLabel.text);
			Assert.True(p.lockAnchor.activeSelf);
			UICamera.Tap("CharacterSel");   // too few coins
			Assert.Equal(700, GameManager.Coin);
			Assert.True(p.lockAnchor.activeSelf);

			Swipe(world, 60);   // "02": 600 coins
			Assert.Equal("Spiked Ball", p.characterName.text);
			// The bars shown for "02" are two thirds for scale and 0.52 for power.
			Assert.Equal(2f / 3f, p.scaleProgressBar.sliderValue, 4);
			Assert.Equal(0.52f, p.powerProgressBar.sliderValue, 4);
			UICamera.Tap("CharacterSel");
			// 700 − 600 leaves 100 coins, and two of six balls are now owned.
			Assert.Equal(100, GameManager.Coin);
			Assert.Equal("2/6", p.countLabel.text);
			Assert.True(p.unlockAnchor.activeSelf);
			// Ownership is saved in the Balls string as id,bool pairs.
			Assert.Contains("02,True", PlayerPrefs.GetString("Balls"));

			UICamera.Tap("CharacterSel");   // choose it
			Assert.True(gm.menuPanel.gameObject.activeSelf);
			Assert.Same(CameraManager.Instance.cameraMenu, Main);
			Assert.Equal("02", PlayerPrefs.GetString("CurrentBallId"));
			world.Run(0.1f);
			// A tenth of a second later the car's single chain ball is the chosen one.
			Assert.Equal("02(Clone)", UnityEngine.Object.FindObjectsOfType<ChainBall>().Single().name);
			Assert.Empty(Engine.Errors);
		}
	}

	/// <summary>Seeds the roll, taps the spin button, does what is given while it turns and lets the wheel stop.</summary>
	static void Spin(GameWorld world, int seed, Action whileRolling = null)
	{
		Random.InitState(seed);
		UICamera.Tap("GachaButton");
		whileRolling?.Invoke();
		// Waits in quarter seconds, up to 20 s, until the wheel stops.
		for (int i = 0; i < 80 && GameManager.Instance.prizePanel.theLuckyRoller.IsRolling(); i++) world.Run(0.25f);
	}

	[Fact]
	public void PrizeWheelSpinsPayTheWeightedSlotThenCountDownAndComeBack()
	{
		using (var world = new GameWorld())
		{
			// 600 coins cover the three 200-coin spins.
			PlayerPrefs.SetInt("Coin", 600);
			GameManager gm = world.Load(1f);
			PrizePanel p = gm.prizePanel;
			Transform wheel = p.theLuckyRoller.transform;
			UICamera.Tap("BtnGacha");
			Assert.Same(CameraManager.Instance.cameraGacha, Main);
			Spin(world, 146);   // slot 0 (weight 2 of 1000): car "019"
			Assert.False(p.theLuckyRoller.IsRolling());
			// Stopping on slot 0 leaves the wheel's up axis within 2 degrees of world up.
			Assert.True(Vector3.Angle(wheel.up, Vector3.up) <= 2f);
			Assert.True(gm.IsUnLockById("019"));
			Assert.True(p.rewardAnchor.activeSelf);
			// A spin costs 200 coins (600 → 400) and uses one of the three spins.
			Assert.Equal(400, GameManager.Coin);
			Assert.Equal("2 TIMES", p.numberLabel.text);
			// The spin costs 200 and pays 1000: 400 − 200 + 1000 = 1200.
			Spin(world, 971);   // slot 0 again, the car owned: 1000 coins
			Assert.Equal(1200, GameManager.Coin);
			Spin(world, 1, () =>   // slot 2 at 120 degrees: 1 key
			{
				world.Run(0.5f);
				UICamera.Tap("CloseButton");   // the wheel still turns: the panel stays
				Assert.True(p.gameObject.activeSelf);
			});
			// An up axis of (−0.866, −0.5) is 120 degrees from world up, the angle of slot 2.
			Assert.True(Vector3.Angle(wheel.up, new Vector3(-0.866f, -0.5f, 0)) <= 2f);
			Assert.Equal(1, GameManager.Key);
			// The third spin leaves 1000 coins (1200 − 200), 1 key and no spins left, and all
			// three are saved.
			Assert.Equal(new[] { 1000, 1, 0 }, new[] { "Coin", "Key", "GachaTimes" }.Select(k => PlayerPrefs.GetInt(k)));
			Assert.Contains("019,True", PlayerPrefs.GetString("Characters"));
			world.Run(0.1f);
			Assert.True(p.timeUIAnchor.activeSelf && !p.numberUIAnchor.activeSelf);
			// With no spins left the timer shows and counts down from under ten minutes.
			Assert.StartsWith("00:09:", p.timeLabel.text);
			Spin(world, 2);     // no spins left
			Assert.Equal(1000, GameManager.Coin);

			// the countdown is over at the next start (eleven minutes later, 100 coins left): 3 spins again
			PlayerPrefs.SetString("LastFreeSpinDate", DateTime.UtcNow.AddMinutes(-11).ToFileTimeUtc().ToString());
			PlayerPrefs.SetInt("Coin", 100);
			gm.GameReset();
			world.Run(1f);
			p = GameManager.Instance.prizePanel;
			UICamera.Tap("BtnGacha");
			world.Run(0.1f);
			Assert.Equal("00:00:00", p.timeLabel.text);
			Assert.True(p.numberUIAnchor.activeSelf && !p.timeUIAnchor.activeSelf);
			Assert.Equal("3 TIMES", p.numberLabel.text);
			// 100 coins are below the 200-coin price, so no spin is taken and no coins are spent.
			Spin(world, 2);     // too few coins
			Assert.Equal(3, GameManager.GachaTimes);
			Assert.Equal(100, GameManager.Coin);
			Assert.Empty(Engine.Errors);
		}
	}
	[Fact]
	public void PrizeBoxRevealsARandomCarUnlocksItAgainAndPlaysWithIt()
	{
		using (var world = new GameWorld())
		{
			// 400 coins pay for exactly two 200-coin boxes.
			PlayerPrefs.SetInt("Coin", 400);
			GameManager gm = world.Load(1f);
			PrizePanel p = gm.prizePanel;
			UICamera.Tap("BtnGacha");
			world.Run(0.1f);
			Random.InitState(11);   // draws "000", owned from the start
			UICamera.Tap("PrizeButton");
			// A box costs 200 coins, taken on the tap.
			Assert.Equal(200, GameManager.Coin);
			world.Run(1f);
			// An owned car is announced with "Oh!", a newly won one with "new!".
			Assert.Equal("Oh! CAR 000", p.buttomTip.text);
			// The box anchor holds the drawn car's model, and only one.
			Assert.Single(p.prizeBoxAncthor.GetComponentsInChildren<Character>());
			Assert.True(p.BtnBehind.activeSelf && !p.BtnPre.activeSelf);

			Random.InitState(2);    // draws "019"
			UICamera.Tap("PrizeAgainButton");
			world.Run(1f);
			Assert.Equal("new! CAR 019", p.buttomTip.text);
			Assert.Equal(10, p.effect.GetComponentInChildren<ParticleSystem>().particleCount);   // the second box bursts its sparks too
			// The second box takes the last 200 coins, and the won car is saved as owned.
			Assert.Equal(0, GameManager.Coin);
			Assert.True(gm.IsUnLockById("019"));
			Assert.Contains("019,True", PlayerPrefs.GetString("Characters"));
			UICamera.Tap("PrizeAgainButton");   // too few coins
			world.Run(1f);
			Assert.True(Played("ButtonWrong"));
			// The failed attempt leaves the previous result on show.
			Assert.Equal("new! CAR 019", p.buttomTip.text);

			UICamera.Tap("PlayButton");
			world.Run(0.5f);
			// Play loads the run with the car just won and saves it as the current car.
			Assert.Equal("019(Clone)", GameManager.Instance.mPlayer.name);
			Assert.Equal("019", PlayerPrefs.GetString("CurrentCharId"));
			Assert.Empty(Engine.Errors);
		}
	}
}
