using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 6: screen capture, vibration, Arabic text, the FPS display and the scene components.</summary>
public class ComponentTests
{
	// ---------------------------------------------------------------- helpers

	/// <summary>An object as the scene holds it: made off, so the fields are set before Awake (SetActive(true) wakes it).</summary>
	static GameObject Obj(string name, Transform parent = null, bool active = false)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>Width, height and the first pixel's RGB of a PNG file (the first IDAT chunk, unfiltered row 0).</summary>
	static (int w, int h, byte[] rgb) ReadPng(string path)
	{
		byte[] b = File.ReadAllBytes(path);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, b.Take(8));
		Func<int, int> be = o => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];
		Assert.Equal("IDAT", System.Text.Encoding.ASCII.GetString(b, 37, 4));
		var raw = new MemoryStream();
		using (var z = new ZLibStream(new MemoryStream(b, 41, be(33)), CompressionMode.Decompress)) z.CopyTo(raw);
		return (be(16), be(20), raw.ToArray().Skip(1).Take(3).ToArray());
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
	}

	static void StartRun(GameWorld world)
	{
		UICamera.Tap("BtnStartGame");
		world.Run(0.5f);
	}

	/// <summary>Takes an object from the pool right in front of the car, where it drives into it next.</summary>
	static GameObject InFrontOfCar(string pooled)
	{
		Transform car = GameManager.Instance.mPlayer.transform;
		return ObjectPooler.instance.GetPooledGameObject(pooled, car.position + car.forward * 3f, Quaternion.identity);
	}

	/// <summary>Swings the ball into a building until it collapses: the building is moved off and back onto the ball.</summary>
	static BuildingItem CollapseBuildingWithBall()
	{
		BuildingItem house = UnityEngine.Object.FindObjectsOfType<BuildingItem>().First();
		Transform ball = UnityEngine.Object.FindObjectOfType<ChainBall>().transform;
		for (int i = 0; i < 20 && house.state != BuildingItem.States.Destruction; i++)
		{
			house.transform.position += Vector3.up * 100f;
			Engine.Step(1);
			house.transform.position += ball.position - house.GetComponent<Collider>().bounds.center;
			Engine.Step(1);
		}
		Assert.Equal(BuildingItem.States.Destruction, house.state);
		return house;
	}

	// ---------------------------------------------------------------- 1. screen capture

	[Fact]
	public void CaptureWritesCameraPicturePngShownOnTextureAndImageAfterFirstAwakeClearsOldPngsAndWritesIcon()
	{
		using (var world = new GameWorld())
		{
			string share = Path.Combine(world.DataPath, "Share.png"), note = Path.Combine(world.DataPath, "note.txt");
			Directory.CreateDirectory(world.DataPath);
			File.WriteAllBytes(share, new byte[] { 1 });
			File.WriteAllText(note, "kept");
			Screen.SetResolution(40, 30, false);

			GameManager gm = world.Load(0.1f);
			Assert.False(File.Exists(share));
			Assert.True(File.Exists(note));
			var icon = ReadPng(Path.Combine(world.DataPath, "Icon.png"));
			Assert.Equal((64, 64), (icon.w, icon.h));

			CaptureCam.Instance.cameraComponent.backgroundColor = new Color(1f, 0.5f, 0f, 1f);
			gm.CaptureScreen(gm.endPanel.sharePhoto);
			var png = ReadPng(share);
			Assert.Equal((40, 30), (png.w, png.h));
			Assert.Equal(new byte[] { 255, 128, 0 }, png.rgb);
			Assert.Equal(40, gm.endPanel.sharePhoto.mainTexture.width);

			Image polaroid = Obj("Polaroid", null, true).AddComponent<Image>();
			CaptureCam.Instance.WriteCapture("Polaroid.png", polaroid);
			Assert.Equal((40, 30), (polaroid.sprite.texture.width, polaroid.sprite.texture.height));
			Assert.Equal(new byte[] { 255, 128, 0 }, ReadPng(Path.Combine(world.DataPath, "Polaroid.png")).rgb);

			// Only the first Awake of the run clears: a reload keeps the captures.
			gm.GameReset();
			world.Run(0.1f);
			Assert.True(File.Exists(share));
			Assert.Empty(Engine.Errors);
		}
	}

	// ---------------------------------------------------------------- 2. vibration

	[Fact]
	public void VibrateOnGivesHapticsForCollapseAndBigZombieAndVibratesOnFailedRunOffGivesNothing()
	{
		foreach (bool on in new[] { true, false })
			using (var world = new GameWorld())
			{
				UnityEngine.Random.InitState(6);
				world.Load(0.5f);
				if (!on)
				{
					UICamera.Tap("BtnSetting");
					UICamera.Tap("ButtonVibrate");
					UICamera.Tap("UI Root/SettingPanel/ButtonClose");
				}
				StartRun(world);
				Zombie big = InFrontOfCar("ZombieBig").GetComponent<Zombie>();
				world.Run(0.5f);
				Assert.True(big.isDead);
				int afterZombie = MMVibrationManager.Played.Count;
				CollapseBuildingWithBall();
				int afterCollapse = MMVibrationManager.Played.Count;
				Assert.Equal(0, Handheld.VibrateCount);
				InFrontOfCar("Mine");
				world.Run(0.5f);

				Assert.Equal(GameState.GameFail, GameManager.Instance.mGameState);
				Assert.Equal(on ? new[] { 1, 2, 1 } : new[] { 0, 0, 0 }, new[] { afterZombie, afterCollapse, Handheld.VibrateCount });
				Assert.All(MMVibrationManager.Played, h => Assert.Equal(HapticTypes.LightImpact, h));
				Assert.Empty(Engine.Errors);
			}
	}

	// ---------------------------------------------------------------- 3. Arabic text

	[Fact]
	public void ArabicComponentsShowFixedTextOnTextMeshAndGuiTextAndExampleShowsBeforeAndAfter()
	{
		using (var world = new GameWorld())
		{
			const string text = "\u0633\u064E\u0644\u0627\u0645 12";   // "salam" with a fatha on its first letter, then 12
			GameObject root = Obj("ArabicTexts");
			TextMesh mesh = Obj("3dText", root.transform).AddComponent<TextMesh>();
			mesh.gameObject.AddComponent<Fix3dTextCS>().text = text;
			GUIText gui = Obj("GuiText", root.transform).AddComponent<GUIText>();
			FixGUITextCS fixGui = gui.gameObject.AddComponent<FixGUITextCS>();
			fixGui.text = text;
			fixGui.tashkeel = fixGui.hinduNumbers = false;
			GUIText example = Obj("Example", root.transform).AddComponent<GUIText>();
			example.gameObject.AddComponent<SetArabicTextExample>().text = text;
			root.SetActive(true);
			foreach (Transform t in root.transform) t.gameObject.SetActive(true);
			Engine.Step(1);

			// Right to left: the number's run first, then the letters reversed; tashkeel and Hindu digits as set.
			Assert.Equal("\u0661\u0662 \u0645\u0627\u0644\u0633\u064E", mesh.text);
			Assert.Equal("12 \u0645\u0627\u0644\u0633", gui.text);
			Assert.Equal("This sentence (wrong display):\n" + text + "\n\nWill appear correctly as:\n12 \u0645\u0627\u0644\u0633", example.text);
			Assert.Empty(Engine.Errors);
		}
	}

	// ---------------------------------------------------------------- 4. FPS display

	[Fact]
	public void GameFpsShowsAverageFrameRateOfEachIntervalInRealTime()
	{
		using (var world = new GameWorld())
		{
			Obj("FPS", null, true).AddComponent<GameFPS>();
			Time.timeScale = 0.25f;   // the display counts real time
			Engine.Step(20);
			Assert.Equal(" 0.00", GUILayout.LastLabelText);   // no interval has ended yet
			Engine.Step(43);
			Assert.Equal(" 60.00", GUILayout.LastLabelText);
			Assert.Equal(40, GUILayout.LastLabelStyle.fontSize);
			Assert.Empty(Engine.Errors);
		}
	}

	// ---------------------------------------------------------------- 5. scene components

	[Fact]
	public void BlastRotateAndVoxAnimMoveTurnAndScaleTheirObjectsEachFrame()
	{
		using (var world = new GameWorld())
		{
			GameObject root = Obj("Props", null, true);
			GameObject blast = Obj("Blast", root.transform);
			blast.transform.position = new Vector3(1, 0, 0);
			blast.transform.rotation = Quaternion.Euler(0, 90, 0);   // forward is +x
			blast.AddComponent<BlastScript>();
			RotateSelf rotate = Obj("Fan", root.transform).AddComponent<RotateSelf>();
			rotate.mRotAxis = RotAxis.AxisY;
			VoxAnim vox = Obj("Vox", root.transform).AddComponent<VoxAnim>();
			vox.transform.localScale = new Vector3(2, 3, 4);
			vox.ac = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 2));
			vox.randomTime = true;   // starts at time 0 (the code randomises only when this is false)
			foreach (Transform t in root.transform) t.gameObject.SetActive(true);

			Engine.Step(6);   // 0.1 s of the blast's 0.2 s: sin(45 degrees) of the way
			Assert.Equal(1 + 10 * Mathf.Sin(Mathf.PI / 4), blast.transform.position.x, 3);
			Engine.Step(24);
			Near(new Vector3(11, 0, 0), blast.transform.position);
			Assert.Equal(15f, rotate.transform.eulerAngles.y, 3);   // 0.5 degrees a frame
			Near(new Vector3(2, 4.5f, 4), vox.transform.localScale);   // height 3 x curve(0.5)
			Engine.Step(60);
			Near(new Vector3(11, 0, 0), blast.transform.position);
			Assert.Equal(45f, rotate.transform.eulerAngles.y, 3);
			Near(new Vector3(2, 6, 4), vox.transform.localScale);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void RandSkinsDisableSelfAndGroupMarkSwitchTheirObjects()
	{
		using (var world = new GameWorld())
		{
			UnityEngine.Random.InitState(6);
			var picked = new HashSet<int>();
			for (int n = 0; n < 12; n++)
			{
				GameObject skins = Obj("Skins" + n);
				skins.AddComponent<RandSkins>().meshes = Enumerable.Range(0, 3).Select(i => Obj("Mesh" + i, skins.transform, true)).ToArray();
				skins.SetActive(true);
				Engine.Step(1);
				int[] on = Enumerable.Range(0, 3).Where(i => skins.transform.GetChild(i).gameObject.activeSelf).ToArray();
				Assert.Single(on);
				picked.Add(on[0]);
			}
			Assert.Equal(3, picked.Count);

			GameObject fx = Obj("HitFx");
			fx.AddComponent<DisableSelf>().delay = 1.5f;
			fx.SetActive(true);
			world.Run(1f);
			fx.SetActive(false);
			fx.SetActive(true);   // restarts the delay
			world.Run(1.4f);
			Assert.True(fx.activeSelf);
			world.Run(0.2f);
			Assert.False(fx.activeSelf);

			GameObject group = Obj("Group");
			GameObject[] parts = Enumerable.Range(0, 4).Select(i => Obj("Part" + i, group.transform)).ToArray();
			foreach (GameObject p in parts) p.AddComponent<TreeItem>();
			group.AddComponent<GroupMark>();
			group.SetActive(true);
			var counts = new List<int>();
			for (int f = 0; f < 10; f++) { Engine.Step(1); counts.Add(parts.Count(p => p.activeSelf)); }
			// After 0.1 s: one in the coroutine step and one at that frame's end, then one at each frame's end.
			Assert.Equal(new[] { 0, 0, 0, 0, 0, 2, 3, 4, 4, 4 }, counts);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void EffectPlayInChildrenPlaysStoppedSystemsAndIgnoreTimeScaleSimulatesInRealTime()
	{
		using (var world = new GameWorld())
		{
			GameObject effect = Obj("Effect");
			effect.AddComponent<EffectPlayInChildren>().isAutoPlay = true;
			ParticleSystem stopped = Obj("Smoke", effect.transform, true).AddComponent<ParticleSystem>();
			stopped.playOnAwake = false;
			ParticleSystem paused = Obj("Sparks", effect.transform, true).AddComponent<ParticleSystem>();
			effect.SetActive(true);
			paused.Simulate(0.5f);
			Engine.Step(1);
			Assert.True(stopped.isPlaying);
			Assert.Equal(10, stopped.particleCount);
			Assert.True(paused.isPaused);

			Time.timeScale = 0f;
			GameObject ui = Obj("UiEffect");
			ParticleSystem sparks = Obj("Sparks", ui.transform, true).AddComponent<ParticleSystem>();
			sparks.loop = false;
			ui.AddComponent<ParticlesIgnoreTimeScale>();
			ui.SetActive(true);
			Engine.Step(30);
			Assert.Equal(10, sparks.particleCount);
			Engine.Step(35);
			Assert.Equal(0, sparks.particleCount);
			Assert.False(sparks.IsAlive());
			Assert.Equal(10, stopped.particleCount);   // scaled time stands still for the others
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AdsTvPlaysOneOfThreeAnimationsEveryTwoSecondsAfterThree()
	{
		using (var world = new GameWorld())
		{
			Language.TestLanguage = LanguageCode.EN;
			UnityEngine.Random.InitState(6);
			world.Load(2.9f);
			PlayAdsTV tv = UnityEngine.Object.FindObjectOfType<PlayAdsTV>();
			Assert.Same(tv.spriteEN, tv.spriteRenderer.sprite);
			Assert.Equal("", tv.animator.CurrentState);
			var seen = new HashSet<string>();
			world.Run(0.2f);
			for (int i = 0; i < 12 && seen.Count < 3; i++)
			{
				seen.Add(tv.animator.CurrentState);
				tv.animator.Play("Idle");
				world.Run(1.9f);
				Assert.Equal("Idle", tv.animator.CurrentState);
				world.Run(0.1f);
			}
			Assert.Equal(new[] { "tv", "tv2", "tv3" }, seen.OrderBy(s => s));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void MusicEasesWithTheRunAndBlackFadeCoversTheReplayThenFadesOut()
	{
		using (var world = new GameWorld())
		{
			UnityEngine.Random.InitState(6);
			world.Load(1f);
			BlackFade fade = GameObject.Find("BlackFade").GetComponent<BlackFade>();
			Assert.False(fade.spiteBg.gameObject.activeSelf);   // hidden from its first frame
			AudioSource music = MusicManager.mInstance.GetComponent<AudioSource>();
			Assert.Equal(0f, music.volume);

			StartRun(world);
			Assert.True(music.isPlaying);
			Assert.Equal(0.45 * (1 - Math.Pow(59.0 / 60, 30)), music.volume, 3);
			InFrontOfCar("Mine");
			world.Run(0.5f);
			float atFail = music.volume;
			world.Run(1f);
			Assert.InRange(music.volume, 0.01f, atFail * 0.4f);

			UICamera.Tap("BtnGameReplay");
			Assert.True(fade.spiteBg.gameObject.activeSelf);
			Assert.Same(fade.spiteBgEN, fade.spiteBg.sprite);
			world.Run(0.4f);   // the new scene starts the run, and the fade, after 0.3 s
			Assert.Same(fade, UnityEngine.Object.FindObjectsOfType<BlackFade>().Single());
			Assert.Equal(GameState.GameRun, GameManager.Instance.mGameState);
			Assert.InRange(fade.spiteBg.color.a, 0.3f, 0.99f);
			world.Run(1f);
			Assert.False(fade.spiteBg.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void SoundManagerPlaysTheClipOfEachSoundType()
	{
		using (var world = new GameWorld())
		{
			world.Load(0.1f);
			SoundManager s = SoundManager.Instance;
			var clips = new Dictionary<GameSoundType, AudioClip[]>
			{
				{ GameSoundType.PickUpCoin, new[] { s.pickUpCoinSound } }, { GameSoundType.PickUpHealth, new[] { s.pickUpHealthSound } },
				{ GameSoundType.PickUpPower, new[] { s.pickUpPowerSound } }, { GameSoundType.EnemyDie, s.enemyDieSound },
				{ GameSoundType.BigEnemyDie, s.bigEnemyDieSound }, { GameSoundType.UIGachaResult, new[] { s.uiGachaResultSound } },
				{ GameSoundType.UIGetWing, new[] { s.uiGetWingSound } }, { GameSoundType.UIOpenGift, new[] { s.uiOpenGiftSound } },
				{ GameSoundType.UIBanner, s.bannerSound }, { GameSoundType.ClickButton, s.buttonSound },
				{ GameSoundType.PlayerDie, new[] { s.playerDieSound } }, { GameSoundType.UIButtonWrong, new[] { s.uiButtonWrongSound } },
				{ GameSoundType.UIScrollTap, s.scrollTapSound }, { GameSoundType.GaChaButton, new[] { s.gaChaButtonSound } },
				{ GameSoundType.GachaWheel, new[] { s.gachaWheelSound } }, { GameSoundType.GachaEnd, new[] { s.gachaEndSound } },
				{ GameSoundType.LevelProgress, new[] { s.levelProgressSound } }, { GameSoundType.LevelUp, new[] { s.levelUpSound } },
			};
			AudioSource source = s.GetComponent<AudioSource>();
			foreach (GameSoundType type in Enum.GetValues(typeof(GameSoundType)))
			{
				s.PlaySoundByType(type);
				Assert.Contains(source.LastPlayed, clips[type]);
			}
			Assert.Equal(Enum.GetValues(typeof(GameSoundType)).Length, clips.Count);
			Assert.Empty(Engine.Errors);
		}
	}
}
