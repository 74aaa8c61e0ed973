using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The world, the river, health and power, score and level, game over, cameras and effects.</summary>
public class WorldTests
{
	// Seeds for the run's first tiles (all nine share one pick): 5 plain ground, 2 with a river.
	const int Plain = 5, River = 2;

	static GameManager StartRun(GameWorld world, int seed, float load = 1f)
	{
		Random.InitState(seed);
		GameManager gm = world.Load(load);
		UICamera.Tap("BtnStartGame");
		return gm;
	}

	static List<PlaneCtrl> Tiles() { return Object.FindObjectsOfType<PlaneCtrl>().ToList(); }

	static IEnumerable<StaticItem> Mines(Component tile) { return tile.GetComponentsInChildren<StaticItem>().Where(r => r.name.StartsWith("Mine")); }

	// Brings monsters from the pool onto the car in one frame, as if it drove into them.
	static void Ram(GameManager gm, params string[] names)
	{
		foreach (string name in names)
			ObjectPooler.instance.GetPooledGameObject(name).transform.position = gm.mPlayer.transform.position;
		Engine.Step(2);
	}

	// Puts the thing on the chain ball and takes it off again until it gives way.
	static void Smash(Destructible d, System.Func<bool> broken)
	{
		Transform ball = Object.FindObjectOfType<ChainBall>().transform;
		Vector3 home = d.transform.position;
		for (int i = 0; i < 12 && !broken(); i++)
		{
			Vector3 centre = d.GetComponent<BoxCollider>().bounds.center;
			d.transform.position += ball.position - new Vector3(centre.x, ball.position.y, centre.z);
			Engine.Step(1);
			if (!broken()) { d.transform.position = home; Engine.Step(1); }
		}
		Assert.True(broken());
	}

