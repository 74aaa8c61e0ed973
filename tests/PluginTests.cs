/*
 * Drives the game through a GameWorld by tapping UI widgets and running time, then checks what
 * reached the phone plugin. The checks cover ads, purchases, sign-in, leaderboards, sharing and
 * analytics. AndroidPlugin keeps a log of calls, and its settable flags choose each outcome:
 * AdAvailable for ads, PurchasePaid for purchases and OwnedProducts for restores. Count and Last
 * read that log, Tap adds 0.1 s after each tap, and StartRun and Crash open and end runs. Each
 * test builds its own world in a using block and finishes by asserting that Engine.Errors is
 * empty.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Ads, purchases, sign-in, leaderboards, share and analytics through the phone's plugin.</summary>
public class PluginTests
{
	/// <summary>
	/// The log grows for the whole test, so counts are running totals: the interstitial test
	/// expects 1, then still 1, then 2.
	/// </summary>
	static int Count(string method) { return AndroidPlugin.Calls.Count(c => c.Method == method); }
	/// <summary>
	/// Enumerable.Last throws when no call has that name, so a test reading Args fails at once if
	/// the plugin was never called.
	/// </summary>
	static AndroidCall Last(string method) { return AndroidPlugin.Calls.Last(c => c.Method == method); }

	/// <summary>A tap, then a frame for the plugin's answer and a little more.</summary>
	static void Tap(GameWorld w, string widget) { UICamera.Tap(widget); w.Run(0.1f); }

	/// <summary>
	/// GameManager.Instance is read after the tap and the 0.4 s run, so the caller gets the manager
	/// of the run that has started.
	/// </summary>
	static GameManager StartRun(GameWorld w)
	{
		w.Load(1f);
		Tap(w, "BtnStartGame");
		w.Run(0.4f);
		return GameManager.Instance;
	}

	/// <summary>A hit that empties the car's health (what a mine does), then the 0.1 s game-over delay.</summary>
	static void Crash(GameWorld w, GameManager gm) { gm.mPlayer.Hurt(gm.mPlayer.healthMax); w.Run(0.3f); }

	/// <summary>Swipes the car garage forward one car at a time, as a finger does.</summary>
	static void Swipe(GameWorld w, int cars)
	{
		// Each pass presses at x 500, drags 100 pixels left to x 400 and releases, then waits 0.85
		// s for the garage to settle before the next car. The tests rely on n swipes from the
		// opening car reaching car n, as 6 reaches "006" and 14 reaches "014".
		for (int i = 0; i < cars; i++)
		{
			Input.SetMousePosition(new Vector3(500, 300, 0)); Input.SetMouseButton(0, true); w.Run(0.02f);
			Input.SetMousePosition(new Vector3(400, 300, 0)); w.Run(0.02f);
			Input.SetMouseButton(0, false); w.Run(0.85f);
		}
	}

	[Fact]
	public void VideoAdsPayEachRewardOnSuccessAndPlayIsCentredWithoutAd()
	{
		using (var w = new GameWorld())
		{
			// No spins are left, so the wheel's ad button is the only way to get spins back.
			PlayerPrefs.SetInt("GachaTimes", 0);
			GameManager gm = w.Load(1f);
			Tap(w, "BtnBallChar");
			// AdAvailable has not been set yet, so the ball panel hides its ad button and centres
			// the play button.
			Assert.False(gm.ballPanel.adsButton.activeSelf);
			Assert.Equal(new Vector3(0, 72, 0), gm.ballPanel.playButton.transform.localPosition);
			Tap(w, "UI Root/BallPanel/ButtonClose");

			// From here every ad succeeds, and each reward is checked against a running coin
			// total: 1000, then 1200 after the ball panel ad, then 1400 after the TV.
			AndroidPlugin.AdAvailable = true;
			GameManager.Coin = 1000;
			Tap(w, "BtnBallChar");
			Tap(w, "UI Root/BallPanel/ButtonAds");
			Assert.Equal(1200, GameManager.Coin);
			Tap(w, "UI Root/BallPanel/ButtonClose");

			// the menu's ad TV, tapped through the camera ray at the screen's centre
			Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
			// A press and a release 0.02 s apart make a tap, and the following 0.1 s lets the
			// reward arrive.
			Input.SetMouseButton(0, true); w.Run(0.02f);
			Input.SetMouseButton(0, false); w.Run(0.1f);
			Assert.Equal(1400, GameManager.Coin);

			// the prize wheel with no spins left: a watched ad gives 3 back
			Tap(w, "BtnGacha");
			Tap(w, "GachaButton");
			// GachaTimes goes from 0 to 3.
			Tap(w, "ButtonSkipTime");
			Assert.Equal(3, GameManager.GachaTimes);
			Tap(w, "UI Root/PrizePanel/CloseButton");

			// car "006" is sold for 3 ad views
			Tap(w, "BtnCharacter");
			Swipe(w, 6);
			// The car is still locked before each of the three taps, so it unlocks only on the
			// third ad and not earlier.
			for (int i = 0; i < 3; i++)
			{
				Assert.False(gm.IsUnLockById("006"));
				Tap(w, "UI Root/CharacterPanel/LockAnchor/AdsOnlyBuyAnchor/ButtonAds");
			}
			Assert.True(gm.IsUnLockById("006"));
			Tap(w, "UI Root/CharacterPanel/ButtonClose");

			GameManager.Coin = 0;   // below the gacha price the end screen offers keys for an ad
			Tap(w, "BtnStartGame");
			Crash(w, gm);
			// The totals are taken after the crash, so the end screen's two ads are measured as
			// +200 coins and +2 keys.
			int coins = GameManager.Coin, keys = GameManager.Key;
			Tap(w, "ButtonAdsGetCoin");
			Tap(w, "ButtonAdsGetKey");
			Assert.Equal(coins + 200, GameManager.Coin);
			Assert.Equal(keys + 2, GameManager.Key);
			// Once both ad rewards are paid, the end panel's ads button is hidden.
			Assert.False(gm.endPanel.adsButton.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void InterstitialsShowOnPauseAndAfterTheThirdGameButNeverForVip()
	{
		using (var w = new GameWorld())
		{
			// One game already counts, so the run started below is the second game and the
			// replayed run is the third.
			GameManager.GameTimes = 1;
			GameManager.TimeLastAdFinished = -60;   // the last ad ended a minute ago
			GameManager gm = StartRun(w);
			Tap(w, "BtnGamePause");
			// Pausing shows the first interstitial.
			Assert.Equal(1, Count("ShowInterstitialAds"));
			Tap(w, "BtnUnPause");
			// 3.2 s lets the three-second resume countdown finish before the crash.
			w.Run(3.2f);
			Crash(w, gm);
			Tap(w, "BtnGameReplay");   // after the second game: none
			Assert.Equal(1, Count("ShowInterstitialAds"));
			w.Run(1f);
			Crash(w, GameManager.Instance);
			Tap(w, "BtnGameHome");     // after the third
			Assert.Equal(2, Count("ShowInterstitialAds"));

			w.Run(1f);
			// With PurchasePaid set, the remove-ads purchase succeeds. The same pause and
			// third-game-home steps then leave the count at 2.
			AndroidPlugin.PurchasePaid = true;   // ads removed: a vip player
			Tap(w, "BtnSetting");
			Tap(w, "ButtonRemoveAds");
			Tap(w, "UI Root/SettingPanel/ButtonClose");
			GameManager.TimeLastAdFinished = -60;
			Tap(w, "BtnStartGame");
			gm = GameManager.Instance;
			Tap(w, "BtnGamePause");
			Tap(w, "BtnUnPause");
			w.Run(3.2f);
			Crash(w, gm);
			Tap(w, "BtnGameHome");
			Assert.Equal(2, Count("ShowInterstitialAds"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ReviveCountsDownAndAWatchedAdRevivesElseSkipTimeoutOrFailedAdEndTheRun()
	{
		using (var w = new GameWorld())
		{
			PlayerPrefs.SetInt("HighScore", 50);
			AndroidPlugin.AdAvailable = true;
			// Four runs share one world, one for each way the revive panel can end.
			foreach (string end in new[] { "watch", "skip", "timeout", "fail" })
			{
				GameManager gm = StartRun(w);
				GameManager.Score = 30;
				PlayerCtrl car = gm.mPlayer;
				car.power = end == "watch" ? 30 : 2;   // else the next drain empties it
				if (end == "watch") car.Hurt(car.healthMax);
				w.Run(1f);
				Assert.True(gm.revivePanel.gameObject.activeSelf);
				// After 1 s the countdown slider has fallen from full but is still between 0.75
				// and 0.95.
				Assert.InRange(gm.revivePanel.reviveSlider.sliderValue, 0.75f, 0.95f);
				if (end == "watch")
				{
					Tap(w, "BtnRevive");
					Assert.False(gm.revivePanel.gameObject.activeSelf);
					Assert.Equal(car.healthMax, car.health);
					// Revive restores full health and tops power back up. Power can be up to 2
					// below max because the drain goes on during the tap.
					Assert.InRange(car.power, car.powerMax - 2, car.powerMax);   // the drain goes on
					w.Run(0.15f);
					var body = car.GetComponentsInChildren<MeshRenderer>();
					bool blinked = false;
					// Twelve 0.02 s frames are sampled, and the car counts as blinking if any
					// renderer is off in any frame.
					for (int f = 0; f < 12; f++) { w.Run(0.02f); blinked |= body.Any(r => !r.enabled); }
					Assert.True(blinked);
					car.Hurt(10);   // no harm while reviving
					Assert.Equal(car.healthMax, car.health);
					w.Run(3f);
					Assert.All(body, r => Assert.True(r.enabled));
					Assert.Equal(GameState.GameRun, gm.mGameState);
					ChainBall ball = Object.FindObjectsOfType<ChainBall>().Single();
					// The ball is checked to hang at its chain length, equal to one decimal place.
					Assert.Equal(ball.mChainLength, Vector3.Distance(car.mChainHook.transform.position, ball.transform.position), 1);
					continue;
				}
				if (end == "skip") Tap(w, "BtnSkip");
				// 4.5 s without input lets the countdown run out.
				if (end == "timeout") w.Run(4.5f);
				// With AdAvailable cleared, the revive ad fails, and 0.2 s later the run has
				// ended.
				if (end == "fail") { AndroidPlugin.AdAvailable = false; Tap(w, "BtnRevive"); w.Run(0.2f); }
				Assert.True(gm.endPanel.gameObject.activeSelf, end);
				Assert.Equal(GameState.GameFail, gm.mGameState);
			}
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void StorePurchasesUnlockOnlyWhenPaidAndRestoreReappliesOwnedProducts()
	{
		using (var w = new GameWorld())
		{
			GameManager gm = w.Load(1f);
			GameObject tip = gm.characterPanel.purchaseTipMsg;   // hidden for a vip player
			// The loop runs unpaid first, then paid. Each remove-ads tap signs in and sends a
			// Purchase call.
			foreach (bool paid in new[] { false, true })
			{
				AndroidPlugin.PurchasePaid = paid;
				Tap(w, "BtnSetting");
				Tap(w, "ButtonRemoveAds");
				Assert.EndsWith("noads", (string)Last("Purchase").Args[0]);
				Assert.True(AndroidPlugin.SignedIn);   // connected before buying
				Tap(w, "UI Root/SettingPanel/ButtonClose");
				Tap(w, "BtnCharacter");
				Assert.Equal(!paid, tip.activeSelf);
				// The garage stays open after the paid pass so the Swipe below can walk through
				// it.
				if (!paid) Tap(w, "UI Root/CharacterPanel/ButtonClose");
			}

			AndroidPlugin.PurchasePaid = false;
			Swipe(w, 14);   // car "014", sold in the store
			Tap(w, "UI Root/CharacterPanel/LockAnchor/CommonBuyAnchor/CharacterSel");
			// The product id is kept, and the restore below derives another car's id from it by
			// swapping "014" for "016".
			string car = (string)Last("Purchase").Args[0];
			Assert.EndsWith("car014", car);
			Assert.False(gm.IsUnLockById("014"));
			AndroidPlugin.PurchasePaid = true;
			Tap(w, "UI Root/CharacterPanel/LockAnchor/CommonBuyAnchor/CharacterSel");
			Assert.True(gm.IsUnLockById("014"));
			Assert.True(gm.characterPanel.unlockAnchor.activeSelf);

			// restore: the store reports another car owned
			AndroidPlugin.OwnedProducts.Add(car.Replace("014", "016"));
			Tap(w, "UI Root/CharacterPanel/ButtonClose");
			Tap(w, "BtnSetting");
			Tap(w, "ButtonRestore");
			Assert.True(gm.IsUnLockById("016"));
			// Restore unlocks only owned products, so car "015" stays locked.
			Assert.False(gm.IsUnLockById("015"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RestoreOnAFreshInstallBringsBackEveryOwnedProductBeforeTheGarageOpens()
	{
		using (var w = new GameWorld())
		{
			GameManager gm = w.Load(1f);
			Tap(w, "BtnSetting");
			Tap(w, "ButtonRemoveAds");   // unpaid: only the store's id is learnt
			// The unpaid purchase still logs the store's no-ads id. The other products are made by
			// replacing its "noads" suffix.
			string noAds = (string)Last("Purchase").Args[0];
			AndroidPlugin.OwnedProducts.AddRange(new[] { noAds.Replace("noads", "car014"), noAds.Replace("noads", "car016"), noAds });
			Tap(w, "ButtonRestore");
			Assert.True(gm.IsUnLockById("014") && gm.IsUnLockById("016"));
			// Restoring the no-ads product sets the vip pref to 1.
			Assert.Equal(1, PlayerPrefs.GetInt("meltavik_vip"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RankButtonsConnectWhenNeededAndShowBoardsAndTheEndScreenSendsTheHighScore()
	{
		using (var w = new GameWorld())
		{
			GameManager gm = StartRun(w);
			GameManager.Score = 75;
			Crash(w, gm);
			AndroidCall sent = Last("SendLeaderboard");
			// Args[1] of the leaderboard call is the score, 75. Sending it needs no connect, as
			// the next line checks.
			Assert.Equal(75, sent.Args[1]);
			Assert.Equal(0, Count("GameCenterConnect"));
			// The end screen's rank button connects once and then shows the boards.
			Tap(w, "BtnGameRank");
			Assert.Equal(1, Count("GameCenterConnect"));
			Assert.True(AndroidPlugin.SignedIn);
			Assert.Equal(1, Count("ShowLeaderboards"));
			Tap(w, "BtnGameHome");
			w.Run(1f);
			// The menu's rank button finds the player signed in: connects stay at 1 and boards
			// rise to 2.
			Tap(w, "BtnRank");
			Assert.Equal(1, Count("GameCenterConnect"));
			Assert.Equal(2, Count("ShowLeaderboards"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ShareSendsMessageLinkAndIconAndMailAsksForHelp()
	{
		using (var w = new GameWorld())
		{
			PlayerPrefs.SetInt("HighScore", 120);
			GameManager gm = StartRun(w);
			Crash(w, gm);
			Tap(w, "BtnGameShare");
			// Args are the message, the link and the icon path, in that order. The message carries
			// the stored high score of 120, not the run's score.
			object[] a = Last("DF_ShareWithPic").Args;
			Assert.EndsWith("Top is 120", (string)a[0]);
			Assert.StartsWith("https://", (string)a[1]);
			Assert.Equal(Path.Combine(Application.persistentDataPath, "Icon.png"), a[2]);

			Tap(w, "BtnGameHome");
			w.Run(1f);
			// 500 coins are enough for a prize spin.
			GameManager.Coin = 500;
			Tap(w, "BtnGacha");
			Tap(w, "PrizeButton");
			w.Run(1f);
			Tap(w, "ShareButton");
			string prize = GameManager.Instance.prizePanel.buttomTip.text;
			Assert.StartsWith("new! CAR 0", prize);
			// The prize share message ends with a space and the panel's tip text.
			Assert.EndsWith(" " + prize, (string)Last("DF_ShareWithPic").Args[0]);
			Tap(w, "UI Root/PrizePanel/CloseButton");

			Tap(w, "BtnSetting");
			Tap(w, "ButtonMail");
			Assert.Equal(1, Count("sendHelpToEmail"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AnalyticsEventsReachTheAnalyticsService()
	{
		using (var w = new GameWorld())
		{
			PlayerPrefs.SetInt("PlayerLevel", 4);
			GameManager gm = StartRun(w);
			GameManager.Score = 250;   // level 4's target
			Crash(w, gm);
			w.Run(1f);
			Tap(w, "ButtonAdsGetCoin");
			Tap(w, "ButtonAdsGetKey");
			// The events must match exactly and in order. Reaching level 4's target logs
			// PlayerLevel_005, and each end-screen ad reward, the key one included, logs
			// EarnCoinInEndPanel.
			Assert.Equal(new[] { "StartGame", "PlayerLevel_005", "GameOver", "EarnCoinInEndPanel", "EarnCoinInEndPanel" }, Umeng.Analytics.Events);
			Assert.Empty(Engine.Errors);
		}
	}
}
