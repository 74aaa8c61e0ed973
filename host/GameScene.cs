// Lays out the scene "game" in code: blank placeholders (no art) for every object and field the game's scripts read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene "game" as the editor would have saved it, reduced to what the scripts in src/ read:
/// the GameManager (with PlaneManager), lights, music, the NGUI panels with their fields and a
/// ButtonOnClick for each button handler, the cameras, the object pool, sound, the screen capture,
/// the menu's ad TV, and the prefabs (cars, balls, ground tiles and everything on them).
/// Prefabs live under the engine's prefab root and are made once per world; every Build lays out
/// the scene objects again, as a scene load does.
/// </summary>
public static class GameScene
{
	const int Cars = 20, Balls = 6, Destructible = 8, PrePool = 2;
	const float TileSize = 60f;   // InitPlane lays the nine starting tiles 60 units apart
	static readonly string[] Styles = { "Grass", "Desert", "Dark" };   // GameStyle's playable values, in order

	static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
	static Material s_material, s_hitMaterial;

	/// <summary>A prefab by name, for tests that place what no scene object holds (the flyers "PlaneEnemy" and "FFF").</summary>
	public static GameObject Prefab(string name) { GameObject go; return s_prefabs.TryGetValue(name, out go) ? go : null; }

	public static void Build()
	{
		if (s_material == null)
		{
			s_material = new Material(Shader.Find("Legacy Shaders/Diffuse")) { name = "Placeholder" };
			s_hitMaterial = new Material(Shader.Find("Unlit/Color")) { name = "DefaultHit_Material" };
		}
		// Prefabs outlive scene loads (their root is kept); an engine reset destroys them.
		if (!Prefab("000")) MakePrefabs();
		Resources.Register("Effects/DefaultHit_Material", s_hitMaterial);

		GameObject[] lights = Many(5, i => Obj(new[] { "GameLights", "MenuLights", "CharacterLights", "GachaLights", "BallLights" }[i]));
		GameObject testPlane = Obj("TestPlane");

		// ---- cameras: one view at a time (CameraManager); the game view rides on the CamRoot rig.
		// The views come before the manager, so each wakes (CamShake.cs, CamRoot.Instance) before it hides them.
		GameObject[] views =
		{
			View("CameraMenu", null, new Vector3(0, 3.5f, 9f), new Vector3(15, 180, 0)),
			View("CameraChar", null, new Vector3(402, 402.5f, -3f), new Vector3(12, 0, 0)),
			View("CameraBall", null, new Vector3(201.4f, 203.5f, -17f), new Vector3(8, 0, 0)),
			View("CameraGacha", null, new Vector3(300, 301.5f, -6f), new Vector3(10, 0, 0)),
			View("CameraGame", Obj("CamRoot").transform, Vector3.zero, new Vector3(50, 0, 0)),
		};
		views[4].AddComponent<CamShake>();
		views[4].transform.parent.gameObject.AddComponent<CamRoot>().mCamera = views[4].transform;
		CameraManager cams = Obj("CameraManager").AddComponent<CameraManager>();
		cams.cameraMenu = views[0]; cams.cameraChar = views[1]; cams.cameraBall = views[2]; cams.cameraGacha = views[3]; cams.cameraGame = views[4];
		// The menu's ad TV, right in front of the menu camera so a tap at the screen's centre hits it.
		PlayAdsTV tv = Widget<PlayAdsTV>(cams.cameraMenu.transform, "AdsTV");
		tv.transform.localPosition = new Vector3(0, 0, 3f);
		tv.tag = "AdsTV";
		Box(tv.gameObject, new Vector3(2f, 1.2f, 0.2f), Vector3.zero, false);
		tv.spriteRenderer = tv.gameObject.AddComponent<SpriteRenderer>();
		tv.animator = tv.gameObject.AddComponent<Animator>();
		tv.spriteEN = NewSprite("AdsTV_EN"); tv.spriteZH = NewSprite("AdsTV_ZH");
		CaptureCam capture = Obj("CaptureCam").AddComponent<CaptureCam>();
		capture.cameraComponent = cams.cameraGame.GetComponent<Camera>();
		capture.isUseIcon = true;
		capture.iconTexture = new Texture2D(64, 64) { name = "Icon" };
		Obj("GameFPS").AddComponent<GameFPS>();   // draws the frame rate

		// ---- sound: a placeholder clip in every slot
		SoundManager sound = Obj("SoundManager").AddComponent<SoundManager>();
		Source(sound.gameObject, null, false, false);
		sound.pickUpCoinSound = Clip("PickUpCoin"); sound.pickUpHealthSound = Clip("PickUpHealth"); sound.pickUpPowerSound = Clip("PickUpPower");
		sound.uiGachaResultSound = Clip("GachaResult"); sound.uiOpenGiftSound = Clip("OpenGift"); sound.uiGetWingSound = Clip("GetWing");
		sound.playerDieSound = Clip("PlayerDie"); sound.uiButtonWrongSound = Clip("ButtonWrong"); sound.gaChaButtonSound = Clip("GachaButton");
		sound.gachaWheelSound = Clip("GachaWheel"); sound.gachaEndSound = Clip("GachaEnd");
		sound.levelProgressSound = Clip("LevelProgress"); sound.levelUpSound = Clip("LevelUp");
		sound.enemyDieSound = Clips("EnemyDie", 3); sound.bigEnemyDieSound = Clips("BigEnemyDie", 2); sound.buttonSound = Clips("Button", 2);
		sound.bannerSound = Clips("Banner", 2); sound.scrollTapSound = Clips("ScrollTap", 2);
		Source(Obj("MusicManager"), Clip("GameMusic"), false, true).gameObject.AddComponent<MusicManager>();
		AudioSource menuMusic = Source(Off(Obj("MenuMusic")), Clip("MenuMusic"), true, true);
		AudioSource alertSound = Source(Off(Obj("AlertSound")), Clip("Alert"), true, true);

		// ---- object pool: one template per name the code asks for, named as its prefab
		var pooled = new List<GameObject>();
		foreach (string style in Styles)
		{
			pooled.AddRange(Tiles(style));
			pooled.AddRange(Houses(style));
		}
		foreach (string name in new[] { "Mine", "Zombie", "ZombieBig", "Civilian", "BuildingDestructionEmitter", "Destruction", "BloodBurst" })
			pooled.Add(Prefab(name));
		SetPool(Obj("ObjectPooler").AddComponent<ObjectPooler>(), pooled);

		// ---- the user interface; the coin and key labels sit under parents with a TweenScale
		Transform ui = Obj("UI Root").transform;
		Transform top = Obj("TopBar", ui).transform;
		UILabel coinLabel = Label(Tweened<TweenScale>(Obj("Coin", top)).transform, "CoinLabel", "0");
		UILabel keyLabel = Label(Tweened<TweenScale>(Obj("Key", top)).transform, "KeyLabel", "0");

		// Awake runs in creation order: the cameras, sound and pool above are ready when GameManager's
		// runs (the panels below have no Awake, and all but the menu and the promo start hidden).
		GameManager gm = Obj("GameManager").AddComponent<GameManager>();
		gm.menuPanel = MenuPanel(ui); gm.gamePanel = GamePanel(ui); gm.endPanel = EndPanel(ui); gm.pausePanel = PausePanel(ui);
		gm.characterPanel = CharacterPanel(ui); gm.ballPanel = BallPanel(ui); gm.prizePanel = PrizePanel(ui); gm.giftPanel = GiftPanel(ui, cams.cameraGame.transform);
		gm.settingPanel = SettingPanel(ui); gm.everyPlayPanel = EveryPlayPanel(ui); gm.newGamePanel = NewGamePanel(ui);
		gm.revivePanel = RevivePanel(ui); gm.gameTipPanel = GameTipPanel(ui); gm.activityPanel = ActivityPanel(ui);
		gm.gameConfig = GameConfig.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "PlayerLevelConfig.txt"));
		gm.mGameStyle = GameStyle.StyleGrass;
		gm.mBlackFade = Prefab("BlackFade");
		gm.mTestPlane = testPlane;
		gm.GameLights = lights[0]; gm.MenuLights = lights[1]; gm.CharacterLights = lights[2]; gm.GachaLights = lights[3]; gm.BallLights = lights[4];
		gm.menuMusic = menuMusic.gameObject; gm.alertSound = alertSound.gameObject;
		gm.coinLabel = coinLabel; gm.keyLabel = keyLabel;
		gm.mPlayerPrefabs = new List<GameManager.PlayerData>(Many(Cars, i => new GameManager.PlayerData
		{
			id = Id3(i), unlocked = i == 0, price = Prefab("Char" + Id3(i)).GetComponent<Character>().priceFormat, prefab = Prefab(Id3(i)).GetComponent<PlayerCtrl>()
		}));
		gm.mPlayerBallPrefabs = new List<GameManager.BallData>(Many(Balls, i => new GameManager.BallData
		{
			id = Id2(i), unlocked = i == 0, price = Prefab("BallChar" + Id2(i)).GetComponent<BallChar>().priceFormat, prefab = Prefab(Id2(i)).GetComponent<ChainBall>()
		}));
		PlaneManager planes = gm.gameObject.AddComponent<PlaneManager>();
		planes.size = (int)TileSize;   // the nine starting tiles stay: each recycles beyond 1.5 * size
		planes.mGrassPlanes = Tiles("Grass"); planes.mDesertPlanes = Tiles("Desert"); planes.mDarkPlanes = Tiles("Dark");
		planes.mTestPlanes = new List<GameObject>();
	}

	// ================================================================ panels

	static MenuPanel MenuPanel(Transform ui)
	{
		MenuPanel p = Panel<MenuPanel>(ui, "MenuPanel", true);
		Transform t = p.transform;
		p.MenuCars = Many(Cars, i => Obj("MenuCar" + Id3(i), t));
		p.AnchorDailyGift = Off(Tweened<TweenScale>(Obj("AnchorDailyGift", t)));
		p.tweenDailyGift = p.AnchorDailyGift.GetComponent<TweenScale>();
		p.DailyButtonObjs = Many(7, i => Tweened<TweenScale>(Button(p.AnchorDailyGift.transform, p, "DailyButton" + (i + 1))));
		p.DailyButtonBgs = Many(7, i => p.DailyButtonObjs[i].AddComponent<UISprite>());
		p.DailyIcons = Many(7, i => Obj("DailyIcon", p.DailyButtonObjs[i].transform));
		p.DailyGetIcons = Many(7, i => Off(Tweened<TweenScale>(Obj("DailyGetIcon", p.DailyButtonObjs[i].transform))));
		Button(p.AnchorDailyGift.transform, p, "HideDailyGift");
		p.ClickTitle = Obj("ClickTitle", t);
		p.playerLevelAnchor = Obj("PlayerLevel", t);
		Transform level = p.playerLevelAnchor.transform;
		p.playerLevelLast = Label(level, "LevelLast"); p.playerLevelNow = Label(level, "LevelNow"); p.playerLevelNext = Label(level, "LevelNext");
		p.titleZH = Obj("TitleZH", t); p.titleEN = Obj("TitleEN", t);
		Buttons(t, p, "BtnActivity", "BtnDailyLogin", "BtnCharacter", "BtnBallChar", "BtnSetting", "BtnEveryPlay", "BtnGacha", "BtnStartGame", "BtnRank");
		return p;
	}

	static GamePanel GamePanel(Transform ui)
	{
		GamePanel p = Panel<GamePanel>(ui, "GamePanel", false);
		Transform t = p.transform;
		p.mBloodBar = Widget<UISlider>(t, "BloodBar"); p.mPowerBar = Widget<UISlider>(t, "PowerBar"); p.levelProgress = Widget<UISlider>(t, "LevelProgress");
		p.mBloodBarIcon = Tweened<TweenScale>(Obj("BloodBarIcon", t)); p.mPowerBarIcon = Tweened<TweenScale>(Obj("PowerBarIcon", t));
		p.mScoreLabel = Label(t, "ScoreLabel", "0"); p.currentLevel = Label(t, "CurrentLevel"); p.nextLevel = Label(t, "NextLevel");
		p.addPoint = Tweened<TweenAlpha>(Tweened<TweenPosition>(Label(t, "AddPoint").gameObject)).GetComponent<UILabel>();
		p.addPointPlayer = Tweened<TweenAlpha>(Tweened<TweenPosition>(Label(t, "AddPointPlayer").gameObject)).GetComponent<UILabel>();
		p.bloodBack = Off(Obj("BloodBack", t));
		p.winBack = Off(Tweened<TweenAlpha>(Obj("WinBack", t)));
		p.gameTips = Widget<GameTips>(t, "GameTips");
		p.gameTips.tipObject = Tweened<TweenScale>(Obj("Tip", p.gameTips.transform));
		p.gameTips.tipChildNumObject = Obj("TipKills", p.gameTips.tipObject.transform);
		p.gameTips.tipChildbject = Many(3, i => Obj("Tip" + i, p.gameTips.tipObject.transform));
		p.tutorialObj = Obj("Tutorial", t);
		TutorialButton tutorial = Widget<TutorialButton>(p.tutorialObj.transform, "TutorialButton");
		tutorial.tutorialObj = p.tutorialObj;
		tutorial.tutorialStep1 = Obj("TutorialStep1", p.tutorialObj.transform);
		tutorial.tutorialStep2 = Off(Obj("TutorialStep2", p.tutorialObj.transform));
		p.mBadges = Many(7, i => Off(Obj("Badge" + i, t)));
		Widget<TrunBt>(t, "TurnLeft").isLeft = true;
		Widget<TrunBt>(t, "TurnRight").isLeft = false;
		Button(t, p, "BtnGamePause");
		return p;
	}

	static EndPanel EndPanel(Transform ui)
	{
		EndPanel p = Panel<EndPanel>(ui, "EndPanel", false);
		Transform t = p.transform;
		p.tweeners = new UITweener[] { Tweened<TweenScale>(Obj("Board", t)).GetComponent<UITweener>(), Tweened<TweenPosition>(Obj("Buttons", t)).GetComponent<UITweener>() };
		p.bannerAds = Off(Obj("BannerAds", t)); p.bannerGift = Off(Tweened<TweenPosition>(Obj("BannerGift", t)));
		p.bannerPrize = Off(Obj("BannerPrize", t)); p.bannerRate = Off(Obj("BannerRate", t));
		// Every button sits on the panel itself (the banners stay hidden), so each handler can be reached.
		p.buttonPrize = Button(t, p, "ButtonGacha");
		p.giftButton = Button(t, p, "ButtonGift");
		p.buttonAds = p.adsButton = Button(t, p, "ButtonAdsGetCoin");
		p.buttonAdsKey = Button(t, p, "ButtonAdsGetKey");
		p.buttonRate = p.rateButton = Button(t, p, "BtnRate");
		p.buttonNewCar = Button(t, p, "BtnNewCar");
		p.buttonNewBall = Button(t, p, "BtnNewBall");
		Buttons(t, p, "BtnGameReplay", "BtnGameHome", "BtnGameRank", "BtnGameShare");
		p.scoreLabel = Label(t, "ScoreLabel"); p.highscoreLabel = Label(t, "HighScoreLabel");
		p.levelscoreLabel = Tweened<TweenScale>(Label(t, "LevelScoreLabel").gameObject).GetComponent<UILabel>();
		p.killZombieLabel = Tweened<TweenScale>(Label(t, "KillZombieLabel").gameObject).GetComponent<UILabel>();
		p.getCoinLabel = Tweened<TweenScale>(Label(t, "GetCoinLabel").gameObject).GetComponent<UILabel>();
		p.giftLable = Label(t, "GiftLabel"); p.prizeLable = Label(t, "PrizeLabel"); p.adsLabel = Label(t, "AdsLabel"); p.rateLabel = Label(t, "RateLabel");
		p.preLevelLable = Label(t, "PreLevelLabel"); p.curLevelLabel = Label(t, "CurLevelLabel"); p.nextLevelLabel = Label(t, "NextLevelLabel");
		p.sharePhoto = Widget<UITexture>(t, "SharePhoto");
		p.shareUI = Off(Obj("ShareUI", t));
		return p;
	}

	static PausePanel PausePanel(Transform ui)
	{
		PausePanel p = Panel<PausePanel>(ui, "PausePanel", false);
		p.unPauseButton = Button(p.transform, p, "BtnUnPause").AddComponent<UIButton>();
		p.unPauseLable = Label(p.transform, "UnPauseLabel");
		return p;
	}

	static CharacterPanel CharacterPanel(Transform ui)
	{
		CharacterPanel p = Panel<CharacterPanel>(ui, "CharacterPanel", false);
		Transform t = p.transform;
		p.playerPrefabs = new List<Character>(Many(Cars, i => Prefab("Char" + Id3(i)).GetComponent<Character>()));
		// The garage stands in the world far from the run; the camera "CameraChar" looks at the chosen car.
		p.characterAnchor = Off(Obj("CharacterAnchor")).transform;
		p.characterAnchorWorld = Off(Obj("CharacterAnchorWorld")).transform;
		p.kuangPrefab = Prefab("Kuang");
		p.characterName = Label(t, "CharacterName"); p.countLabel = Label(t, "CountLabel"); p.priceLabel = Label(t, "PriceLabel");
		p.lockAnchor = Obj("LockAnchor", t);
		p.unlockAnchor = Obj("UnlockAnchor", t);
		// Buttons sharing a handler sit in anchors that are never shown together.
		p.commonBuyAnchor = Obj("CommonBuyAnchor", p.lockAnchor.transform);
		Transform common = p.commonBuyAnchor.transform;
		p.priceButton = Button(common, p, "CharacterSel");
		p.adsButton = Button(common, p, "ButtonAds");
		Button(common, p, "ButtonKeyBuy");
		p.adsPriceLabel = Label(common, "AdsPriceLabel"); p.keyPriceLabel = Label(common, "KeyPriceLabel");
		p.adsOnlyBuyAnchor = Obj("AdsOnlyBuyAnchor", p.lockAnchor.transform);
		Button(p.adsOnlyBuyAnchor.transform, p, "ButtonAds");
		p.adsOnlyPriceLabel = Label(p.adsOnlyBuyAnchor.transform, "AdsOnlyPriceLabel");
		p.keyOnlyBuyAnchor = Obj("KeyOnlyBuyAnchor", p.lockAnchor.transform);
		Button(p.keyOnlyBuyAnchor.transform, p, "ButtonKeyBuy");
		p.keyOnlyPriceLabel = Label(p.keyOnlyBuyAnchor.transform, "KeyOnlyPriceLabel");
		p.playIcon = Obj("PlayIcon", Button(p.unlockAnchor.transform, p, "CharacterSel").transform);
		p.unLockEffect = Off(Obj("UnLockEffect", t));
		p.purchaseTipMsg = Obj("PurchaseTip", t);
		p.bloodProgressBar = Widget<UISlider>(t, "BloodProgress"); p.powerProgressBar = Widget<UISlider>(t, "PowerProgress"); p.speedProgressBar = Widget<UISlider>(t, "SpeedProgress");
		Button(t, p, "ButtonClose");
		return p;
	}

	static BallPanel BallPanel(Transform ui)
	{
		BallPanel p = Panel<BallPanel>(ui, "BallPanel", false);
		Transform t = p.transform;
		p.playerBallPrefabs = new List<BallChar>(Many(Balls, i => Prefab("BallChar" + Id2(i)).GetComponent<BallChar>()));
		p.characterAnchor = Off(Obj("BallAnchor")).transform;   // in the world, in front of "CameraBall"
		p.characterName = Label(t, "BallName"); p.priceLabel = Label(t, "PriceLabel"); p.countLabel = Label(t, "CountLabel");
		p.playButton = Button(t, p, "CharacterSel");
		p.playIcon = Obj("PlayIcon", p.playButton.transform);
		p.adsButton = Button(t, p, "ButtonAds");
		p.unLockEffect = Off(Obj("UnLockEffect", t));
		p.unlockAnchor = Obj("UnlockAnchor", t); p.lockAnchor = Obj("LockAnchor", t);
		p.scaleProgressBar = Widget<UISlider>(t, "ScaleProgress"); p.powerProgressBar = Widget<UISlider>(t, "PowerProgress");
		Button(t, p, "ButtonClose");
		return p;
	}

	static PrizePanel PrizePanel(Transform ui)
	{
		PrizePanel p = Panel<PrizePanel>(ui, "PrizePanel", false);
		Transform t = p.transform;
		p.theLuckyRoller = Widget<TheLuckyRoller>(t, "LuckyRoller");
		p.timeUIAnchor = Obj("TimeAnchor", t); p.timeUILabel = Label(p.timeUIAnchor.transform, "TimeUILabel");
		p.numberUIAnchor = Obj("NumberAnchor", t); p.numberUILabel = Label(p.numberUIAnchor.transform, "NumberUILabel");
		p.timeLabel = Label(t, "TimeLabel"); p.numberLabel = Label(t, "NumberLabel"); p.buttomTip = Label(t, "BottomTip");
		// The prize box stands in the world in front of "CameraGacha".
		p.prizeBoxAncthor = Off(Obj("GachaBoxAnchor", null, 300, 300, 0));
		p.prizeBox = PrizeBox(p.prizeBoxAncthor.transform);
		p.effect = PausedEffect("GachaEffect", p.prizeBoxAncthor.transform);
		p.BtnPre = Obj("BtnPre", t);
		Buttons(p.BtnPre.transform, p, "GachaButton", "PrizeButton");
		p.BtnBehind = Off(Obj("BtnBehind", t));
		Buttons(p.BtnBehind.transform, p, "PrizeAgainButton", "PlayButton", "ShareButton", "ButtonSkipTime");
		Button(t, p, "CloseButton");
		p.characters = new List<Character>(Many(Cars, i => Prefab("Char" + Id3(i)).GetComponent<Character>()));
		p.splash = Off(Tweened<TweenAlpha>(Obj("Splash", t))).GetComponent<TweenAlpha>();
		p.laoHuJiButtonAnim = Tweened<TweenPosition>(Obj("SlotLever", t)).GetComponent<TweenPosition>();
		p.reel1 = Obj("Reel1", t).transform; p.reel2 = Obj("Reel2", t).transform; p.reel3 = Obj("Reel3", t).transform;
		p.rewardAnchor = Off(Tweened<TweenScale>(Obj("RewardAnchor", t)));
		return p;
	}

	static GiftPanel GiftPanel(Transform ui, Transform view)
	{
		GiftPanel p = Panel<GiftPanel>(ui, "GiftPanel", false);
		Transform t = p.transform;
		// The gift panel keeps the game camera on, so its box and light ride in front of that view.
		p.prizeLight = Off(Obj("GiftLight", view, 0, 2, 4));
		p.prizeBoxAncthor = Off(Obj("GiftBoxAnchor", view, 0, 0, 6));
		p.prizeBox = PrizeBox(p.prizeBoxAncthor.transform);
		p.effect = PausedEffect("GiftEffect", p.prizeBoxAncthor.transform);
		p.BtnPre = Obj("BtnPre", t);
		Button(p.BtnPre.transform, p, "PrizeButton");
		p.BtnBehind = Off(Obj("BtnBehind", t));
		Button(p.BtnBehind.transform, p, "PlayButton");
		Button(t, p, "CloseButton");
		p.giftContent = Off(Tweened<TweenScale>(Obj("GiftContent", t)));
		p.giftLabel = Label(p.giftContent.transform, "GiftLabel");
		p.buttomTip = Label(t, "BottomTip");
		p.splash = Off(Tweened<TweenAlpha>(Obj("Splash", t))).GetComponent<TweenAlpha>();
		return p;
	}

	/// <summary>A panel's effect: it plays one burst of sparks whenever it is switched on and runs it in real time, so also while paused.</summary>
	static GameObject PausedEffect(string name, Transform anchor)
	{
		GameObject effect = Off(Obj(name, anchor));
		ParticleSystem sparks = Widget<ParticleSystem>(effect.transform, "Sparks");
		sparks.loop = false;
		effect.AddComponent<EffectPlayInChildren>().isAutoPlay = true;
		effect.AddComponent<ParticlesIgnoreTimeScale>();
		return effect;
	}

	static PrizeBox PrizeBox(Transform anchor)
	{
		PrizeBox box = Widget<PrizeBox>(anchor, "PrizeBox");
		box.meshScale = Tweened<TweenScale>(Obj("BoxMesh", box.transform)).GetComponent<TweenScale>();
		box.meshScale.eventReceiver = box.gameObject; box.meshScale.callWhenFinished = "DestoryBox";   // the shake ends: the box bursts
		Look(box.meshScale.gameObject, Vector3.one, Vector3.zero);
		box.prizeEffect = Off(Obj("PrizeEffect", anchor)).AddComponent<ParticleSystem>();
		box.meshGift = Obj("GiftMesh", box.transform);
		Look(box.meshGift, Vector3.one, Vector3.zero);
		box.giftMeshs = new List<Mesh>(Many(2, i => NewMesh("Gift" + i, Vector3.one, Vector3.zero)));
		box.giftObjMeshs = new List<GameObject>(Many(2, i => Obj("GiftCar" + i, box.transform)));
		return box;
	}

	static SettingPanel SettingPanel(Transform ui)
	{
		SettingPanel p = Panel<SettingPanel>(ui, "SettingPanel", false);
		Transform t = p.transform;
		p.SoundIcon = Button(t, p, "ButtonSound").AddComponent<UISprite>();
		p.Batterybg = Button(t, p, "ButtonBattery").AddComponent<UISprite>();
		p.VibrateIcon = Button(t, p, "ButtonVibrate").AddComponent<UISprite>();
		Buttons(t, p, "ButtonLanguage", "ButtonRestore", "ButtonMail", "ButtonRemoveAds", "BtnTermsOfService", "BtnPrivacyPolicy", "ButtonClose");
		return p;
	}

	static EveryPlayPanel EveryPlayPanel(Transform ui)
	{
		EveryPlayPanel p = Panel<EveryPlayPanel>(ui, "EveryPlayPanel", false);
		p.buttonFaceCam = Button(p.transform, p, "ButtonEPFace");
		p.buttonRecordShare = Button(p.transform, p, "ButtonEPShare");
		p.record = Button(p.transform, p, "ButtonEPRecordStartStop").AddComponent<UISprite>();
		Buttons(p.transform, p, "ButtonEPEverplayFeed", "ButtonClose");
		return p;
	}

	/// <summary>The promo panel opens over the menu with the scene (nothing else shows it); the menu's Hide closes it.</summary>
	static NewGamePanel NewGamePanel(Transform ui)
	{
		NewGamePanel p = Panel<NewGamePanel>(ui, "NewGamePanel", true);
		GameObject[] offers = Many(3, i => Button(Obj("Offer" + (i + 1), p.transform).transform, p, "ButtonPlay" + (i + 1)).transform.parent.gameObject);
		p.obj1 = offers[0]; p.obj2 = offers[1]; p.obj3 = offers[2];
		Button(p.transform, p, "ButtonClose");
		return p;
	}

	static RevivePanel RevivePanel(Transform ui)
	{
		RevivePanel p = Panel<RevivePanel>(ui, "RevivePanel", false);
		p.reviveSlider = Widget<UISlider>(p.transform, "ReviveSlider");
		Buttons(p.transform, p, "BtnRevive", "BtnSkip");
		return p;
	}

	static GameTip GameTipPanel(Transform ui)
	{
		GameTip p = Panel<GameTip>(ui, "GameTip", false);
		p.bounsAnchor = Obj("BonusAnchor", p.transform);
		p.getCoinAnchor = Button(p.bounsAnchor.transform, p, "ButtonAddCoin");
		p.coinNumLabel = Label(p.getCoinAnchor.transform, "CoinNumLabel");
		p.getKeyAnchor = Button(p.bounsAnchor.transform, p, "ButtonAddKey");
		p.keyNumLabel = Label(p.getKeyAnchor.transform, "KeyNumLabel");
		p.getCarAnchor = Button(p.bounsAnchor.transform, p, "ButtonAddCar");
		return p;
	}

	static ActivityPanel ActivityPanel(Transform ui)
	{
		ActivityPanel p = Panel<ActivityPanel>(ui, "ActivityPanel", false);
		Transform t = p.transform;
		p.killZombieProgress = Widget<UISlider>(t, "KillProgress");
		p.allKillNum = Label(t, "AllKillNum");
		// One milestone tag per entry of GameManager.ActivityProgressNum.
		int n = GameManager.ActivityProgressNum.Length;
		p.tagAnchors = Many(n, i => Obj("Milestone" + i, t));
		p.killNumLabels = Many(n, i => Label(p.tagAnchors[i].transform, "KillNum"));
		p.bounsNumLabels = Many(n, i => Label(p.tagAnchors[i].transform, "BonusNum"));
		p.getBounsTags = Many(n, i => Off(Obj("Claimed", p.tagAnchors[i].transform)));
		Button(t, p, "ButtonClose");
		return p;
	}

	// ================================================================ prefabs

	static void MakePrefabs()
	{
		s_prefabs.Clear();
		// effects: the pooled ones by the names Effects.Create asks for, the others held by fields
		GameObject muzzle = Fx("MuzzleFlash"), waterBlast = Fx("WaterExplosion"), blood = Fx("Blood");
		Part(muzzle.transform, "Flash").gameObject.AddComponent<DisableSelf>().delay = 0.1f;   // the flash goes out before its particles
		GameObject spout = Part(waterBlast.transform, "Spout").gameObject;
		spout.transform.localRotation = Quaternion.Euler(-90, 0, 0);   // the blast pushes the water up
		spout.AddComponent<BlastScript>();
		Fx("BuildingDestructionEmitter");
		Fx("BloodBurst");
		GameObject destruction = Pre("Destruction");
		foreach (string ps in new[] { "DestructionSmoke_PS", "DestructionDebris_PS", "DestructionBurst_PS" })
			Obj(ps, destruction.transform).AddComponent<ParticleSystem>().playOnAwake = false;

		GameObject enemyBullet = Solid(Pre("EnemyBullet"), Vector3.one * 0.5f, Vector3.zero);
		enemyBullet.AddComponent<Bullet>().mDamage = 5f;
		GameObject tankBullet = Solid(Pre("TankBullet"), Vector3.one * 0.5f, Vector3.zero);
		tankBullet.AddComponent<Rigidbody>();
		Bullet tb = tankBullet.AddComponent<Bullet>();
		tb.mHitDestructible = true; tb.mHitPoints = 2;

		// pickups a collapsing building may drop
		GameObject coin = Solid(Pre("PickUpCoin"), Vector3.one, Vector3.up * 0.5f);
		coin.AddComponent<Coin>().count = 1;
		GameObject healthPickUp = Solid(Pre("PickUpHealth"), Vector3.one, Vector3.up * 0.5f);
		Health health = healthPickUp.AddComponent<Health>();
		health.meshFilter = healthPickUp.GetComponent<MeshFilter>();
		health.healthSmall = NewMesh("HealthSmall", Vector3.one, Vector3.up * 0.5f);
		health.healthBig = NewMesh("HealthBig", Vector3.one * 1.5f, Vector3.up * 0.75f);
		GameObject powerPickUp = Solid(Pre("PickUpPower"), Vector3.one, Vector3.up * 0.5f);
		Power power = powerPickUp.AddComponent<Power>();
		power.meshFilter = powerPickUp.GetComponent<MeshFilter>();
		power.powerMeshs = new List<Mesh>(Many(2, i => NewMesh("Power" + i, Vector3.one, Vector3.up * 0.5f)));
		foreach (GameObject pickUp in new[] { coin, healthPickUp, powerPickUp }) pickUp.AddComponent<RotateSelf>().mRotAxis = RotAxis.AxisY;

		// people and monsters
		GameObject civilian = Pre("Civilian");
		civilian.tag = "Civilian";
		CivilianItem ci = Breakable<CivilianItem>(civilian, new Vector3(0.8f, 1.8f, 0.8f), Vector3.zero, 1, 1, 0f);
		civilian.AddComponent<Rigidbody>();
		ci.animator = civilian.AddComponent<Animator>();
		ci.mCivilianMeshs = new List<GameObject>(Many(2, i => Part(civilian.transform, "Body" + i).gameObject));
		foreach (GameObject body in ci.mCivilianMeshs)
		{
			// a running bob, each civilian from its own point of the loop
			VoxAnim bob = body.AddComponent<VoxAnim>();
			bob.ac = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.25f, 0.85f), new Keyframe(0.5f, 1)) { postWrapMode = WrapMode.Loop };
			bob.animSpeed = 2; bob.randomTime = true;
		}
		GameObject[] zombie = { Zombie("Zombie", ZombieKind.ZombieNormal, 1f, 1, 1, 5f) };
		GameObject[] bigZombie = { Zombie("ZombieBig", ZombieKind.ZombieBig, 1.8f, 5, 3, 15f) };
		// A mine is a big monster: touching it kills the car (weight 5 or more); the ball clears it.
		// It stays on its tile (a StaticItem), as road pieces go back to the pool 80 units away.
		GameObject mine = Pre("Mine");
		mine.tag = "Monster";
		Breakable<StaticItem>(mine, new Vector3(1f, 0.4f, 1f), Vector3.zero, 3, 10, 100f);

		// buildings, two per style; the box sits in the tile's corner because PlaneCtrl puts the
		// building's origin at the tile's centre (where the road runs)
		foreach (string style in Styles)
			for (int i = 0; i < 2; i++)
			{
				GameObject house = Pre("House" + style + i);
				BuildingItem b = Breakable<BuildingItem>(house, new Vector3(12, 10 + 4 * i, 12), new Vector3(16, 0, 16), 10 + 5 * i, 10, 0f);
				b.mCivilian = civilian; b.mPickUpCoin = coin; b.mPickUpHealth = healthPickUp; b.mPickUpPower = powerPickUp;
				Source(house, null, false, false);
				house.AddComponent<RandomAudioClip>().clips = Clips("Collapse", 2);
			}

		// ground tiles: 0 is the common one, 1 has a river, 2 a turret
		foreach (string style in Styles)
			for (int kind = 0; kind < 3; kind++)
				Tile(style, kind, mine, zombie, bigZombie, waterBlast, enemyBullet, muzzle);

		// flyers, placed by tests (nothing in the scene spawns them)
		PlaneItem pi = Solid(Pre("PlaneEnemy"), new Vector3(2, 0.6f, 2), Vector3.zero).AddComponent<PlaneItem>();
		pi.blood = blood; pi.mBullet = enemyBullet; pi.muzzleFlash = muzzle;
		pi.mFireBody = Obj("Gun", pi.transform).transform;
		pi.mFirePoint = new List<Transform> { Obj("FirePoint", pi.mFireBody, 0, 0, 1.5f).transform };
		pi.speed = 8f; pi.sourceRateOfFire = 1f; pi.mLookAtArea = 15f;
		FFF f = Solid(Pre("FFF"), Vector3.one, Vector3.zero).AddComponent<FFF>();
		f.blood = blood; f.speed = 8f;

		// cars "000".."019": the PlayerCtrl prefab and its garage display "Char000"..
		for (int i = 0; i < Cars; i++) Car(i, tankBullet, muzzle);
		// balls "01".."06": the ChainBall prefab and its garage display "BallChar01"..
		for (int i = 0; i < Balls; i++)
		{
			GameObject ball = Solid(Pre(Id2(i)), Vector3.one, Vector3.zero);
			ball.transform.localScale = Vector3.one * GameManager.mBallScale[i];
			ball.AddComponent<Rigidbody>();
			ChainBall cb = ball.AddComponent<ChainBall>();
			cb.mChainLength = 4f + 0.4f * i; cb.mHitPoints = 1 + i / 2;
			BallChar show = Display<BallChar>("BallChar" + Id2(i), Id2(i));
			show.name = show.id;   // Language.Get keys the ball's name by this field
			show.priceFormat = i == 0 ? string.Empty : (300 * (i + 1)).ToString();
			show.mBallScale = GameManager.mBallScale[i]; show.mShowPower = 40 + 12 * i;
		}

		BlackFade fade = Pre("BlackFade").AddComponent<BlackFade>();
		fade.spiteBg = Widget<SpriteRenderer>(fade.transform, "LoadingImage");
		fade.spiteBgEN = NewSprite("Loading_EN"); fade.spiteBgCN = NewSprite("Loading_CN");
		Pre("Kuang");   // the garage's selection frame
	}

	static GameObject Zombie(string name, ZombieKind kind, float scale, int score, int weight, float damage)
	{
		GameObject go = Pre(name);
		go.tag = "Monster";
		Zombie z = Breakable<Zombie>(go, new Vector3(0.8f, 1.8f, 0.8f) * scale, Vector3.zero, score, weight, damage);
		go.AddComponent<Rigidbody>();
		z.animator = go.AddComponent<Animator>();
		z.zombieKind = kind; z.isHuman = true; z.sourceRateOfFire = 1f;
		z.meshBodys = Many(2, i => Part(go.transform, "Body" + i).gameObject);
		Transform skins = Obj("Skins", go.transform).transform;
		skins.gameObject.AddComponent<RandSkins>().meshes = Many(3, i => Part(skins, "Skin" + i).gameObject);
		// The bite reaches a little past the body; its collider has no tag, so the car smashes only the body.
		ZombieAttack bite = Widget<ZombieAttack>(go.transform, "Bite");
		Box(bite.gameObject, new Vector3(2.5f, 2f, 2.5f) * scale, new Vector3(0, scale, 0), true);
		bite.zombieParent = z;
		return go;
	}

	static void Tile(string style, int kind, GameObject mine, GameObject[] zombie, GameObject[] bigZombie, GameObject waterBlast, GameObject bullet, GameObject muzzle)
	{
		GameObject tile = Pre(style + "Plane" + kind);
		Box(tile, new Vector3(TileSize, 1, TileSize), new Vector3(0, -0.5f, 0), false);   // the ground ZombieSpawner's ray lands on
		PlaneCtrl pc = tile.AddComponent<PlaneCtrl>();
		pc.mBuildingItemGrass = Houses("Grass"); pc.mBuildingItemDesert = Houses("Desert"); pc.mBuildingItemDark = Houses("Dark");
		pc.mBuildingItemDebug = new List<GameObject>();
		pc.mMineItem = new List<GameObject> { mine };
		// Everything that stands on the tile hangs under one child: the pool compares a tile's child
		// count with its prefab's to strip the building and mines added at run time, and road pieces
		// and turrets leave their parent when smashed.
		Transform props = Obj("Props", tile.transform).transform;
		props.gameObject.AddComponent<GroupMark>();   // switches the props on, one a frame, whenever the tile comes back
		float[,] trees = { { -12, 12 }, { -22, 12 }, { -12, 22 }, { -22, 22 } };
		for (int i = 0; i < trees.GetLength(0); i++)
			Breakable<TreeItem>(Obj("Tree" + i, props, trees[i, 0], 0, trees[i, 1]), new Vector3(1.5f, 4, 1.5f), Vector3.zero, 1, 1, 0f);
		Breakable<RoadItem>(Obj("Barrier0", props, 5, 0, 8), new Vector3(2, 1, 0.5f), Vector3.zero, 1, 1, 0f);
		Breakable<RoadItem>(Obj("Barrier1", props, -5, 0, -8), new Vector3(2, 1, 0.5f), Vector3.zero, 1, 1, 0f);
		Breakable<StaticItem>(Obj("Fence", props, 16, 0, -10), new Vector3(6, 1.5f, 0.5f), Vector3.zero, 2, 2, 0f);
		// The spawner's x/z scale is the half-width of the square it spawns in.
		ZombieSpawner spawner = Obj("ZombieSpawner", props, -16, 0.5f, -16).AddComponent<ZombieSpawner>();
		spawner.transform.localScale = new Vector3(8, 1, 8);
		spawner.Objectman = zombie; spawner.ObjectBigMan = bigZombie;
		spawner.ObjectManName = new[] { zombie[0].name }; spawner.ObjectBigManName = new[] { bigZombie[0].name };
		if (kind == 1)
		{
			PlaneRiver river = Widget<PlaneRiver>(props, "River");
			river.transform.localPosition = new Vector3(0, 0, 26);
			river.tag = "Water";
			Box(river.gameObject, new Vector3(TileSize, 2, 6), Vector3.zero, true);
			river.explosionWater = waterBlast;
		}
		if (kind == 1)
		{
			// a tank that chases the car within 5 units of its post, and a soldier who dies as a human
			EnemyItem tank = Enemy(Obj("Tank", props, -18, 0, 8), new Vector3(2.4f, 1.4f, 3), 8, 5, 2f, 15f, bullet, muzzle);
			tank.isEnableTankAI = true; tank.mAreaLen = 5f; tank.mRunSpeed = 2f;
			Enemy(Obj("Soldier", props, 20, 0, -14), new Vector3(0.8f, 1.8f, 0.8f), 2, 1, 2f, 12f, bullet, muzzle).isHuman = true;
		}
		if (kind == 2)
			Enemy(Obj("Turret", props, 16, 0, -22), new Vector3(2, 1.6f, 2), 5, 3, 1.5f, 20f, bullet, muzzle);
	}

	/// <summary>An enemy whose gun turns to the car within range and fires a bullet each rate-of-fire seconds.</summary>
	static EnemyItem Enemy(GameObject go, Vector3 size, int score, int weight, float rateOfFire, float range, GameObject bullet, GameObject muzzle)
	{
		EnemyItem e = Breakable<EnemyItem>(go, size, Vector3.zero, score, weight, 0f);
		e.mFireBody = Obj("Gun", e.transform, 0, size.y * 0.5f, 0).transform;
		e.mFirePoint = new List<Transform> { Obj("FirePoint", e.mFireBody, 0, 0, size.z * 0.5f + 0.2f).transform };
		e.mBullet = bullet; e.muzzleFlash = muzzle;
		e.sourceRateOfFire = rateOfFire; e.mIsLookAtPlayer = true; e.mLookAtArea = range;
		return e;
	}

	static void Car(int i, GameObject tankBullet, GameObject muzzle)
	{
		string id = Id3(i);
		GameObject car = Pre(id);
		car.tag = "Player";
		car.AddComponent<Rigidbody>();
		Box(car, new Vector3(2, 1.6f, 4), new Vector3(0, 0.8f, 0), false);
		Part(Obj("Mesh", car.transform).transform, "Body");   // revive blinks the renderers under "Mesh"
		PlayerCtrl pc = car.AddComponent<PlayerCtrl>();
		pc.mChainHook = Widget<Rigidbody>(car.transform, "Hook");
		pc.mChainHook.transform.localPosition = new Vector3(0, 0.8f, -2.2f);
		pc.mBrokenEffect = Off(Widget<ParticleSystem>(car.transform, "BrokenEffect").gameObject);
		pc.healthMax = 100 + 12 * i; pc.powerMax = 100 + 10 * i; pc.runSpeed = 10 + 0.25f * i; pc.speed = 5f; pc.rotSpeed = 90f;
		// "000" is free; then key cars, ad-only cars, cars sold for ads (or keys), and store cars.
		Character show = Display<Character>("Char" + id, id);
		show.name = "CAR " + id;
		if (i >= 1 && i <= 5) { show.IsOnlyKey = true; show.keyPrice = 5 * (i + 1); }
		else if (i >= 6 && i <= 9) { show.IsOnlyAds = true; show.AdsPrice = i - 3; }
		else if (i >= 10 && i <= 13) { show.IsAdsSell = true; show.AdsPrice = 5; show.keyPrice = 40; }
		else if (i >= 14) { show.priceFormat = "$" + (i - 12) + ".99"; show.keyPrice = 60; }
		if (i == 18)
		{
			// The tank fires at the nearest Destructible instead of dragging a ball; its shots fly low
			// enough to hit mines and barriers.
			pc.isTank = true;
			TankSkill tank = car.AddComponent<TankSkill>();
			tank.mFireBody = Obj("Turret", car.transform, 0, 0.5f, 0).transform;
			tank.mFirePoint = new List<Transform> { Obj("FirePoint", tank.mFireBody, 0, 0, 2f).transform };
			tank.mBullet = tankBullet; tank.muzzleFlash = muzzle; tank.mLookAtArea = 15f; tank.sourceRateOfFire = 0.5f;
		}
	}

	/// <summary>A garage display: the Character (or BallChar) with one body renderer that turns black while locked.</summary>
	static T Display<T>(string prefabName, string id) where T : Character
	{
		T c = Pre(prefabName).AddComponent<T>();
		c.id = id;
		c.charMeshes = new List<MeshRenderer> { Part(c.transform, "Body") };
		c.shaderBlack = Shader.Find("Unlit/Black");
		return c;
	}

	// ================================================================ helpers

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Pre(string name) { return s_prefabs[name] = Engine.NewPrefab(name); }
	static GameObject Off(GameObject go) { go.SetActive(false); return go; }
	static string Id3(int i) { return i.ToString("000"); }
	static string Id2(int i) { return (i + 1).ToString("00"); }
	static T Widget<T>(Transform parent, string name) where T : Component { return Obj(name, parent).AddComponent<T>(); }
	static UILabel Label(Transform parent, string name, string text = "") { UILabel l = Widget<UILabel>(parent, name); l.text = text; return l; }
	static Mesh NewMesh(string name, Vector3 size, Vector3 center) { return new Mesh { name = name, bounds = new Bounds(center, size) }; }
	static MeshRenderer Part(Transform parent, string name) { return Look(Obj(name, parent), Vector3.one, Vector3.up * 0.5f); }
	static GameObject Fx(string name) { GameObject go = Pre(name); go.AddComponent<ParticleSystem>(); return go; }
	static AudioClip Clip(string name) { return AudioClip.Create(name, 22050, 1, 44100, false); }
	static AudioClip[] Clips(string name, int count) { return Many(count, i => Clip(name + i)); }
	static List<GameObject> Houses(string style) { return new List<GameObject> { Prefab("House" + style + 0), Prefab("House" + style + 1) }; }
	static List<GameObject> Tiles(string style) { return new List<GameObject>(Many(3, i => Prefab(style + "Plane" + i))); }

	static T[] Many<T>(int count, Func<int, T> make)
	{
		T[] items = new T[count];
		for (int i = 0; i < count; i++) items[i] = make(i);
		return items;
	}

	static T Panel<T>(Transform ui, string name, bool active) where T : MonoBehaviour { GameObject go = Obj(name, ui); go.SetActive(active); return go.AddComponent<T>(); }

	/// <summary>Adds a tween that waits, off, until the code resets and enables it.</summary>
	static GameObject Tweened<T>(GameObject go) where T : UITweener
	{
		T tween = go.AddComponent<T>();
		tween.duration = 0.3f;
		tween.enabled = false;
		return go;
	}

	/// <summary>An NGUI button named after its handler: a tap sends the handler's name to the panel.</summary>
	static GameObject Button(Transform parent, Component target, string handler)
	{
		GameObject go = Obj(handler, parent);
		ButtonOnClick click = go.AddComponent<ButtonOnClick>();
		click.target = target.gameObject;
		click.message = handler;
		return go;
	}

	static void Buttons(Transform parent, Component target, params string[] handlers) { foreach (string h in handlers) Button(parent, target, h); }

	/// <summary>A camera view: tagged MainCamera with its AudioListener, so Camera.main is the view shown.</summary>
	static GameObject View(string name, Transform parent, Vector3 position, Vector3 euler)
	{
		GameObject go = Obj(name, parent, position.x, position.y, position.z);
		go.transform.localRotation = Quaternion.Euler(euler);
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.AddComponent<AudioListener>();
		return go;
	}

	static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size; box.center = center; box.isTrigger = trigger;
		return box;
	}

	/// <summary>A MeshFilter with a box mesh and a MeshRenderer, so Renderer.bounds is that box moved by the transform.</summary>
	static MeshRenderer Look(GameObject go, Vector3 size, Vector3 center)
	{
		go.AddComponent<MeshFilter>().sharedMesh = NewMesh(go.name, size, center);
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = s_material;
		return r;
	}

	/// <summary>A box the same size to see and to touch (a trigger).</summary>
	static GameObject Solid(GameObject go, Vector3 size, Vector3 center) { Look(go, size, center); Box(go, size, center, true); return go; }

	/// <summary>A Destructible of that kind standing on the ground (box base at offset), on layer "Destructible".</summary>
	static T Breakable<T>(GameObject go, Vector3 size, Vector3 offset, int score, int weight, float damage) where T : Destructible
	{
		Solid(go, size, offset + new Vector3(0, size.y * 0.5f, 0));
		go.layer = Destructible;
		T d = go.AddComponent<T>();
		d.myScore = score; d.destructionWeight = weight; d.mAttackDamage = damage;
		return d;
	}

	static AudioSource Source(GameObject go, AudioClip clip, bool playOnAwake, bool loop)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip; source.playOnAwake = playOnAwake; source.loop = loop;
		return source;
	}

	static Sprite NewSprite(string name) { return Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); }

	/// <summary>Fills ObjectPooler's private serialized list of (Name, Prefab) templates, as the inspector would.</summary>
	static void SetPool(ObjectPooler pooler, List<GameObject> prefabs)
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		Type template = typeof(ObjectPooler).GetNestedType("PoolTemplate", BindingFlags.NonPublic);
		IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(template));
		foreach (GameObject prefab in prefabs)
		{
			object entry = Activator.CreateInstance(template, true);
			template.GetField("Name", Any).SetValue(entry, prefab.name);
			template.GetField("Prefab", Any).SetValue(entry, prefab);
			list.Add(entry);
		}
		typeof(ObjectPooler).GetField("PooledObjects", Any).SetValue(pooler, list);
		typeof(ObjectPooler).GetField("prePoolAmount", Any).SetValue(pooler, PrePool);
	}
}
