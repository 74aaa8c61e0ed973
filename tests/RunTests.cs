using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Starting a run, driving, the chain ball, the car body, pickups, zombies and enemies.</summary>
public class RunTests
{
	static GameManager StartRun(GameWorld w, int seed = 1)
	{
		Random.InitState(seed);
		GameManager gm = w.Load(1f);
		UICamera.Tap("BtnStartGame");
		w.Run(0.1f);
		return gm;
	}

	/// <summary>Stops the car where it stands (or at a spot), facing +z, so a test can place things around it.</summary>
	static PlayerCtrl Park(GameManager gm, Vector3 at)
	{
		PlayerCtrl car = gm.mPlayer;
		car.speed = car.runSpeed = 0;
		car.transform.position = at;
		car.transform.rotation = Quaternion.identity;
		foreach (ChainBall ball in Object.FindObjectsOfType<ChainBall>()) ball.SetHook(car.mChainHook);   // the ball laid out behind
		Engine.Step(1);
		return car;
	}

	static ChainBall Ball() { return Object.FindObjectsOfType<ChainBall>().Single(); }

	/// <summary>Moves the target so its box centre sits at the point, for one frame.</summary>
	static void Touch(Component target, Vector3 at)
	{
		target.transform.position += at - target.GetComponent<Collider>().bounds.center;
		Engine.Step(1);
	}