	[Fact]
	public void CrossingACellSpawnsTheNextRowAndRecyclesFarTilesWithTheirBuildings()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world, Plain);
			Assert.All(Tiles(), t => Assert.Empty(Mines(t)));   // laid out before the run: no mines

			world.Run(3.5f);   // the car drives north past z = 30, into the next cell

			Assert.True(gm.mPlayer.transform.position.z > 30);
			var tiles = Tiles();
			var cells = tiles.Select(t => t.transform.position).OrderBy(p => p.x).ThenBy(p => p.z);
			var want = from x in new[] { -60, 0, 60 } from z in new[] { 0, 60, 120 } select new Vector3(x, 0, z);
			Assert.Equal(want, cells);
			var houses = Object.FindObjectsOfType<BuildingItem>();
			Assert.Equal(9, houses.Length);   // the southern row's went back with its tiles
			Assert.All(houses, h => Assert.Contains(h.transform.parent.GetComponent<PlaneCtrl>(), tiles));
			Assert.All(tiles.Where(t => t.transform.position.z < 120), t => Assert.Empty(Mines(t)));
			Assert.NotEmpty(tiles.Where(t => t.transform.position.z == 120).SelectMany(Mines));
			Assert.Empty(Engine.Errors);
		}
	}

	/// <summary>Holds the arrow key that turns the car toward the point, frame by frame as a player steers, until it is that near.</summary>
	static void SteerTo(GameManager gm, Vector3 point, float near)
	{
		Transform car = gm.mPlayer.transform;
		point.y = car.position.y;
		for (int i = 0; i < 1200 && gm.mGameState == GameState.GameRun && Vector3.Distance(car.position, point) > near; i++)
		{
			Vector3 to = point - car.position;
			bool right = Vector3.Cross(car.forward, to).y > 0, aimed = Vector3.Angle(car.forward, to) < 1;
			Input.SetKey(KeyCode.RightArrow, right && !aimed);
			Input.SetKey(KeyCode.LeftArrow, !right && !aimed);
			Engine.Step(1);
		}
		Input.SetKey(KeyCode.RightArrow, false);
		Input.SetKey(KeyCode.LeftArrow, false);
	}

	[Fact]
	public void MinesLaidOnANewRowStillLieThereWhenTheCarArrivesAndOneKillsIt()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world, Plain);
			world.Run(3.5f);   // past z = 30: the row at z = 120 is laid, with its mines
			Transform car = gm.mPlayer.transform;
			StaticItem mine = Tiles().Where(t => t.transform.position.z == 120).SelectMany(Mines)
				.OrderBy(m => Vector3.Distance(m.transform.position, car.position)).First();
			SteerTo(gm, mine.transform.position, 3f);
			Assert.True(mine.gameObject.activeInHierarchy);
			SteerTo(gm, mine.transform.position, 0f);
			world.Run(0.2f);
			Assert.Equal(GameState.GameFail, gm.mGameState);
			Assert.True(Vector3.Distance(mine.transform.position, car.position) < 3);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PassingACellCornerRecyclesTheTileLaidAFrameBefore()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world, Plain);
			Random.InitState(4);   // draws that make the tile laid at (120, -60) one the pool has not used yet
			Transform car = gm.mPlayer.transform;
			// the car is steered at a point just east of the corner (30, 30), so it passes x = 30 a
			// frame or two before z = 30: a tile laid for the one is out of range at the other
			SteerTo(gm, new Vector3(30.2f, 0, 30), 1f);
			world.Run(0.3f);

			Assert.True(car.position.x > 30 && car.position.z > 30);
			var cells = Tiles().Select(t => t.transform.position).OrderBy(p => p.x).ThenBy(p => p.z);
			var want = from x in new[] { 0, 60, 120 } from z in new[] { 0, 60, 120 } select new Vector3(x, 0, z);
			Assert.Equal(want, cells);   // (120, -60), laid as x passed 30, went back as z did
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RiverDrownsTheCarWithABlastAndRemovesMonstersAndCiviliansThatReachIt()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world, River);
			world.Run(1.5f);
			Vector3 water = Object.FindObjectsOfType<PlaneRiver>().Single(r => r.transform.position == new Vector3(0, 0, 26)).transform.position;
			GameObject zombie = Object.FindObjectOfType<Zombie>().gameObject;
			GameObject civilian = ObjectPooler.instance.GetPooledGameObject("Civilian");
			zombie.transform.position = water + Vector3.right * 10;
			civilian.transform.position = water - Vector3.right * 10;
			Engine.Step(1);   // (the pool may hand them out again later)
			Assert.False(zombie.activeSelf);
			Assert.False(civilian.activeSelf);
			Assert.Equal(GameState.GameRun, gm.mGameState);

			world.Run(1.2f);   // the car reaches the water

			Assert.Equal(GameState.GameFail, gm.mGameState);
			Assert.Equal(0f, gm.mPlayer.health);
			ParticleSystem blast = Effects.parentObject.GetComponentsInChildren<ParticleSystem>().Single();
			Assert.Equal("WaterExplosion(Clone)", blast.name);
			Vector3 spout = blast.transform.Find("Spout").position - blast.transform.position;
			Assert.True(Vector3.Distance(new Vector3(0, 10, 0), spout) < 1e-3f, "spout at " + spout);   // the blast pushed it up
			world.Run(1f);
			Assert.True(blast == null);   // gone when its particles are done
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ATankOnARiverTileThePoolBringsBackChasesTheCarFromItsNewPost()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world, River);
			List<PlaneCtrl> first = Tiles();
			Random.InitState(6);   // draws that lay a river tile at (120, 0, 0): one of the first nine, back from the pool
			SteerTo(gm, new Vector3(80, 0, 0), 1f);   // east, past x = 30
			PlaneCtrl tile = Tiles().Single(t => t.transform.position == new Vector3(120, 0, 0));
			Assert.Contains(tile, first);
			EnemyItem tank = tile.GetComponentsInChildren<EnemyItem>().Single(e => e.isEnableTankAI);
			Vector3 post = tank.transform.position;   // (102, 0, 8): the car passes it at 8 units
			float moved = 0, reach = 0;
			for (int i = 0; i < 150; i++)
			{
				Engine.Step(1);
				Vector3 off = tank.transform.position - post;
				moved = Mathf.Max(moved, off.magnitude);
				reach = Mathf.Max(reach, Mathf.Max(Mathf.Abs(off.x), Mathf.Abs(off.z)));
			}
			Assert.True(moved > 2 && reach < tank.mAreaLen, "moved " + moved + ", " + reach + " out on an axis");
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PowerDrainsBarsFollowAlarmAndBrokenEffectShowAndEmptyPowerEndsTheRunWithNoRevive()
	{
		using (var world = new GameWorld())
		{
			PlayerPrefs.SetInt("HighScore", 50);
			GameManager gm = StartRun(world, Plain, 1.2f);
			GameManager.Score = 40;   // a revive would be offered, if an ad could play
			GamePanel panel = gm.gamePanel;
			PlayerCtrl car = gm.mPlayer;
			world.Run(1.6f);   // drains at 1.8 s and 2.6 s
			Assert.Equal(car.powerMax - 4, car.power);
			Assert.Equal(car.power / car.powerMax, panel.mPowerBar.sliderValue, 4);

			car.health = 35;
			Ram(gm, "Zombie");   // body and bite: 10
			Assert.Equal(0.25f, panel.mBloodBar.sliderValue, 4);
			Assert.False(car.mBrokenEffect.activeSelf);
			Ram(gm, "Zombie");
			Assert.True(car.mBrokenEffect.activeSelf);   // below 20%
			Assert.False(panel.bloodBack.activeSelf);
			Assert.False(gm.alertSound.activeSelf);
			Ram(gm, "Zombie");
			Assert.True(panel.bloodBack.activeSelf);   // below 10%: the red overlay and the alarm
			Assert.True(gm.alertSound.GetComponent<AudioSource>().isPlaying);
			Assert.Equal(GameState.GameRun, gm.mGameState);

			car.power = 2;
			world.Run(1f);   // the next drain empties it

			Assert.Equal(0f, panel.mPowerBar.sliderValue);
			Assert.Equal(GameState.GameFail, gm.mGameState);
			Assert.False(gm.isReviveShow);
			Assert.False(gm.revivePanel.gameObject.activeSelf);
			Assert.True(gm.endPanel.gameObject.activeSelf);
			Assert.False(gm.alertSound.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ScoreLevelBarPopUpsTipsAndBadgesFollowEachGainAndTheLevelTargetWins()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world, Plain);
			GamePanel p = gm.gamePanel;
			world.Run(0.2f);
			Ram(gm, "Zombie");
			Assert.Equal("1", p.mScoreLabel.text);
			Assert.Equal("+1", p.addPoint.text);
			Assert.True(p.addPoint.GetComponent<TweenPosition>().enabled);
			Assert.Equal(0.01f, p.levelProgress.sliderValue, 4);   // level 1 targets 100
			Assert.False(p.gameTips.tipObject.activeSelf);
			Assert.All(p.mBadges, b => Assert.False(b.activeSelf));

			GameManager.Score = 40;
			Ram(gm, "ZombieBig");
			Assert.Equal("45", p.mScoreLabel.text);
			Assert.Equal("+5", p.addPoint.text);
			Assert.True(p.gameTips.tipObject.activeSelf);
			Assert.Equal(new[] { true, true, false }, p.mBadges.Take(3).Select(b => b.activeSelf));

			GameManager.Score = 96;
			Ram(gm, "ZombieBig");
			Assert.Equal(0.2f, Time.timeScale);
			Assert.True(p.winBack.activeSelf);
			Assert.Equal(GameState.GameRun, gm.mGameState);
			world.Run(1.6f);   // 0.3 s in slow motion
			Assert.Equal(GameState.GameFail, gm.mGameState);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(p.winBack.activeSelf);
			Assert.True(gm.endPanel.gameObject.activeSelf);
			Assert.Equal(2, GameManager.PlayerLevel);
			Assert.Equal(0, Handheld.VibrateCount);   // a win neither shakes nor vibrates
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void GameOverHappensOncePerRunWithAllItsEffects()
	{
		using (var world = new GameWorld())
		{
			PlayerPrefs.SetInt("KillZombieNum", 7);
			PlayerPrefs.SetInt("HighScore", 1);
			GameManager gm = StartRun(world, Plain);
			world.Run(2f);
			Transform cam = CamRoot.Instance.mCamera;
			AudioSource music = MusicManager.mInstance.GetComponent<AudioSource>();
			Assert.True(cam.localPosition.y > 15);   // zoomed out
			float volume = music.volume;
			Assert.True(volume > 0.1f);
			Quaternion level = cam.localRotation;

			gm.mPlayer.health = 15;
			Ram(gm, "Zombie", "Zombie");   // two deadly hits: two calls to end the run
			world.Run(0.2f);

			Assert.Equal(GameState.GameFail, gm.mGameState);
			Assert.True(gm.endPanel.gameObject.activeSelf);
			Assert.False(gm.gamePanel.gameObject.activeSelf);
			Assert.NotEqual(level, cam.localRotation);   // the failed run shakes the camera
			Assert.Equal(1, Handheld.VibrateCount);
			Assert.Equal(1, GameManager.GameTimes);
			Assert.Equal(9, GameManager.KillZombieNum);
			Assert.Single(Umeng.Analytics.Events, e => e.Contains("GameOver"));
			Assert.Equal(2, PlayerPrefs.GetInt("HighScore"));
			Assert.Equal("2", gm.endPanel.scoreLabel.text);
			world.Run(2f);
			Assert.True(cam.localPosition.y < 13);   // zoomed in
			Assert.True(music.volume < volume / 2);
			Assert.Equal(level, cam.localRotation);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void EachPanelShowsItsCameraACollapseShakesAndDebrisIsSizedThenPooled()
	{
		using (var world = new GameWorld())
		{
			Random.InitState(Plain);
			GameManager gm = world.Load(1f);
			CameraManager cams = CameraManager.Instance;
			var taps = new[] { "BtnCharacter", "UI Root/CharacterPanel/ButtonClose", "BtnBallChar", "UI Root/BallPanel/ButtonClose", "BtnGacha", "UI Root/PrizePanel/CloseButton", "BtnStartGame" };
			var views = new[] { cams.cameraChar, cams.cameraMenu, cams.cameraBall, cams.cameraMenu, cams.cameraGacha, cams.cameraMenu, cams.cameraGame };
			Assert.Same(cams.cameraMenu, Camera.main.gameObject);
			for (int i = 0; i < taps.Length; i++)
			{
				UICamera.Tap(taps[i]);
				world.Run(0.1f);
				Assert.Same(views[i], Camera.main.gameObject);
				Assert.Single(Object.FindObjectsOfType<Camera>());
			}

			TreeItem tree = Object.FindObjectOfType<TreeItem>();
			Smash(tree, () => !tree.gameObject.activeSelf);
			GameObject debris = Effects.parentObject.transform.GetComponentsInChildren<Transform>().Single(t => t.name == "Destruction(Clone)").gameObject;
			ParticleSystem[] systems = debris.GetComponentsInChildren<ParticleSystem>();
			Assert.Equal(3, systems.Length);
			foreach (ParticleSystem ps in systems)
			{
				Assert.Equal(new Vector3(1.2f, 3.2f, 1.2f), ps.transform.localScale);   // 0.8 of the tree's 1.5 x 4 x 1.5
				Assert.Equal(10, ps.particleCount);
			}
			Assert.Equal(tree.transform.position, debris.transform.position);   // at the tree's foot

			Transform cam = cams.cameraGame.transform;
			Quaternion level = cam.localRotation;
			BuildingItem house = Object.FindObjectOfType<BuildingItem>();
			Smash(house, () => house.state == BuildingItem.States.Destruction);
			world.Run(0.1f);
			Assert.NotEqual(level, cam.localRotation);
			Assert.True(debris.activeSelf);
			world.Run(2f);
			Assert.Equal(level, cam.localRotation);
			Assert.False(debris.activeSelf);   // its particles died: back in the pool
			Assert.Null(debris.transform.parent);
			Assert.Empty(Engine.Errors);
		}
	}
}
