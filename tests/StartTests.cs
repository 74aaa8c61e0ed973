/*
 * Two tests load the game in a GameWorld for a set time, then check the scene, the UI labels and
 * PlayerPrefs. The first stores progress before loading and expects the menu, car, ball and ground
 * tiles to reflect it. The second starts with no saved data, expects default unlock lists, then
 * changes progress, resets and checks it again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start and saved progress.</summary>
public class StartTests
{
	[Fact]
	public void StartLoadsSavedProgressSpawnsCarBallTilesAndMenuThenAsksToQuit()
	{
		using (var world = new GameWorld())
		{
			PlayerPrefs.SetInt("Coin", 500);
			PlayerPrefs.SetInt("Key", 3);
			PlayerPrefs.SetString("Characters", "001,True");
			PlayerPrefs.SetString("Balls", "02,True");
			PlayerPrefs.SetString("CurrentCharId", "001");
			PlayerPrefs.SetString("CurrentBallId", "02");
			// Saved and reloaded before Load, so the game starts from stored progress.
			PlayerPrefs.Save();
			PlayerPrefs.Reload();

			GameManager gm = world.Load(1f);

			Assert.True(gm.menuPanel.gameObject.activeInHierarchy);
			Assert.Equal("500", gm.coinLabel.text);
			Assert.Equal("3", gm.keyLabel.text);
			Assert.Equal("001(Clone)", gm.mPlayer.name);
			ChainBall ball = Object.FindObjectsOfType<ChainBall>().Single();
			Assert.Equal("02(Clone)", ball.name);
			Vector3 hook = gm.mPlayer.mChainHook.transform.position;
			// The ball rests one chain length from the car's hook, to two decimal places.
			Assert.Equal(ball.mChainLength, Vector3.Distance(hook, ball.transform.position), 2);

			var tiles = Object.FindObjectsOfType<PlaneCtrl>().Select(p => p.transform.position).ToList();
			// A 3 x 3 grid of tiles, 60 apart and centred on the origin.
			Assert.Equal(9, tiles.Count);
			foreach (int x in new[] { -60, 0, 60 })
				foreach (int z in new[] { -60, 0, 60 })
					Assert.Contains(new Vector3(x, 0, z), tiles);

			Assert.True(gm.menuPanel.AnchorDailyGift.activeInHierarchy);
			Assert.True(Engine.QuitRequested);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void FirstLaunchWritesDefaultsAndChangesAreReadBackAfterReload()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = world.Load(0.5f);
			var chars = PlayerPrefs.GetString("Characters").Split(';');
			// Twenty characters and six balls by default, with only the first of each unlocked.
			Assert.Equal(20, chars.Length);
			Assert.Contains("000,True", chars);
			Assert.Contains("019,False", chars);
			var balls = PlayerPrefs.GetString("Balls").Split(';');
			Assert.Equal(6, balls.Length);
			Assert.Contains("01,True", balls);
			Assert.Contains("06,False", balls);
			Assert.True(gm.IsBallUnLockById("01"));
			Assert.False(gm.IsBallUnLockById("02"));

			gm.UnLockCharacterById("007");
			gm.UpdateCoin(250);
			gm.GameReset();
			world.Run(0.5f);

			// Read again after the reset, so the checks use whichever manager is current then.
			gm = GameManager.Instance;
			Assert.True(gm.IsUnLockById("007"));
			Assert.False(gm.IsUnLockById("008"));
			Assert.Equal(250, GameManager.Coin);
			Assert.Equal("250", gm.coinLabel.text);
		}
	}
}