	/// <summary>Hits the target with the ball the given times, lifting it away between hits.</summary>
	static void Smash(Component target, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			target.transform.position += Vector3.up * 20; Engine.Step(1);
			Touch(target, Ball().transform.position);
		}
	}

	[Fact]
	public void StartButtonStartsTheRunAndTwoTutorialPressesHideTheOverlay()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world);
			Assert.Equal(GameState.GameRun, gm.mGameState);
			Assert.False(gm.menuPanel.gameObject.activeSelf);
			Assert.True(gm.gamePanel.gameObject.activeSelf);
			Assert.Same(CameraManager.Instance.cameraGame, Camera.main.gameObject);
			Assert.False(gm.menuMusic.activeSelf);
			AudioSource music = MusicManager.mInstance.GetComponent<AudioSource>();
			Assert.True(music.isPlaying);
			world.Run(3f);
			Assert.True(music.volume > 0.1f);
			Assert.True(Vector3.Distance(CamRoot.Instance.mZoomOutOffset, CamRoot.Instance.mCamera.localPosition) < 0.1f);

			GamePanel panel = gm.gamePanel;
			Assert.True(panel.tutorialObj.activeInHierarchy);
			UICamera.Tap("TutorialButton");
			Assert.True(panel.tutorialObj.activeSelf);
			Assert.True(GameObject.Find("TutorialStep2") != null);
			UICamera.Tap("TutorialButton");
			Assert.False(panel.tutorialObj.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));

			gm.GameReset();   // the next run shows no tutorial
			world.Run(1f);
			UICamera.Tap("BtnStartGame");
			Assert.False(GameManager.Instance.gamePanel.tutorialObj.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void CarSpeedsUpToRunSpeedAndTurnsWithKeysAndButtons()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world);
			PlayerCtrl car = gm.mPlayer;
			Assert.True(car.speed < car.runSpeed);
			world.Run(1.2f);
			Assert.Equal(car.runSpeed, car.speed);
			Vector3 from = car.transform.position;
			world.Run(0.5f);
			Assert.Equal(car.runSpeed * 0.5f, car.transform.position.z - from.z, 1);

			// Each way of steering turns the car for as long as it is held.
			float Turn(System.Action hold, System.Action let)
			{
				car.transform.rotation = Quaternion.identity;
				hold(); world.Run(0.5f); let();
				float yaw = car.transform.eulerAngles.y;
				world.Run(0.2f);
				Assert.Equal(yaw, car.transform.eulerAngles.y, 2);
				return yaw > 180 ? yaw - 360 : yaw;
			}
			Assert.Equal(45f, Turn(() => Input.SetKey(KeyCode.D, true), () => Input.SetKey(KeyCode.D, false)), 0);
			Assert.Equal(-45f, Turn(() => Input.SetKey(KeyCode.A, true), () => Input.SetKey(KeyCode.A, false)), 0);
			Assert.Equal(45f, Turn(() => Input.SetKey(KeyCode.RightArrow, true), () => Input.SetKey(KeyCode.RightArrow, false)), 0);
			Assert.Equal(-45f, Turn(() => Input.SetKey(KeyCode.LeftArrow, true), () => Input.SetKey(KeyCode.LeftArrow, false)), 0);
			Assert.Equal(-45f, Turn(() => UICamera.Press("TurnLeft"), () => UICamera.Release("TurnLeft")), 0);
			Assert.Equal(45f, Turn(() => UICamera.Press("TurnRight"), () => UICamera.Release("TurnRight")), 0);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ChainBallTrailsTheCarAndSmashesWhatItTouches()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world);
			world.Run(1f);
			ChainBall ball = Ball();
			Vector3 hook = gm.mPlayer.mChainHook.transform.position;
			Assert.Equal(ball.mChainLength, Vector3.Distance(hook, ball.transform.position), 2);
			Assert.True(ball.transform.position.z < hook.z);
			PlayerCtrl car = Park(gm, gm.mPlayer.transform.position);

			// a zombie dies, counts, scores and goes back to the pool after 1.2 s
			GameObject zombie = ObjectPooler.instance.GetPooledGameObject("Zombie");
			Smash(zombie.GetComponent<Zombie>());
			Assert.Equal(1, GameManager.KillZombieThisPlay);
			Assert.Equal(1, GameManager.Score);
			Assert.Equal("Dead", zombie.GetComponent<Animator>().CurrentState);
			world.Run(1.1f);
			Assert.True(zombie.activeSelf);
			world.Run(0.2f);
			Assert.False(zombie.activeSelf);

			// a building flashes on each hit, then collapses: civilians, score, and it sinks away
			BuildingItem house = Object.FindObjectsOfType<BuildingItem>().First();
			int hits = house.myScore / 2 + 1;
			Smash(house, hits - 1);
			Assert.Equal("DefaultHit_Material", house.GetComponent<Renderer>().sharedMaterial.name);
			Assert.Equal(1, GameManager.Score);
			Smash(house);
			Assert.Equal(1 + house.myScore, GameManager.Score);
			Assert.Equal(BuildingItem.States.Destruction, house.state);
			var civilians = Object.FindObjectsOfType<CivilianItem>();
			Assert.InRange(civilians.Length, 2, 4);
			world.Run(5f);
			Assert.False(house.gameObject.activeSelf);

			// trees, road pieces and static items break with debris; a civilian dies
			int score = GameManager.Score;
			TreeItem tree = Object.FindObjectsOfType<TreeItem>().First();
			Smash(tree);
			Assert.False(tree.gameObject.activeSelf);
			RoadItem road = Object.FindObjectsOfType<RoadItem>().First();
			Smash(road);
			Assert.False(road.gameObject.activeSelf);
			StaticItem fence = Object.FindObjectsOfType<StaticItem>().First();
			Smash(fence, fence.myScore / 2 + 1);
			Assert.False(fence.gameObject.activeSelf);
			Assert.Equal(score + tree.myScore + road.myScore + fence.myScore, GameManager.Score);
			Assert.True(GameObject.Find("Destruction(Clone)").GetComponentsInChildren<ParticleSystem>().All(p => p.particleCount > 0));
			CivilianItem civilian = Object.FindObjectsOfType<CivilianItem>().First();
			Smash(civilian);
			Assert.False(civilian.gameObject.activeSelf);

			// a breakable with a floor and no renderer lays a unit floor and still takes two hits
			GameObject crate = new GameObject("Crate");
			crate.AddComponent<BoxCollider>();
			Destructible box = crate.AddComponent<Destructible>();
			box.houseFloor = new GameObject("CrateFloor");
			box.myScore = 2;
			Engine.Step(1);
			Assert.Equal(Vector3.one, GameObject.Find("CrateFloor(Clone)").transform.localScale);
			score = GameManager.Score;
			Smash(box);
			Assert.Equal(score, GameManager.Score);
			Smash(box);
			Assert.Equal(score + 2, GameManager.Score);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AHouseTakenAgainFromThePoolTakesAsManyHitsAsANewOne()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world);
			Park(gm, gm.mPlayer.transform.position);
			BuildingItem house = Object.FindObjectsOfType<BuildingItem>().First();
			int hits = house.myScore / 2 + 1;
			Smash(house, hits - 1);
			Assert.Equal(BuildingItem.States.Idle, house.state);
			Smash(house);
			Assert.Equal(BuildingItem.States.Destruction, house.state);
			world.Run(5f);
			Assert.False(house.gameObject.activeSelf);

			// the next tile that asks for this kind gets it back
			Assert.Same(house.gameObject, ObjectPooler.instance.GetPooledGameObject(house.name.Replace("(Clone)", "")));
			Smash(house, hits - 1);
			Assert.Equal(BuildingItem.States.Idle, house.state);
			Smash(house);
			Assert.Equal(BuildingItem.States.Destruction, house.state);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void CarBodyCrushesASmallMonsterAndDiesOnAMine()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world);
			PlayerCtrl car = Park(gm, Vector3.zero);
			Vector3 body = car.GetComponent<Collider>().bounds.center;
			Zombie zombie = ObjectPooler.instance.GetPooledGameObject("Zombie").GetComponent<Zombie>();
			Touch(zombie, body + new Vector3(2f, 0, 0));   // its bite reaches the car first
			float health = car.health;
			Touch(zombie, body);
			Assert.True(zombie.isDead);
			Assert.Equal(1, GameManager.KillZombieThisPlay);
			Assert.Equal(health - zombie.mAttackDamage, car.health);

			StaticItem mine = ObjectPooler.instance.GetPooledGameObject("Mine").GetComponent<StaticItem>();
			Touch(mine, body);
			Assert.True(car.health <= 0);
			Assert.Equal("PlayerDie", SoundManager.Instance.GetComponent<AudioSource>().LastPlayed.name);
			world.Run(0.2f);
			Assert.Equal(GameState.GameFail, gm.mGameState);
			Assert.True(mine.gameObject.activeSelf);
			Zombie late = ObjectPooler.instance.GetPooledGameObject("Zombie").GetComponent<Zombie>();
			Smash(late);   // once the run is over the ball smashes nothing
			Assert.False(late.isDead);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void PickupsAddCoinsHealthAndPowerUpToTheMaximum()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world);
			PlayerCtrl car = Park(gm, Vector3.zero);
			T Drop<T>(string name) where T : Component
			{
				return Object.Instantiate(GameScene.Prefab(name), car.GetComponent<Collider>().bounds.center, Quaternion.identity).GetComponent<T>();
			}
			Coin coin = Drop<Coin>("PickUpCoin");
			coin.count = 3;
			Engine.Step(1);
			Assert.Equal(30, GameManager.Coin);
			Assert.Equal(30, GameManager.GetCoinThisPlay);
			Assert.Equal(30, PlayerPrefs.GetInt("Coin"));
			Assert.True(coin == null);

			car.health = 20;
			Health health = Drop<Health>("PickUpHealth");
			Assert.Contains(health.count, new[] { 20, 50 });
			Engine.Step(1);
			Assert.Equal(20 + health.count, car.health);
			car.health = car.healthMax - 5;
			Drop<Health>("PickUpHealth");
			Engine.Step(1);
			Assert.Equal(car.healthMax, car.health);
			Assert.Equal(1f, gm.gamePanel.mBloodBar.sliderValue);

			car.power = 50;
			Drop<Power>("PickUpPower").count = 2;
			Engine.Step(1);
			Assert.Equal(66, car.power);
			car.power = car.powerMax - 3;
			Drop<Power>("PickUpPower");
			Engine.Step(1);
			Assert.Equal(car.powerMax, car.power);
			Assert.Equal(1f, gm.gamePanel.mPowerBar.sliderValue);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void SpawnerFillsItsCapWithZombiesThatChaseAndBiteWithACooldown()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world);
			// 30 units from the origin tile's spawner, over 40 from the others, out of the zombies' sight
			PlayerCtrl car = Park(gm, new Vector3(5, 0, 5));
			Vector3 spawner = GameObject.Find("ZombieSpawner").transform.position;
			Zombie[] Zombies() { return Object.FindObjectsOfType<Zombie>(); }
			world.Run(1.1f);
			Assert.Single(Zombies());
			world.Run(6f);
			Assert.Equal(4, Zombies().Length);
			Assert.All(Zombies(), z => Assert.True(Mathf.Abs(z.transform.position.x - spawner.x) <= 8 && Mathf.Abs(z.transform.position.z - spawner.z) <= 8));
			Assert.All(Zombies(), z => Assert.Equal(ZombieKind.ZombieNormal, z.zombieKind));

			// within its sight a zombie walks to the car; its bite hurts, then waits out its cooldown
			Zombie zombie = Zombies().OrderBy(z => z.transform.position.z).First();   // the others stay out of sight
			Park(gm, zombie.transform.position - new Vector3(0, 0, 8));   // ahead of the car, clear of the ball
			float before = Vector3.Distance(zombie.transform.position, car.transform.position);
			world.Run(0.5f);
			Assert.True(Vector3.Distance(zombie.transform.position, car.transform.position) < before - 0.4f);
			Vector3 near = car.GetComponent<Collider>().bounds.center + new Vector3(2f, 0, 0);
			float health = car.health;
			Touch(zombie, near);
			Assert.Equal(health - zombie.mAttackDamage, car.health);
			zombie.transform.position += Vector3.right * 5; Engine.Step(1);
			Touch(zombie, near);
			Assert.Equal(health - zombie.mAttackDamage, car.health);
			zombie.transform.position += Vector3.right * 5; world.Run(1f);
			Touch(zombie, near);
			Assert.Equal(health - 2 * zombie.mAttackDamage, car.health);

			// with no car, zombies, civilians and road pieces stand where they are
			ObjectPooler.instance.GetPooledGameObject("Civilian", zombie.transform.position, Quaternion.identity);
			gm.mPlayer = null;
			world.Run(0.5f);
			Assert.True(zombie.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void BigZombiesSpawnOnlyAfterScore60()
	{
		using (var world = new GameWorld())
		{
			PlayerPrefs.SetInt("PlayerLevel", 60);   // a big one then comes with every other spawn
			GameManager gm = StartRun(world);
			Park(gm, new Vector3(5, 0, 5));
			world.Run(5f);
			Assert.Equal(4, Object.FindObjectsOfType<Zombie>().Length);
			Assert.DoesNotContain(Object.FindObjectsOfType<Zombie>(), z => z.zombieKind == ZombieKind.ZombieBig);
			gm.AddScore(61);
			world.Run(5f);
			Assert.Contains(Object.FindObjectsOfType<Zombie>(), z => z.zombieKind == ZombieKind.ZombieBig);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TankChasesTheCarToTheEdgeOfItsAreaFiringAndASoldierDiesAsAHuman()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world, 2);   // seed 2: every tile has a river, a tank and a soldier
			EnemyItem tank = Object.FindObjectsOfType<EnemyItem>().Where(e => e.isEnableTankAI).OrderBy(e => e.transform.position.magnitude).First();
			Vector3 post = tank.transform.position;
			PlayerCtrl car = Park(gm, post + new Vector3(12, 0, 0));
			world.Run(1f);
			Assert.InRange(tank.transform.position.x - post.x, 1.5f, 2.5f);   // 2 units a second toward the car
			world.Run(2f);
			Assert.InRange(tank.transform.position.x - post.x, tank.mAreaLen, tank.mAreaLen + 0.1f);   // and no further than its area
			Assert.Equal(car.healthMax - 10, car.health);   // two shots: on sight and 2 s later

			EnemyItem soldier = Object.FindObjectsOfType<EnemyItem>().Where(e => e.isHuman).OrderBy(e => e.transform.position.magnitude).First();
			Smash(soldier, soldier.myScore / 2 + 1);
			Assert.False(soldier.gameObject.activeSelf);
			Assert.Contains(SoundManager.Instance.GetComponent<AudioSource>().LastPlayed, SoundManager.Instance.enemyDieSound);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TurretFlyerAndFffAttackTheCarAndASmashedFffRestoresPower()
	{
		using (var world = new GameWorld())
		{
			GameManager gm = StartRun(world);   // seed 1: every tile has a turret
			Assert.Empty(Object.FindObjectsOfType<Bullet>());   // no turret within its 20 units of the start
			EnemyItem turret = Object.FindObjectsOfType<EnemyItem>().OrderBy(e => e.transform.position.magnitude).First();
			PlayerCtrl car = Park(gm, turret.transform.position + new Vector3(-12, 0, 0));
			Vector3 aim = car.transform.position - turret.mFireBody.position;
			Assert.True(Vector3.Angle(turret.mFireBody.forward, new Vector3(aim.x, 0, aim.z)) < 1f);
			world.Run(1f);
			Assert.Equal(car.healthMax - 5, car.health);

			// a flyer turns toward the car and shoots it
			float health = car.health;
			Park(gm, Vector3.zero);
			GameObject flyer = Object.Instantiate(GameScene.Prefab("PlaneEnemy"), new Vector3(0, 1, 25), Quaternion.Euler(0, 90, 0));
			float Off() { return Vector3.Angle(flyer.transform.forward, car.transform.position - flyer.transform.position); }
			float off = Off();
			Vector3 heading = flyer.transform.forward;
			Engine.Step(1);
			Assert.InRange(Vector3.Angle(heading, flyer.transform.forward), 1f, 1.6f);   // 90 degrees a second
			world.Run(0.5f);
			Assert.True(Off() < off - 30);
			world.Run(2.5f);
			Assert.True(car.health < health && (health - car.health) % 5 == 0);
			Object.Destroy(flyer);
			world.Run(0.5f);

			// the FFF flies into the car; smashed by the ball it scores and gives back 5% power
			health = car.health;
			FFF fff = Object.Instantiate(GameScene.Prefab("FFF"), new Vector3(0, 0.8f, 10), Quaternion.Euler(0, 180, 0)).GetComponent<FFF>();
			world.Run(1.2f);
			Assert.Equal(health - fff.atk, car.health);
			int score = GameManager.Score;
			car.power = 50;
			Smash(fff);
			Assert.True(fff == null);
			Assert.Equal(score + 1, GameManager.Score);
			Assert.Equal(50 + car.powerMax * 0.05f, car.power, 3);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TankFiresAtTheNearestDestructible()
	{
		using (var world = new GameWorld())
		{
			PlayerPrefs.SetString("CurrentCharId", "018");
			GameManager gm = StartRun(world);
			Assert.True(gm.mPlayer.isTank);
			Assert.Empty(Object.FindObjectsOfType<ChainBall>());
			// away from the buildings and their origins (tile centres): two trees in range, 6.3 and 10 away
			PlayerCtrl tank = Park(gm, new Vector3(-6, 0, -40));
			var trees = Object.FindObjectsOfType<TreeItem>().OrderBy(t => Vector3.Distance(t.transform.position, tank.transform.position)).ToArray();
			TreeItem near = trees[0], far = trees[1];
			for (int i = 0; i < 120 && near.gameObject.activeSelf; i++) Engine.Step(1);
			Assert.False(near.gameObject.activeSelf);
			Assert.True(far.gameObject.activeSelf);
			world.Run(2f);
			Assert.False(far.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}
}
