/*
 * Plays the game's screens through a GameWorld and checks what they show and pay. The screens
 * covered are pause and resume, the kill-count activity and its milestones, the end screen and
 * replay, the gift box, the promo and recording panels, and the language choice. EndRun is the
 * shared way to reach the end screen. It starts a run only if none is on, adds kills, coins and
 * score, and drains power when the score is short of the level target, so every call ends in
 * GameFail with the end panel shown. Tests set Random seeds and PlayerPrefs beforehand wherever
 * the screen's outcome depends on them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Activity, pause, end screen, gift box, promo and record panels, language.</summary>
public class RewardTests
{
	/// <summary>
	/// Both helpers prefix "UI Root/". Unlike a tap that also runs frames, Tap here returns at
	/// once, so tests run the world themselves when an effect needs frames.
	/// </summary>
	static GameObject Find(string path) { return GameObject.Find("UI Root/" + path); }
	static void Tap(string path) { UICamera.Tap("UI Root/" + path); }

	/// <summary>Starts a run from the menu (unless one is on), scores, kills and picks up as given,
	/// then ends it: a score at the level's target wins, otherwise the power runs out.</summary>
	static GameManager EndRun(GameWorld world, int score = 0, int kills = 0, int coins = 0)
	{
		GameManager gm = GameManager.Instance;
		// After a replay the run is already on, so no second start is tapped.
		if (gm.mGameState != GameState.GameRun) Tap("MenuPanel/BtnStartGame");
		world.Run(0.2f);
		GameManager.KillZombieThisPlay += kills;
		GameManager.GetCoinThisPlay += coins;
		if (score > 0) gm.AddScore(score);
		// Below the target, power drops to 1 so the drain ends the run within the 2 s that follow.
		// At or above the target the run is left to end by winning.
		if (score < gm.GetPlayerLevelData(GameManager.PlayerLevel).level_target) gm.mPlayer.power = 1f;
		world.Run(2f);
		Assert.Equal(GameState.GameFail, gm.mGameState);
		Assert.True(gm.endPanel.gameObject.activeSelf);
		return gm;
	}

	/// <summary>Opens and closes the gift box from the end screen: the end screen shows again and draws
	/// its new-car or new-ball button anew from the seed.</summary>
	static void ReshowEnd(int seed)
	{
		Tap("EndPanel/ButtonGift");
		// The seed is set between opening and closing so the redraw on close is repeatable: seed 1
		// shows the new-car button and seed 3 the new-ball one.
		Random.InitState(seed);
		Tap("GiftPanel/CloseButton");
	}

	[Fact]
	public void PauseStopsTimeAndResumeCountsThreeRealSeconds()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = world.Load(1f);
			Tap("MenuPanel/BtnStartGame");
			world.Run(1f);
			Tap("GamePanel/BtnGamePause");
			// A timeScale of 0 freezes the car's position and power through the 2 s below.
			Assert.Equal(0f, Time.timeScale);
			Vector3 at = gm.mPlayer.transform.position;
			float power = gm.mPlayer.power;
			world.Run(2f);
			Assert.Equal(at, gm.mPlayer.transform.position);
			Assert.Equal(power, gm.mPlayer.power);

			Tap("PausePanel/BtnUnPause");
			// GameObject.Find skips inactive objects, so the tapped unpause button is hidden.
			Assert.False(Find("PausePanel/BtnUnPause"));
			// Each number stays one real second (60 frames) while time stands still; then time runs.
			foreach (string n in new[] { "3", "2", "1" })
			{
				Assert.Equal(n, gm.pausePanel.unPauseLable.text);
				// 59 frames in, the number is still shown and time is still stopped. The 60th
				// frame moves on, so the whole countdown takes 3 real seconds.
				world.Run(59f / 60);
				Assert.Equal(n, gm.pausePanel.unPauseLable.text);
				Assert.Equal(0f, Time.timeScale);
				world.Run(1f / 60);
			}
			Assert.Equal(1f, Time.timeScale);
			Assert.False(gm.pausePanel.gameObject.activeSelf);
			world.Run(0.5f);
			Assert.NotEqual(at, gm.mPlayer.transform.position);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ActivityAfterRunStepsBarToKillsAndMilestoneTipPaysCoins()
	{
		using (var world = new GameWorld())
		{
			world.Load(1f);
			EndRun(world, kills: 530);
			Assert.Equal(530, GameManager.KillZombieNum);
			Tap("EndPanel/BtnGameHome");
			world.Run(0.5f);
			GameManager gm = GameManager.Instance;
			// The activity panel is not open 0.5 s after going home, but it is by 0.7 s.
			Assert.False(gm.activityPanel.gameObject.activeSelf);
			world.Run(0.2f);
			ActivityPanel panel = gm.activityPanel;
			Assert.True(panel.gameObject.activeSelf);
			world.Run(0.5f);
			// Mid-animation the bar sits between 0.02 and 0.07. It ends at 530/6000, about 0.0883,
			// compared to 4 places.
			Assert.InRange(panel.killZombieProgress.sliderValue, 0.02f, 0.07f);
			Assert.False(gm.gameTipPanel.gameObject.activeSelf);
			world.Run(1.5f);
			Assert.Equal(530 / 6000f, panel.killZombieProgress.sliderValue, 4);
			Assert.Equal("530", panel.allKillNum.text);
			Assert.True(gm.gameTipPanel.getCoinAnchor.activeInHierarchy);
			// The first milestone offers +800 coins, and claiming it closes both the panel and the
			// tip.
			Assert.Equal("+800", gm.gameTipPanel.coinNumLabel.text);
			int coins = GameManager.Coin;
			Tap("GameTip/BonusAnchor/ButtonAddCoin");
			Assert.Equal(coins + 800, GameManager.Coin);
			Assert.Equal(1, GameManager.ActivityGetTimes);
			Assert.False(panel.gameObject.activeSelf);
			Assert.False(gm.gameTipPanel.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ActivityStaysShutUnderOnePercentAndLaterMilestonesPayKeysThenCar014()
	{
		using (var world = new GameWorld())
		{
			// The last shown value 0.25 is 1500 of 6000 kills, and one milestone is already
			// claimed.
			PlayerPrefs.SetInt("KillZombieNum", 1550);
			PlayerPrefs.SetFloat("LastShowKillValue", 0.25f);
			PlayerPrefs.SetInt("ActivityGetTimes", 1);
			GameManager.GameTimes = 1;   // back home after a run: 50 more kills is under 1% of 6000
			GameManager gm = world.Load(1.5f);
			// 1550 minus 1500 is 50 kills, about 0.83% of 6000, which is under 1%, so the panel
			// does not open by itself.
			Assert.False(gm.activityPanel.gameObject.activeSelf);

			Tap("MenuPanel/BtnActivity");
			world.Run(0.5f);
			Assert.Equal("1550", gm.activityPanel.allKillNum.text);
			// The second milestone pays 10 keys, and claiming it raises ActivityGetTimes to 2.
			Assert.Equal("+10", gm.gameTipPanel.keyNumLabel.text);
			Tap("GameTip/BonusAnchor/ButtonAddKey");
			Assert.Equal(10, GameManager.Key);
			Assert.Equal(2, GameManager.ActivityGetTimes);
			Assert.False(gm.activityPanel.gameObject.activeSelf);

			// The last milestone (all 6000 kills, already shown on the bar) offers car "014".
			GameManager.KillZombieNum = 6000;
			GameManager.ActivityGetTimes = 4;
			PlayerPrefs.SetFloat("LastShowKillValue", 1f);
			Tap("MenuPanel/BtnActivity");
			world.Run(0.1f);
			// With four milestones claimed, the tip offers the car and not keys.
			Assert.True(gm.gameTipPanel.getCarAnchor.activeInHierarchy);
			Assert.False(gm.gameTipPanel.getKeyAnchor.activeInHierarchy);
			Tap("GameTip/BonusAnchor/ButtonAddCar");
			Assert.Equal(5, GameManager.ActivityGetTimes);
			Assert.Equal("014", GameManager.mCurrentCharId);
			// The car is saved as a "014,True" entry in the ';'-separated Characters pref, and the
			// menu swaps MenuCars[0] for MenuCars[14].
			Assert.Contains("014,True", PlayerPrefs.GetString("Characters").Split(';'));
			Assert.True(gm.menuPanel.MenuCars[14].activeSelf);
			Assert.False(gm.menuPanel.MenuCars[0].activeSelf);
			Assert.False(gm.activityPanel.gameObject.activeSelf);

			// Every milestone claimed: the panel opens but offers nothing more.
			Tap("MenuPanel/BtnActivity");
			world.Run(0.1f);
			// With five claimed, the panel opens but no tip appears.
			Assert.True(gm.activityPanel.gameObject.activeSelf);
			Assert.False(gm.gameTipPanel.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void EndScreenShowsRunResultsReplayRunsAgainToALevelUpPayingKeysAndGachaOpens()
	{
		using (var world = new GameWorld())
		{
			world.Load(1f);
			GameManager gm = EndRun(world, 40, 12, 30);
			world.Run(1f);
			EndPanel end = gm.endPanel;
			Assert.Equal("40", end.scoreLabel.text);
			Assert.Equal("TOP 40", end.highscoreLabel.text);
			Assert.Equal("40% COMPLETE", end.levelscoreLabel.text);
			Assert.Equal("x12", end.killZombieLabel.text);
			Assert.Equal("x30", end.getCoinLabel.text);
			Assert.NotEqual(end.buttonNewCar.activeSelf, end.buttonNewBall.activeSelf);
			// With no coins for the gacha, the key ad is offered in place of the prize button.
			Assert.True(end.buttonAdsKey.activeSelf && !end.buttonPrize.activeSelf);   // no coins for the gacha
			Assert.Equal(1, GameManager.PlayerLevel);
			Assert.Equal(0, GameManager.Key);

			Tap("EndPanel/BtnGameReplay");
			world.Run(0.25f);
			gm = GameManager.Instance;
			// Replay skips the menu: the game is ready at 0.25 s and running by 0.35 s.
			Assert.Equal(GameState.GameReady, gm.mGameState);
			world.Run(0.1f);
			Assert.Equal(GameState.GameRun, gm.mGameState);
			Assert.True(gm.gamePanel.gameObject.activeSelf);

			// Coins equal to mGachaGold make the end screen offer the gacha.
			GameManager.Coin = GameManager.mGachaGold;
			gm.AddScore(120);   // past the target twice before the win ends the run: it ends once
			world.Run(0.2f);
			gm.AddScore(10);
			// Single frames are stepped, at most 200, until the run leaves GameRun. GameOver must
			// then not be pending again, so the two target crossings end the run only once.
			for (int i = 0; i < 200 && gm.mGameState == GameState.GameRun; i++) Engine.Step(1);
			Assert.False(gm.gamePanel.IsInvoking("GameOver"));
			world.Run(2f);
			Assert.Equal("100% COMPLETE", gm.endPanel.levelscoreLabel.text);
			// TOP 130 is 120 + 10 from this run. The level-up pays level 1's level_addcoin as
			// keys.
			Assert.Equal("TOP 130", gm.endPanel.highscoreLabel.text);
			Assert.Equal(2, GameManager.PlayerLevel);
			Assert.Equal("2", gm.endPanel.curLevelLabel.text);
			Assert.Equal(gm.GetPlayerLevelData(1).level_addcoin, GameManager.Key);

			Tap("EndPanel/ButtonGacha");
			Assert.False(gm.endPanel.gameObject.activeSelf);
			Assert.True(gm.prizePanel.gameObject.activeSelf);
			// The gacha replaces the end panel and switches to the gacha camera.
			Assert.Equal("CameraGacha", Camera.main.name);

			// closing it leads to a fresh menu whose run drains power again
			Tap("PrizePanel/CloseButton");
			world.Run(1f);
			gm = GameManager.Instance;
			Assert.True(gm.menuPanel.gameObject.activeSelf);
			Assert.Equal("CameraMenu", Camera.main.name);
			Tap("MenuPanel/BtnStartGame");
			world.Run(0.5f);
			float power = gm.mPlayer.power;
			world.Run(1.6f);
			Assert.Equal(GameState.GameRun, gm.mGameState);
			// The fresh menu's run drains power again over 1.6 s.
			Assert.True(gm.mPlayer.power < power);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void EndScreenButtonsGoHomeAndReloadIntoTheGarages()
	{
		using (var world = new GameWorld())
		{
			world.Load(1f);
			EndRun(world);
			Tap("EndPanel/BtnGameHome");
			world.Run(1f);
			GameManager gm = GameManager.Instance;
			Assert.True(gm.menuPanel.gameObject.activeSelf);
			// Going home brings back the menu in GameReady.
			Assert.Equal(GameState.GameReady, gm.mGameState);

			EndRun(world);
			ReshowEnd(1);
			Assert.True(gm.endPanel.buttonNewCar.activeSelf);
			Tap("EndPanel/BtnNewCar");
			world.Run(0.5f);
			gm = GameManager.Instance;
			Assert.True(gm.characterPanel.gameObject.activeSelf);
			Assert.Equal("CameraChar", Camera.main.name);
			Tap("CharacterPanel/ButtonClose");

			EndRun(world);
			ReshowEnd(3);
			Tap("EndPanel/BtnNewBall");
			world.Run(0.5f);
			gm = GameManager.Instance;
			Assert.True(gm.ballPanel.gameObject.activeSelf);
			Assert.Equal("CameraBall", Camera.main.name);
			// The new-ball button opens the ball garage with its camera and hides the menu.
			Assert.False(gm.menuPanel.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void GiftBoxPays200FirstThen30To64AndStartsTheSpinTimer()
	{
		using (var world = new GameWorld())
		{
			world.Load(1f);
			GameManager gm = EndRun(world);
			Tap("EndPanel/ButtonGift");
			Assert.False(gm.endPanel.gameObject.activeSelf);
			// A zero wait means the gift is available now.
			Assert.Equal(System.TimeSpan.Zero, gm.GetTimeToNextSpin());
			Transform view = Camera.main.transform;   // the game camera stays on: the box and its light stand before it
			Assert.Same(CameraManager.Instance.cameraGame.transform, view);
			foreach (Transform t in new[] { gm.giftPanel.prizeBox.transform, gm.giftPanel.prizeLight.transform })
			{
				Vector3 seen = view.InverseTransformPoint(t.position);
				// In camera space, z > 0 with |x| and |y| below z puts the point in front of the
				// camera and within 45° of its axis both across and up.
				Assert.True(t.gameObject.activeInHierarchy && seen.z > 0 && Mathf.Abs(seen.x) < seen.z && Mathf.Abs(seen.y) < seen.z, t.name + " at " + seen);
			}
			Tap("GiftPanel/BtnPre/PrizeButton");
			world.Run(0.7f);
			Assert.Equal(0, GameManager.Coin);
			world.Run(0.2f);
			// The prize is not paid at 0.7 s but is by 0.9 s, so it lands after the box opens.
			Assert.Equal(200, GameManager.Coin);
			// its sparks burst with the prize and live out their second in real time, though time stands still
			ParticleSystem sparks = gm.giftPanel.effect.GetComponentInChildren<ParticleSystem>();
			Assert.Equal(10, sparks.particleCount);
			Time.timeScale = 0;
			world.Run(1.1f);
			// With timeScale 0, the 10 sparks still die out within 1.1 s, so they run on real
			// time.
			Assert.Equal(0, sparks.particleCount);
			Time.timeScale = 1;
			Assert.Equal("200@", gm.giftPanel.giftLabel.text);
			// Claiming starts a 10-minute wait, read as 9.9 to 10 minutes.
			Assert.InRange(gm.GetTimeToNextSpin().TotalMinutes, 9.9, 10);
			Tap("GiftPanel/BtnBehind/PlayButton");
			EndPanel end = gm.endPanel;
			Assert.True(end.gameObject.activeSelf);
			Assert.False(end.giftButton.activeSelf);   // the next gift waits
			Assert.Equal("FREE GIFT IN TIME 10 M", end.giftLable.text);
			Assert.True(end.buttonPrize.activeSelf && !end.buttonAdsKey.activeSelf);   // 200 coins: the gacha price

			// eleven minutes later the next run's end screen offers it again
			PlayerPrefs.SetString("LastFreeSpinDate", System.DateTime.UtcNow.AddMinutes(-11).ToFileTimeUtc().ToString());
			Tap("EndPanel/BtnGameHome");
			world.Run(1f);
			gm = EndRun(world);
			Assert.Equal("Free Gift", gm.endPanel.giftLable.text);
			Random.InitState(5);
			Tap("EndPanel/ButtonGift");
			Tap("GiftPanel/BtnPre/PrizeButton");
			world.Run(1f);
			// With seed 5, the second gift pays between 30 and 64 coins above the earlier 200, the
			// label shows that amount followed by "@", and PrizeStage becomes 2.
			Assert.InRange(GameManager.Coin - 200, 30, 64);
			Assert.Equal(GameManager.Coin - 200 + "@", gm.giftPanel.giftLabel.text);
			Assert.Equal(2, PlayerPrefs.GetInt("PrizeStage"));
			Tap("GiftPanel/CloseButton");
			Assert.False(gm.giftPanel.gameObject.activeSelf);
			Assert.True(gm.endPanel.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PromoShowsOneOfferWhoseButtonOpensItsStoreAndRecordPanelRecordsSharesAndClosesToMenu()
	{
		using (var world = new GameWorld())
		{
			// Each start shows one offer at random; start again until each offer's button has been tried.
			var urls = new string[3];
			// Up to 20 seeds are tried, stopping once all three offer buttons have opened a link.
			for (int seed = 0; seed < 20 && urls.Contains(null); seed++)
			{
				Random.InitState(seed);
				GameManager gm = world.Load(0.05f);
				NewGamePanel promo = gm.newGamePanel;
				GameObject[] offers = { promo.obj1, promo.obj2, promo.obj3 };
				Assert.Single(offers, o => o.activeSelf);
				// The active offer's index plus one gives the numbered widget path, such as
				// Offer2/ButtonPlay2.
				int k = System.Array.FindIndex(offers, o => o.activeSelf) + 1;
				int opened = Application.OpenedUrls.Count;
				Tap("NewGamePanel/Offer" + k + "/ButtonPlay" + k);
				Assert.Equal(opened + 1, Application.OpenedUrls.Count);
				urls[k - 1] = Application.OpenedUrls.Last();
				Assert.False(promo.gameObject.activeSelf);
			}
			// The three links are distinct and all are Play Store detail pages.
			Assert.Equal(3, urls.Distinct().Count());
			Assert.All(urls, u => Assert.StartsWith("https://play.google.com/store/apps/details?id=", u));

			GameManager game = world.Load(0.05f);
			Tap("NewGamePanel/ButtonClose");
			Assert.False(game.newGamePanel.gameObject.activeSelf);
			Assert.True(game.menuPanel.gameObject.activeSelf);

			Tap("MenuPanel/BtnEveryPlay");
			Assert.False(game.menuPanel.gameObject.activeSelf);
			Assert.True(game.everyPlayPanel.gameObject.activeSelf);
			Assert.False(game.everyPlayPanel.buttonRecordShare.activeSelf);
			// The record button shows ButtonIcons_35 when idle and ButtonIcons_36 while recording.
			// Share appears only after a recording stops.
			Assert.Equal("ButtonIcons_35", game.everyPlayPanel.record.spriteName);
			Tap("EveryPlayPanel/ButtonEPRecordStartStop");
			Assert.Equal("ButtonIcons_36", game.everyPlayPanel.record.spriteName);
			Assert.False(game.everyPlayPanel.buttonRecordShare.activeSelf);
			Tap("EveryPlayPanel/ButtonEPRecordStartStop");
			Assert.Equal("ButtonIcons_35", game.everyPlayPanel.record.spriteName);
			Assert.True(game.everyPlayPanel.buttonRecordShare.activeSelf);   // a recording to share
			Tap("EveryPlayPanel/ButtonEPShare");
			Tap("EveryPlayPanel/ButtonEPEverplayFeed");
			Tap("EveryPlayPanel/ButtonEPFace");
			Tap("EveryPlayPanel/ButtonEPFace");
			// The recording service must get these calls in exactly this order. The second face
			// tap ends the face-cam session the first one started.
			Assert.Equal(new[] { "StartRecording", "StopRecording", "ShowSharingModal", "Show", "FaceCamStartSession", "FaceCamStopSession" }, Everyplay.Calls);
			Tap("EveryPlayPanel/ButtonClose");
			Assert.False(game.everyPlayPanel.gameObject.activeSelf);
			Assert.True(game.menuPanel.gameObject.activeSelf);
			Tap("MenuPanel/BtnEveryPlay");
			// The recording stays shareable after the panel is closed and opened again.
			Assert.True(game.everyPlayPanel.buttonRecordShare.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Theory]
	[InlineData(LanguageCode.ZH_CN, true)]
	[InlineData(LanguageCode.ZH, true)]
	[InlineData(LanguageCode.EN, false)]
	public void LanguageChoosesChineseOrEnglishTitleFadeAndAdTv(LanguageCode language, bool chinese)
	{
		using (var world = new GameWorld())
		{
			Language.TestLanguage = language;
			GameManager gm = world.Load(0.1f);
			Assert.Equal(chinese, gm.menuPanel.titleZH.activeSelf);
			Assert.Equal(!chinese, gm.menuPanel.titleEN.activeSelf);
			BlackFade fade = GameObject.Find("BlackFade").GetComponent<BlackFade>();
			Assert.Same(chinese ? fade.spiteBgCN : fade.spiteBgEN, fade.spiteBg.sprite);
			PlayAdsTV tv = Object.FindObjectOfType<PlayAdsTV>();
			Assert.Same(chinese ? tv.spriteZH : tv.spriteEN, tv.spriteRenderer.sprite);
			Assert.Empty(Engine.Errors);
		}
	}
}
