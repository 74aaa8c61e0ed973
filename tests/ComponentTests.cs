/*
 * Drives whole-game scenes through GameWorld and checks what the components leave behind. Each
 * test builds a fresh world, creates or loads objects, and steps frames with Engine.Step or
 * world.Run, where world.Run rounds seconds up to frames at 60 a second. It then asserts on the
 * resulting state and finally that the engine logged no errors. The helpers build inactive objects
 * so fields can be set before Awake, read back a written PNG, start a run, drop pooled hazards
 * ahead of the car, and push the nearest building onto the chain ball until it collapses. Tests
 * whose spawns or drops depend on chance seed UnityEngine.Random first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Screen capture, vibration, Arabic text, the FPS display and the scene components.</summary>
public class ComponentTests
{
	// ---------------------------------------------------------------- helpers

	/// <summary>An object as the scene holds it: made off, so the fields are set before Awake (SetActive(true) wakes it).</summary>
	static GameObject Obj(string name, Transform parent = null, bool active = false)
	{
		var go = new GameObject(name);
		// SetParent with false keeps the new object's local position, rotation and scale as they
		// are instead of preserving its world placement.
		if (parent != null) go.transform.SetParent(parent, false);
		// Leaving the object inactive by default holds back Awake until the caller has filled in
		// the components' fields.
		go.SetActive(active);
		return go;
	}

	/// <summary>Width, height and the first pixel's RGB of a PNG file (the first IDAT chunk, unfiltered row 0).</summary>
	static (int w, int h, byte[] rgb) ReadPng(string path)
	{
		byte[] b = File.ReadAllBytes(path);
		// The first 8 bytes must be the fixed PNG signature, or the offsets below mean nothing.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, b.Take(8));
		// Reads a big-endian 32-bit integer at offset o, the byte order PNG uses for every length
		// and size.
		Func<int, int> be = o => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];
		// Offset 37 is the type of the second chunk: the 8-byte signature plus IHDR (4 length, 4
		// type, 13 data, 4 CRC) is 33 bytes, so the next chunk's length sits at 33 and its type at
		// 37. This requires IDAT to follow IHDR directly.
		Assert.Equal("IDAT", System.Text.Encoding.ASCII.GetString(b, 37, 4));
		var raw = new MemoryStream();
		// The IDAT data starts at 41 and is be(33) bytes long. It is a zlib stream, and only this
		// first chunk is inflated, which is enough for row 0.
		using (var z = new ZLibStream(new MemoryStream(b, 41, be(33)), CompressionMode.Decompress)) z.CopyTo(raw);
		// IHDR's width and height sit at 16 and 20. Skip(1) drops row 0's filter byte, so with
		// filter type 0 the next three bytes are the first pixel's R, G and B.
		return (be(16), be(20), raw.ToArray().Skip(1).Take(3).ToArray());
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
	}

	static void StartRun(GameWorld world)
	{
		// Half a second (30 frames) after the tap lets the run get under way before the caller
		// acts.
		UICamera.Tap("BtnStartGame");
		world.Run(0.5f);
	}

	/// <summary>Takes an object from the pool right in front of the car, where it drives into it next.</summary>
	static GameObject InFrontOfCar(string pooled)
	{
		Transform car = GameManager.Instance.mPlayer.transform;
		// The object is placed 3 units along the car's heading, so the car reaches it within the
		// caller's next half second of frames.
		return ObjectPooler.instance.GetPooledGameObject(pooled, car.position + car.forward * 3f, Quaternion.identity);
	}

	/// <summary>Swings the ball into a building until it collapses: the building is moved off and back onto the ball.</summary>
	static BuildingItem CollapseBuildingWithBall()
	{
		Vector3 car = GameManager.Instance.mPlayer.transform.position;   // the car's own tile: it stays while the house sinks
		// Picks the building closest to the car, which is the one the ball can reach.
		BuildingItem house = UnityEngine.Object.FindObjectsOfType<BuildingItem>().OrderBy(h => Vector3.Distance(h.transform.position, car)).First();
		Transform ball = UnityEngine.Object.FindObjectOfType<ChainBall>().transform;
		// At most 20 passes, 40 frames in all, before the state check below fails the test.
		for (int i = 0; i < 20 && house.state != BuildingItem.States.Destruction; i++)
		{
			// Lifting the house away for a frame breaks its contact with the ball, so the move
			// back below is a new touch.
			house.transform.position += Vector3.up * 100f;
			Engine.Step(1);
			// Shifts by the gap between the ball and the collider's bounds centre, so the
			// collider's centre, not the pivot, lands on the ball.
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
			// A stale Share.png and an unrelated note.txt show that the first load deletes the old
			// capture but leaves other files.
			string share = Path.Combine(world.DataPath, "Share.png"), note = Path.Combine(world.DataPath, "note.txt");
			Directory.CreateDirectory(world.DataPath);
			File.WriteAllBytes(share, new byte[] { 1 });
			File.WriteAllText(note, "kept");
			// The 40×30 screen size is what every capture below is checked against.
			Screen.SetResolution(40, 30, false);

			GameManager gm = world.Load(0.1f);
			Assert.False(File.Exists(share));
			Assert.True(File.Exists(note));
			var icon = ReadPng(Path.Combine(world.DataPath, "Icon.png"));
			Assert.Equal((64, 64), (icon.w, icon.h));

			// An orange background makes the first pixel predictable: 1, 0.5, 0 scale to 255,
			// 127.5 and 0, and the 127.5 is expected to come out as 128.
			CaptureCam.Instance.cameraComponent.backgroundColor = new Color(1f, 0.5f, 0f, 1f);
			gm.CaptureScreen(gm.endPanel.sharePhoto);
			var png = ReadPng(share);
			Assert.Equal((40, 30), (png.w, png.h));
			Assert.Equal(new byte[] { 255, 128, 0 }, png.rgb);
			Assert.Equal(40, gm.endPanel.sharePhoto.mainTexture.width);
			// a second photo frees the first one's picture and render texture
			Texture photo = gm.endPanel.sharePhoto.mainTexture;
			// Reads CaptureCam's private render texture so its release can be checked after the
			// next capture.
			var target = typeof(CaptureCam).GetField("rt", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			object render = target.GetValue(CaptureCam.Instance);
			gm.CaptureScreen(gm.endPanel.sharePhoto);
			Engine.Step(1);
			// Unity's == reports a destroyed object as null, so both the old photo and the old
			// render texture must be freed one frame after the second capture.
			Assert.True(photo == null && (RenderTexture)render == null);
			Assert.True(gm.endPanel.sharePhoto.mainTexture != null);

			Image polaroid = Obj("Polaroid", null, true).AddComponent<Image>();
			// Writing to a named file also puts the picture on the Image as a sprite of the same
			// 40×30 size.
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
		// Runs the same run twice, first with vibration on and then with it switched off in the
		// settings panel.
		foreach (bool on in new[] { true, false })
			using (var world = new GameWorld())
			{
				// The same seed gives both passes the same spawns, so the counts are comparable.
				UnityEngine.Random.InitState(6);
				world.Load(0.5f);
				if (!on)
				{
					UICamera.Tap("BtnSetting");
					UICamera.Tap("ButtonVibrate");
					UICamera.Tap("UI Root/SettingPanel/ButtonClose");
				}
				StartRun(world);
				// The car drives through the big zombie within the next half second.
				Zombie big = InFrontOfCar("ZombieBig").GetComponent<Zombie>();
				world.Run(0.5f);
				Assert.True(big.isDead);
				// Counts haptics played so far, so each event's share can be told apart.
				int afterZombie = MMVibrationManager.Played.Count;
				BuildingItem house = CollapseBuildingWithBall();
				int afterCollapse = MMVibrationManager.Played.Count;
				// No plain handheld vibration may fire before the run fails.
				Assert.Equal(0, Handheld.VibrateCount);
				InFrontOfCar("Mine");
				world.Run(0.5f);

				Assert.Equal(GameState.GameFail, GameManager.Instance.mGameState);
				// With vibration on: one haptic for the zombie, one more for the collapse (2 in
				// all), and one handheld vibration for the mine failure. With it off, none of
				// these.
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
			// The root and every child start inactive, so each component's text is set before its
			// Awake or Start runs.
			GameObject root = Obj("ArabicTexts");
			TextMesh mesh = Obj("3dText", root.transform).AddComponent<TextMesh>();
			mesh.gameObject.AddComponent<Fix3dTextCS>().text = text;
			GUIText gui = Obj("GuiText", root.transform).AddComponent<GUIText>();
			FixGUITextCS fixGui = gui.gameObject.AddComponent<FixGUITextCS>();
			fixGui.text = text;
			// Only the GUIText variant has tashkeel and Hindu digits off, so its expected line
			// below keeps the digits 12 and drops the mark.
			fixGui.tashkeel = fixGui.hinduNumbers = false;
			GUIText example = Obj("Example", root.transform).AddComponent<GUIText>();
			example.gameObject.AddComponent<SetArabicTextExample>().text = text;
			root.SetActive(true);
			// Each child was made inactive itself, so activating the root alone would not wake
			// them.
			foreach (Transform t in root.transform) t.gameObject.SetActive(true);
			Engine.Step(1);

			// Right to left: the number's run first, then the letters reversed; tashkeel and Hindu digits as set.
			Assert.Equal("\u0661\u0662 \u0645\u0627\u0644\u0633\u064E", mesh.text);
			Assert.Equal("12 \u0645\u0627\u0644\u0633", gui.text);
			// The example lays out the raw string and then the shaped one, in the same form as the
			// GUIText result.
			Assert.Equal("This sentence (wrong display):\n" + text + "\n\nWill appear correctly as:\n12 \u0645\u0627\u0644\u0633", example.text);
			Assert.Empty(Engine.Errors);
		}
	}

	// ---------------------------------------------------------------- 4. FPS display

	[Fact]
	public void TheScenesFpsDisplayShowsTheAverageFrameRateOfEachIntervalInRealTime()
	{
		using (var world = new GameWorld())
		{
			world.Load();
			// A quarter time scale would slow scaled time, so a 60.00 reading shows the display
			// counts unscaled frames.
			Time.timeScale = 0.25f;   // the display counts real time
			Engine.Step(20);
			// The label keeps its starting value, with a leading space and two decimals, until the
			// first interval ends.
			Assert.Equal(" 0.00", GUILayout.LastLabelText);   // no interval has ended yet
			Engine.Step(43);
			// By frame 63 at least one interval has ended, and at 60 frames a second its average
			// is 60.
			Assert.Equal(" 60.00", GUILayout.LastLabelText);
			Assert.Equal(40, GUILayout.LastLabelStyle.fontSize);
			Assert.Empty(Engine.Errors);
		}
	}

	// ---------------------------------------------------------------- 5. scene components

	[Fact]
	public void InARunTheMuzzleFlashGoesOutZombiesWearOneSkinCiviliansBobAndPickUpsTurn()
	{
		using (var world = new GameWorld())
		{
			UnityEngine.Random.InitState(1);   // every tile has a turret
			world.Load(1f);
			StartRun(world);
			Transform flash = null;
			// Waits up to 300 frames (5 s) for the first muzzle-flash clone and its Flash child.
			for (int i = 0; i < 300 && flash == null; i++)
			{
				Engine.Step(1);
				flash = GameObject.Find("MuzzleFlash(Clone)")?.transform.Find("Flash");
			}
			Assert.True(flash.gameObject.activeSelf);   // a turret has fired at the car
			world.Run(0.1f);
			// Within 6 frames the Flash child is switched off while its parent stays active.
			Assert.False(flash.gameObject.activeSelf);
			Assert.True(flash.parent.gameObject.activeSelf);   // its particles go on

			Zombie[] zombies = UnityEngine.Object.FindObjectsOfType<Zombie>();
			Assert.NotEmpty(zombies);
			// Each zombie must have exactly one active child under Skins.
			Assert.All(zombies, z => Assert.Single(z.transform.Find("Skins").Cast<Transform>(), s => s.gameObject.activeSelf));

			BuildingItem house = CollapseBuildingWithBall();
			UnityEngine.Random.InitState(1);   // chances under which the sunk building drops a coin
			world.Run(0.2f);
			CivilianItem civilian = UnityEngine.Object.FindObjectsOfType<CivilianItem>().First();
			// The civilian shows exactly one of its meshes, and that mesh's scale is what bobs.
			Transform body = civilian.mCivilianMeshs.Single(b => b.activeSelf).transform;
			var heights = new List<float>();
			for (int i = 0; i < 30; i++) { Engine.Step(1); heights.Add(body.localScale.y); }
			Assert.InRange(heights.Max() - heights.Min(), 0.1f, 0.15f);   // bobs between 0.85 and 1
			// Waits up to 600 frames (10 s) for the collapsed building to deactivate after
			// sinking.
			for (int i = 0; i < 600 && house.gameObject.activeSelf; i++) Engine.Step(1);   // it sinks and may drop a pickup
			var pickUps = UnityEngine.Object.FindObjectsOfType<RotateSelf>();
			Assert.NotEmpty(pickUps);
			float turn = pickUps[0].transform.eulerAngles.y;
			Engine.Step(30);
			// 30 frames adding 15 degrees means half a degree a frame. The % 360 covers a wrap
			// past 360, and the check holds to 2 decimals.
			Assert.Equal((turn + 15) % 360, pickUps[0].transform.eulerAngles.y, 2);
			Assert.Empty(Engine.Errors);
		}
	}

	/// <summary>
	/// After the 3 s start delay the TV plays one randomly chosen animation every 2 s. The test
	/// forces Idle after each pick to catch the next one.
	/// </summary>
	[Fact]
	public void AdsTvPlaysOneOfThreeAnimationsEveryTwoSecondsAfterThree()
	{
		using (var world = new GameWorld())
		{
			// English is forced so the TV must show its English sprite.
			Language.TestLanguage = LanguageCode.EN;
			UnityEngine.Random.InitState(6);
			world.Load(2.9f);
			PlayAdsTV tv = UnityEngine.Object.FindObjectOfType<PlayAdsTV>();
			Assert.Same(tv.spriteEN, tv.spriteRenderer.sprite);
			// At 2.9 s nothing has played yet.
			Assert.Equal("", tv.animator.CurrentState);
			var seen = new HashSet<string>();
			world.Run(0.2f);
			for (int i = 0; i < 12 && seen.Count < 3; i++)
			{
				seen.Add(tv.animator.CurrentState);
				tv.animator.Play("Idle");
				// 1.9 s after forcing Idle no new animation has started; the next 0.1 s reaches
				// the 2 s mark.
				world.Run(1.9f);
				Assert.Equal("Idle", tv.animator.CurrentState);
				world.Run(0.1f);
			}
			Assert.Equal(new[] { "tv", "tv2", "tv3" }, seen.OrderBy(s => s));
			Assert.Empty(Engine.Errors);
		}
	}

	/// <summary>
	/// Music volume eases toward its target each frame, and the black fade spans the replay's scene
	/// load.
	/// </summary>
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
			// Matches closing 1/60 of the gap to 0.45 each frame: after StartRun's 30 frames, 0.45
			// × (1 − (59/60)^30) ≈ 0.178.
			Assert.Equal(0.45 * (1 - Math.Pow(59.0 / 60, 30)), music.volume, 3);
			InFrontOfCar("Mine");
			world.Run(0.5f);
			float atFail = music.volume;
			world.Run(1f);
			// A second after the failure the volume has dropped below 40% of its value at the fail
			// but has not yet reached zero.
			Assert.InRange(music.volume, 0.01f, atFail * 0.4f);

			UICamera.Tap("BtnGameReplay");
			// The fade appears on the same tap, before any frame runs, using the English sprite.
			Assert.True(fade.spiteBg.gameObject.activeSelf);
			Assert.Same(fade.spiteBgEN, fade.spiteBg.sprite);
			world.Run(0.4f);   // the new scene starts the run, and the fade, after 0.3 s
			// Only one BlackFade exists after the reload, and it is the same object as before.
			Assert.Same(fade, UnityEngine.Object.FindObjectsOfType<BlackFade>().Single());
			Assert.Equal(GameState.GameRun, GameManager.Instance.mGameState);
			// Partly faded: the fade has begun but is not complete.
			Assert.InRange(fade.spiteBg.color.a, 0.3f, 0.99f);
			world.Run(1f);
			Assert.False(fade.spiteBg.gameObject.activeSelf);
			Assert.Empty(Engine.Errors);
		}
	}

	/// <summary>
	/// Checks that every GameSoundType plays one of its own clips on the SoundManager's source.
	/// </summary>
	[Fact]
	public void SoundManagerPlaysTheClipOfEachSoundType()
	{
		using (var world = new GameWorld())
		{
			world.Load(0.1f);
			SoundManager s = SoundManager.Instance;
			// Types backed by an array may play any of its clips, so each entry holds the allowed
			// set.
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
			// The table must cover every enum value; a type with no entry would already fail on
			// the lookup above.
			Assert.Equal(Enum.GetValues(typeof(GameSoundType)).Length, clips.Count);
			Assert.Empty(Engine.Errors);
		}
	}
}
