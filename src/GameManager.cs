/*
 * Acts as the single controller for the game scene. Awake sets the static Instance, the frame rate
 * and the fade overlay, then Initialize loads saved progress from PlayerPrefs, spawns the chosen
 * character with its ball, and uses the static mLoadSceneType to decide what to show. A run moves
 * from GameReady to GameRun to GameFail through StartGame, the revive methods and GameOver, and
 * GameReset reloads the scene while static fields keep their values. Unlock and ad-count state
 * lives in Hashtables keyed by id, and SaveData writes it back as "id,value;" strings after each
 * unlock or ad-count change. A free spin cooldown and the daily gift are both timed from stored
 * dates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using MoreMountains.NiceVibrations;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake. Every static property below reads or writes through it, so none of them
	/// may be used before Awake has run.
	/// </summary>
	public static GameManager Instance;

	// scene manager
	public static LoadSceneType mLoadSceneType = LoadSceneType.TypeHome;

	// game const variable
	// ==========================================

	public static string mCurrentCharId = "000";
	
	public static string mCurrentBallId = "01";

	public static int mGachaGold = 200;
	
	public static bool SoundOff = false;
	
	public static bool BatterySave = false;

	public static bool Vibrate = false;
	
	/// <summary>
	/// Counts the runs finished in this process. Because it is static it keeps its value across
	/// scene reloads, and Awake checks the daily gift only while it is still 0.
	/// </summary>
	public static int GameTimes = 0;

	public static int HighPlayerLevel = 60;

	public static float MinTimeToAllowNewAd = 60f; 
	private static float _timeLastAdFinished = 0;		//Time since Last Ad Finished

	public static float TimeLastAdFinished {
		get {
			return _timeLastAdFinished;
		}
		set {
			_timeLastAdFinished = value;
		}
	}

	public GameState mGameState;
	public GameStyle mGameStyle;
	public GameLightType mGameLightType;
	public GameConfig gameConfig;

	public PlayerCtrl mPlayer;

	public GameObject mBlackFade;
	public GameObject mTestPlane;

	// game lights
	public GameObject GameLights;
	public GameObject MenuLights;
	public GameObject CharacterLights;
	public GameObject GachaLights;
	public GameObject BallLights;


	// panels
	// ==========================================
	public MenuPanel menuPanel;
	public GamePanel gamePanel;
	public EndPanel endPanel;
	public PausePanel pausePanel;
	public CharacterPanel characterPanel;
	public PrizePanel prizePanel;
	public GiftPanel giftPanel;
	public SettingPanel settingPanel;
	public EveryPlayPanel everyPlayPanel;
	public NewGamePanel newGamePanel;
	public BallPanel ballPanel;
	public RevivePanel revivePanel;
	public GameTip gameTipPanel;
	public ActivityPanel activityPanel;

	//sound in game
	public GameObject menuMusic;

	public GameObject alertSound;

	[HideInInspector]
	public bool isReviveShow;

	[HideInInspector]
	public bool hasRevive;
	
	[HideInInspector]
	public bool debug = false;		
	
	public static float[] mBallScale = new float[]{1.8f, 2f, 2.2f, 2.4f, 2.6f, 3f};

	#region UILables
	public UILabel coinLabel;
	public UILabel keyLabel;
	#endregion

	private GameObject BlackFadeObj;
	
	/// <summary>
	/// Inspector entry for a character. LoadData copies its id, prefab and unlocked flag into the
	/// lookup tables, and saved state then overrides the unlocked flag. price is not read in this
	/// file.
	/// </summary>
	[Serializable]
	public class PlayerData  
	{
		public string id = "000";
		public bool unlocked = false;
		public string price = string.Empty;
		public PlayerCtrl prefab;
	}
	
	[Serializable]
	public class BallData  
	{
		public string id = "01";
		public bool unlocked = false;
		public string price = string.Empty;
		public ChainBall prefab;
	}
	/// <summary>
	/// Ids must be unique, because the Dictionary.Add and Hashtable.Add calls in LoadData throw on
	/// a duplicate key.
	/// </summary>
	public List<PlayerData> mPlayerPrefabs;

	Dictionary<string, PlayerCtrl> characterPrefabs = new Dictionary<string, PlayerCtrl>();

	/// <summary>
	/// Values start as bools from the Inspector and become the strings "True" or "False" once
	/// loaded from prefs. Both print the same through ToString, and that text is what the unlock
	/// checks compare against.
	/// </summary>
	[HideInInspector]
	public Hashtable characterData = new Hashtable();
	
	/// <summary>
	/// Ad-watch counts per character id, stored as decimal strings that start at "0".
	/// </summary>
	[HideInInspector]
	public Hashtable characterAdsData = new Hashtable();
	
	public List<BallData> mPlayerBallPrefabs;
	
	Dictionary<string, ChainBall> ballCharPrefabs = new Dictionary<string, ChainBall>();

	[HideInInspector]
	public Hashtable ballCharData = new Hashtable();

	/// <summary>
	/// "NULLDATE" means the cache has not yet been read from prefs. An empty string means no spin
	/// date has been stored.
	/// </summary>
	private string lastFreeSpinDate = "NULLDATE";

	void Awake() {
		Instance = this;
		// Battery save caps the frame rate at 30 instead of 60.
		Application.targetFrameRate = PlayerPrefs.GetInt("BatterySave", 0) > 0 ? 30 : 60;
		// Unity ignores targetFrameRate while vSyncCount is above 0, so this makes the cap take
		// effect.
		QualitySettings.vSyncCount = 0;
		// create a black ui fade
		
		if (mBlackFade != null && GameObject.Find("BlackFade") == null) {
			// Skipped when an object named BlackFade already exists, so no second overlay is made.
			// Other methods look the overlay up by that name, so the rename below matters.
			GameObject blackFade = Instantiate(mBlackFade);
			blackFade.transform.position = new Vector3(0, 0, -10);
			blackFade.name = "BlackFade";
		}
		SDKManager.Instance.InitSDK();
		if (!SignatureVerify.IsCorrect()) {
			Application.Quit();
		}
		// Runs after the overlay exists, because InitGame looks it up.
		Initialize();
		MMVibrationManager.iOSInitializeHaptics ();
		// On a home load, the first visit in this process (GameTimes 0) checks the daily gift
		// after 0.8 s. Later visits check the activity panel after 0.6 s instead.
		if (mLoadSceneType == LoadSceneType.TypeHome) {
			if(GameTimes <= 0)
				Invoke("CheckDailyGift",0.8f);
			else
				Invoke("CheckActivity",0.6f);
		}
		
		
	}
	
	void OnDisable() {
		MMVibrationManager.iOSReleaseHaptics();
	}
	
	void Initialize() {
		Projectiles.Initialize();
		Effects.Initialize();
		Civilians.Initialize();
		
		// Half the time the Inspector style is kept. Otherwise Range(0, 3) picks one of the first
		// three GameStyle values, 0, 1 or 2, since its upper bound is exclusive for ints.
		if (UnityEngine.Random.Range(0, 2) < 1) {
			mGameStyle = (GameStyle)UnityEngine.Random.Range(0, 3);
		}
		mTestPlane.SetActive(false);
		SwitchOnGameLight(GameLightType.TypeMenu);
		// Must come before InitGame, because InitPlayer indexes characterPrefabs and
		// ballCharPrefabs, which LoadData fills.
		LoadData();
		InitGame();
		
		menuMusic.SetActive(true);
		StartCoroutine(InitPanel());
	}
	
	private IEnumerator InitPanel() {
		// PlaneManager gets the chosen style only after a 0.1 s delay.
		yield return new WaitForSeconds(0.1F);
		GetComponent<PlaneManager>().InitPlane(this.mGameStyle);
	}
	
	void InitGame() {
		mGameState = GameState.GameReady;
		InitPlayer();
		menuPanel.Show();
		
		// Home loads just fade in. Refresh starts a run after 0.3 s, and StartGame does the fade.
		// TypeNewCar and TypeNewBall fade and then open the character or ball panel.
		if (mLoadSceneType == LoadSceneType.TypeHome) {
			if (GameObject.Find("BlackFade") != null) {
				GameObject.Find("BlackFade").GetComponent<BlackFade>().Fade();
			}
		} else if (mLoadSceneType == LoadSceneType.TypeRefresh) {
			Invoke("StartGame", 0.3F);
		} else if (mLoadSceneType == LoadSceneType.TypeNewCar) {
			Invoke("ShowNewCar", 0.3F);
		} else if (mLoadSceneType == LoadSceneType.TypeNewBall) {
			Invoke("ShowNewBall", 0.3F);
		}
	}

	public void ShowNewGame() {
	}
	
	public void ShowNewCar() {
		if (GameObject.Find("BlackFade") != null) {
			GameObject.Find("BlackFade").GetComponent<BlackFade>().Fade();
		}
		menuPanel.BtnCharacter();
	}
	
	public void ShowNewBall() {
		if (GameObject.Find("BlackFade") != null) {
			GameObject.Find("BlackFade").GetComponent<BlackFade>().Fade();
		}
		menuPanel.BtnBallChar();
	}

	public void CheckActivity(){
		if(activityPanel.ActivityNeedShow() )
			activityPanel.Show(false);
	}
	
	public void InitPlayer() {
		// When a new character replaces the old one, the old player's chain ball is cleared before
		// its object is destroyed.
		if (mPlayer != null) {
			mPlayer.ClearChainBall();
			Destroy(mPlayer.gameObject);
		}
		// mCurrentCharId must be an id from mPlayerPrefabs. A saved id that is no longer listed
		// makes this indexer throw KeyNotFoundException.
		mPlayer = Instantiate(characterPrefabs[mCurrentCharId]);
		mPlayer.transform.parent = this.transform;
		mPlayer.transform.position = Vector3.zero;

		InitPlayerBall();
	}
	
	public void InitPlayerBall() {
		if (mPlayer != null) {
			// The same rule applies to mCurrentBallId, which must be a key in ballCharPrefabs.
			mPlayer.InitChainBall(ballCharPrefabs[mCurrentBallId]);
		}
	}
	
	// switch on the game lights according to the game state
	public void SwitchOnGameLight(GameLightType type) {
		// Exactly one of the five light groups ends up active. A value outside these cases leaves
		// every group as it was.
		switch (type) {
			case GameLightType.TypeMenu:
				MenuLights.SetActive(true);
				CharacterLights.SetActive(false);
				GachaLights.SetActive(false);
				GameLights.SetActive(false);
				BallLights.SetActive(false);
				break;
			case GameLightType.TypeCharacter:
				MenuLights.SetActive(false);
				CharacterLights.SetActive(true);
				GachaLights.SetActive(false);
				GameLights.SetActive(false);
				BallLights.SetActive(false);
				break;
			case GameLightType.TypeGacha:
				MenuLights.SetActive(false);
				CharacterLights.SetActive(false);
				GachaLights.SetActive(true);
				GameLights.SetActive(false);
				BallLights.SetActive(false);
				break;
			case GameLightType.TypeGame:
				MenuLights.SetActive(false);
				CharacterLights.SetActive(false);
				GachaLights.SetActive(false);
				GameLights.SetActive(true);
				BallLights.SetActive(false);
				break;
			case GameLightType.TypeBall:
				MenuLights.SetActive(false);
				CharacterLights.SetActive(false);
				GachaLights.SetActive(false);
				GameLights.SetActive(false);
				BallLights.SetActive(true);
				break;
		}
	}
	
	public PlayerCtrl GetPlayerCtrl() {
		return mPlayer;
	}

	float spawnDistance = 10;
	public void SetMonster(GameObject monsterPrefab) {
		// Spawns exactly spawnDistance (10) units from the player on the XZ plane, facing the player.
		Vector2 offset = UnityEngine.Random.insideUnitCircle.normalized* spawnDistance;
		Vector3 spawnPosition = mPlayer.transform.position + new Vector3(offset.x,0,offset.y);
		GameObject monster = Instantiate(monsterPrefab, spawnPosition, Quaternion.identity);
		// Turns the new monster to face the player.
		monster.transform.LookAt(mPlayer.transform);
	}
	
	#region game property methods

	/// <summary>
	/// The Score setter refreshes the score label, then the game panel receives the increment.
	/// </summary>
	public void AddScore(int amount) {
		Score += amount;
		
		gamePanel.UpdatePlayerLevelAddScore(amount);
	}
	
	/// <summary>
	/// amount can be negative for spending. The result is written to PlayerPrefs at once, and the Coin
	/// setter plays the label tween.
	/// </summary>
	public void UpdateCoin(int amount) {
		Coin += amount;
		PlayerPrefs.SetInt("Coin", Coin);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Works like UpdateCoin, but for the key count and the "Key" pref.
	/// </summary>
	public void UpdateKey(int amount) {
		Key += amount;
		PlayerPrefs.SetInt("Key", Key);
		PlayerPrefs.Save();
	}
	#endregion

	private int playerLevel = 0;
	/// <summary>
	/// The getter reads prefs, defaulting to 1 when unset, rather than the playerLevel field, so
	/// the value survives restarts. The setter writes both the field and prefs.
	/// </summary>
	public static int PlayerLevel {
		get {
			return PlayerPrefs.GetInt("PlayerLevel", 1);
		}
		set {
			Instance.playerLevel = value;
			PlayerPrefs.SetInt("PlayerLevel", Instance.playerLevel);
			PlayerPrefs.Save();
		}
	}
	
	private int gachaTimes = 0;
	public static int GachaTimes {
		get {
			// Defaults to 3 when nothing is stored.
			return PlayerPrefs.GetInt("GachaTimes", 3);
		}
		set {
			Instance.gachaTimes = value;
			PlayerPrefs.SetInt("GachaTimes", Instance.gachaTimes);
			PlayerPrefs.Save();
		}
	}
	
	private bool canGacha = true;
	public static bool CanGacha {
		get {
			// Stored as the int 1 or 0. An unset key counts as true.
			if (PlayerPrefs.GetInt("CanGacha", 1) > 0) {
				return true;
			} else {
				return false;
			}
		}
		set {
			Instance.canGacha = value;
			if (Instance.canGacha == true) {
				PlayerPrefs.SetInt("CanGacha", 1);
			} else {
				PlayerPrefs.SetInt("CanGacha", 0);
			}
			PlayerPrefs.Save();
		}
	}
	
	private bool canSendKey = true;
	public static bool CanSendKey {
		get {
			// Same 1/0 storage as CanGacha, also true when unset. CheckDailyGift sets it back to
			// true on a new day.
			if (PlayerPrefs.GetInt("CanSendKey", 1) > 0) {
				return true;
			} else {
				return false;
			}
		}
		set {
			Instance.canSendKey = value;
			if (Instance.canSendKey == true) {
				PlayerPrefs.SetInt("CanSendKey", 1);
			} else {
				PlayerPrefs.SetInt("CanSendKey", 0);
			}
			PlayerPrefs.Save();
		}
	}
	
	private int activityGetTimes = 0;
	public static int ActivityGetTimes {
		get {
			return PlayerPrefs.GetInt("ActivityGetTimes", 0);
		}
		set {
			Instance.activityGetTimes = value;
			PlayerPrefs.SetInt("ActivityGetTimes", Instance.activityGetTimes);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Equals the last threshold in ActivityProgressNum.
	/// </summary>
	public static float ActivityKillMaxNum = 6000f;

	/// <summary>
	/// Parallel arrays of five entries each: the i-th kill threshold pairs with the i-th entry of
	/// ActivityProgressBouns.
	/// </summary>
	public static float[] ActivityProgressNum = {500f, 1500f, 3000f, 4500f, 6000f};
	public static int[] ActivityProgressBouns = {800, 10, 3500, 30, 1};

	private int killzombie = 0;
	public static int KillZombieNum {
		get {
			return PlayerPrefs.GetInt("KillZombieNum", 0);
		}
		set {
			Instance.killzombie = value;
			PlayerPrefs.SetInt("KillZombieNum", Instance.killzombie);
			PlayerPrefs.Save();
		}
	}
	
	private int highScore = 0;
	/// <summary>
	/// Held only in memory here. LoadData fills it from prefs, and nothing in this file writes it
	/// back.
	/// </summary>
	public static int HighScore {
		get {
			return Instance.highScore;
		}
		set {
			Instance.highScore = value;
		}
	}
	
	private int score = 0;
	public static int Score {
		get {
			return Instance.score;
		}
		set {
			Instance.score = value;
			// Each value is pushed to the game panel label, so gamePanel must be assigned before
			// Score is set.
			Instance.gamePanel.UpdateScoreLable(value);
		}
	}

	// kill zombie num when one time to play
	public static int KillZombieThisPlay = 0;
	public static int GetCoinThisPlay = 0;
	
	private int coin = 0;
	public static int Coin {
		get {
			return Instance.coin;
		}
		set {
			// The tween on the label's parent restarts only when the amount changes, but the text
			// is refreshed every time. The assignment in LoadData plays the tween once at start
			// when the saved coin count is nonzero.
			if (Instance.coin != value) {
				Instance.coinLabel.gameObject.transform.parent.GetComponent<TweenScale>().Reset();
				Instance.coinLabel.gameObject.transform.parent.GetComponent<TweenScale>().enabled = true;
			}
			Instance.coin = value;
			Instance.coinLabel.text = Coin + string.Empty;
		}
	}
	
	private int key = 0;
	public static int Key {
		get {
			return Instance.key;
		}
		set {
			if (Instance.key != value) {
				Instance.keyLabel.gameObject.transform.parent.GetComponent<TweenScale>().Reset();
				Instance.keyLabel.gameObject.transform.parent.GetComponent<TweenScale>().enabled = true;
			}
			Instance.key = value;
			Instance.keyLabel.text = Key + string.Empty;
		}
	}
	
	#region game process controll
	/// <summary>
	/// Enters GameRun, switches the camera and music to play mode, clears hasRevive and resets the
	/// per-run counters.
	/// </summary>
	public void StartGame() {
		mGameState = GameState.GameRun;
		
		CameraManager.Instance.ChangeToCameraGame();
		
		menuPanel.Hide();
		gamePanel.Show();
		
		hasRevive = false;
		
		Score = 0;
		KillZombieThisPlay = 0;
		GetCoinThisPlay = 0;
		
		CamRoot.Instance.ZoomOut();
		
		menuMusic.SetActive(false);
		MusicManager.mInstance.PlayMusic();
		
		// Only Refresh loads fade here. Home loads already faded in InitGame.
		if (mLoadSceneType == LoadSceneType.TypeRefresh) {
			if (GameObject.Find("BlackFade") != null) {
				GameObject.Find("BlackFade").GetComponent<BlackFade>().Fade();
			}
		} 
		// Sends a named event through SDKManager.
		SDKManager.Instance.UmengGameEvent("StartGame");
	}
	
	
	public void GameReset() {
		if (GameObject.Find("BlackFade") != null) {
			GameObject.Find("BlackFade").GetComponent<BlackFade>().ShowLoading();
		}
		// Reloading the scene rebuilds instance state through Awake. Static fields such as
		// mLoadSceneType and GameTimes keep their values.
		UnityEngine.SceneManagement.SceneManager.LoadScene("game");
	}

	public void GameOver(bool success = false) {
		// A call while already failed returns at once, so per-run kills are added to
		// KillZombieNum, and GameTimes is incremented, only once per run.
		if (mGameState == GameState.GameFail) {
			return;			//Has Gamed Over preivously..Do not Game Over Again.
		}

		// Only failed runs shake the camera, and they vibrate only when the Vibrate setting is on.
		if(!success)
		{
			CamShake.cs.Shake(.8f);													//Shake remaining screen if player fails
			if (Vibrate)
				Handheld.Vibrate();
		}
		mGameState = GameState.GameFail;
		gamePanel.Hide();
		endPanel.Show(true);
		// Adds this run's kills to the stored total. The KillZombieNum setter saves it to prefs.
		KillZombieNum += KillZombieThisPlay;
		
		CamRoot.Instance.ZoomIn();
			
		MusicManager.mInstance.OffMusic();
		alertSound.SetActive(false);

		GameTimes ++;

		SDKManager.Instance.UmengGameEvent("GameOver");
	}
	#endregion

	public void PlayAdsToGetBouns() {
		if (SDKManager.Instance.CanPlayVideoAd()) {
			SDKManager.Instance.PlayVideoAd(2);
		}
	}
	
	public void PlayAdsSuccess() {
		// Credits 200 coins, which UpdateCoin saves right away.
		UpdateCoin(200);
	}

	// revive controll
	public void PreRevive(){
		// isReviveShow is set at once. The revive panel appears 0.1 s later, and only if the run
		// is still in GameRun.
		isReviveShow = true;
		Invoke("GameRevive",0.1f);
	}
	
	public void GameRevive() {
		
		if(mGameState == GameState.GameRun)
			revivePanel.Show();
	}
	
	public void ReviveOK() {
		mPlayer.PayerRevive();
		
		isReviveShow = false;
	}
	
	public void ReviveCancel() {
		// The player dies, then GameOver runs, and the revive flag is cleared last.
		mPlayer.PayerDie();
		
		GameOver();
		
		isReviveShow = false;
	}
	
	public PlayerLevelConfigItem GetPlayerLevelData(int level) {
		// level is 1-based: level 1 reads bundles[0]. A level of 0, or one past the end of the
		// list, throws.
		return gameConfig.playerLevelConfig.bundles[level - 1];
	}
	
	/// <summary>
	/// Searches the Inspector list in order. The first matching id wins, and null is returned when
	/// the id is not listed.
	/// </summary>
	public PlayerCtrl GetPlayerDataByID(string id) {
		foreach (PlayerData p in mPlayerPrefabs)
		{
			if (p.id == id)
			{
				return p.prefab;
			}
		}
		return null;
	}
	
	#region save and load game data	
	public void LoadData() {
		// Rebuilds the tables from Inspector defaults, then lets the saved strings overwrite
		// matching ids. A saved id that is not in the list is added as an extra entry.
		characterData.Clear();
		characterPrefabs.Clear();
		characterAdsData.Clear();
		foreach (PlayerData p in mPlayerPrefabs) {
			characterPrefabs.Add(p.id, p.prefab);
			characterData.Add(p.id, p.unlocked);
			characterAdsData.Add(p.id, "0");
		}
		
		// The format is "id,value;id,value". For example, "000,True;001,False" marks 000 unlocked
		// and 001 locked.
		string chars = PlayerPrefs.GetString("Characters"); 
		if (!chars.Equals(string.Empty)) {
			string[] entries = chars.Split(';');
			string[] pair;
			foreach (string entry in entries) {
				// Each entry needs a comma, or pair[1] throws IndexOutOfRangeException.
				pair = entry.Split(',');
				characterData[pair[0]] = pair[1];
			}
		} 
		
		string charAds = PlayerPrefs.GetString("CharacterAds"); 
		if (!charAds.Equals(string.Empty)) {
			string[] entries = charAds.Split(';');
			string[] pair;
			foreach (string entry in entries) {
				pair = entry.Split(',');
				characterAdsData[pair[0]] = pair[1];
			}
		} 
		
		ballCharData.Clear();
		ballCharPrefabs.Clear();
		foreach (BallData ball in mPlayerBallPrefabs) {
			ballCharPrefabs.Add(ball.id, ball.prefab);
			ballCharData.Add(ball.id, ball.unlocked);
		}
		
		string balls = PlayerPrefs.GetString("Balls"); 
		if (!balls.Equals(string.Empty)) {
			string[] entries = balls.Split(';');
			string[] pair;
			foreach (string entry in entries) {
				pair = entry.Split(',');
				ballCharData[pair[0]] = pair[1];
			}
		} 
		
		mCurrentCharId = PlayerPrefs.GetString("CurrentCharId", "000");
		mCurrentBallId = PlayerPrefs.GetString("CurrentBallId", "01");
		Coin = PlayerPrefs.GetInt("Coin", 0);
		Key = PlayerPrefs.GetInt("Key", 0);
		HighScore = PlayerPrefs.GetInt("HighScore", 0);
		SoundOff = PlayerPrefs.GetInt("SoundOff", 0) > 0 ? true : false;
		// Applied as SettingPanel.ButtonSound applies a toggle.
		Camera.main.GetComponent<AudioListener>().enabled = !SoundOff;
		AudioListener.volume = SoundOff ? 0 : 1;
		BatterySave = PlayerPrefs.GetInt("BatterySave", 0) > 0 ? true : false;
		Vibrate = PlayerPrefs.GetInt("Vibrate", 1) > 0 ? true : false;
		// Writes the merged tables straight back, so ids newly added in the Inspector are
		// persisted.
		SaveData();
	}
	
	public void SaveData() {
		PlayerPrefs.SetString("CurrentCharId", mCurrentCharId);
		PlayerPrefs.SetString("CurrentBallId", mCurrentBallId);
		PlayerPrefs.SetInt("Coin", Coin);
		PlayerPrefs.SetInt("Key", Key);
		
		string chars = string.Empty;
		// Appends each entry as "id,value;" and then trims the final ';'. For example, two
		// characters give "000,True;001,False". Each table needs at least one entry, because
		// Substring(0, -1) throws on an empty string.
		foreach (DictionaryEntry d in characterData) {
			chars = chars + d.Key.ToString() + "," + d.Value.ToString() + ";";
		}
		chars = chars.Substring(0, chars.Length - 1);
		PlayerPrefs.SetString("Characters", chars);
		
		chars = string.Empty;
		foreach (DictionaryEntry d in characterAdsData) {
			chars = chars + d.Key.ToString() + "," + d.Value.ToString() + ";";
		}
		chars = chars.Substring(0, chars.Length - 1);
		PlayerPrefs.SetString("CharacterAds", chars);
		
		chars = string.Empty;
		foreach (DictionaryEntry d in ballCharData) {
			chars = chars + d.Key.ToString() + "," + d.Value.ToString() + ";";
		}
		chars = chars.Substring(0, chars.Length - 1);
		PlayerPrefs.SetString("Balls", chars);
		
		PlayerPrefs.Save();
	}
	
	public void UnLockBallById(string id) {
		if (ballCharData != null) {
			// Stores the string "True", the same form that LoadData reads from prefs.
			ballCharData[id] = "True";
		}
		SaveData();
	}
	
	public bool IsBallUnLockById(string id) {
		// An id missing from the table makes the lookup return null, and ToString then throws.
		if (ballCharData != null && ballCharData[id].ToString().Equals("True")) {
			return true;
		}
		return false;
	}
	
	public int GetUnlockBallNum() {
		int num = 0;
		foreach (DictionaryEntry d in ballCharData) {
			if (d.Value.ToString().Equals("True")) {
				num++;
			}
		}
		return num;
	}
	
	public void AddCharacterAdsNumById(string id) {
		if (characterAdsData != null) {
			// Parses the stored decimal string, adds one and stores the result as a string, so "2"
			// becomes "3".
			characterAdsData[id] = (int.Parse(characterAdsData[id].ToString()) + 1).ToString();
		}
		SaveData();
	}
	
	public int GetCharacterAdsNumById(string id) {
		if (characterData != null) {
			return int.Parse(characterAdsData[id].ToString());
		}
		return 0;
	}
	
	public void UnLockCharacterById(string id) {
		if (characterData != null) {
			characterData[id] = "True";
		}
		SaveData();
	}
	
	public bool IsUnLockById(string id) {
		// Follows the same rule as IsBallUnLockById, using characterData.
		if (characterData != null && characterData[id].ToString().Equals("True")) {
			return true;
		}
		return false;
	}
	
	public int GetUnlockCharacterNum() {
		int num = 0;
		foreach (DictionaryEntry d in characterData) {
			if (d.Value.ToString().Equals("True")) {
				num++;
			}
		}
		return num;
	}
	
	#endregion

	public void CheckDailyGift() {
		DateTime lastGiftDay;
		// On the first run the stored day is set to yesterday, so the gift shows at once. The date
		// is written with ToShortDateString and read back with DateTime.Parse, both using the
		// current culture.
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("GetDailyGiftDay"))) {
			lastGiftDay = DateTime.Now.Date.AddDays(-1); 
			PlayerPrefs.SetString("GetDailyGiftDay",lastGiftDay.ToShortDateString());
			PlayerPrefs.Save();
		} else {
			lastGiftDay = System.DateTime.Parse(PlayerPrefs.GetString("GetDailyGiftDay"));
		}
		
		// The gift shows only when now is later than the stored day and falls on a different
		// calendar date. This method never updates GetDailyGiftDay itself.
		if (DateTime.Compare(System.DateTime.Now, lastGiftDay) > 0) {
			if (System.DateTime.Now.Date != lastGiftDay.Date) {
				menuPanel.ShowDailyGift();
				CanSendKey = true;
			}
		}
	}
	
	/// <summary>
	/// Returns the remaining wait of a 10-minute cooldown measured from the stored spin time. After
	/// 10 minutes the result goes negative: 12 minutes passed returns -2 minutes.
	/// </summary>
	public TimeSpan GetTimeToNextSpin() {
		string totalSpinsString = PlayerPrefs.GetString("TotalSpinsCount","0");
		// Reads prefs only on the first call. After that the cached value is used, and
		// SetLastFreeSpinDateAsNow and ClampTimeSpan keep it in sync.
		if(lastFreeSpinDate=="NULLDATE")
			lastFreeSpinDate = PlayerPrefs.GetString("LastFreeSpinDate",string.Empty);
		
		//edge case where no spin date has yet to be stored
		if (lastFreeSpinDate == string.Empty) {
			int totalSpins = int.Parse (totalSpinsString);
			// With at most one total spin recorded, no wait applies. Otherwise the clock starts
			// now and the full 10-minute wait is returned.
			if(totalSpins <= 1) {
				return  TimeSpan.Zero;
			} else {
				SetLastFreeSpinDateAsNow();
				return TimeSpan.FromMinutes(10); 		//Wheel not possible for 10 minutes
			}
		}
		
		//Otherwise Get time since Last Spin
		DateTime lastSpinTime;
		
		try {
			// The time is stored as decimal Windows file time (100 ns UTC ticks). A non-numeric
			// string restarts the cooldown from now.
			lastSpinTime = DateTime.FromFileTimeUtc(Convert.ToInt64(lastFreeSpinDate));
		} catch (FormatException ) {
			// last spin time is invalid
			SetLastFreeSpinDateAsNow();
			return TimeSpan.FromMinutes(10);
		}
		
		TimeSpan timePassed = ClampTimeSpan(getNowTime().Subtract(lastSpinTime));
		
		int totalSpinCount = int.Parse (totalSpinsString);
		
		return TimeSpan.FromMinutes(10) - timePassed;
	}
	
	/// <summary>
	/// If now is more than 1 s before the stored time, the stored time is reset to now and zero is
	/// returned, so the caller reports the full 10 minutes. For example, a stored time 5 minutes
	/// ahead gives -5 min, which triggers the reset and leaves 10 min remaining. Gaps down to -1 s
	/// pass through unchanged.
	/// </summary>
	private TimeSpan ClampTimeSpan(TimeSpan t)	 {
		if (t.TotalSeconds < -1) { 			//At least take 1 seconds into account
			string lastSpinTime = getNowTime().ToFileTimeUtc().ToString();
			PlayerPrefs.SetString("LastFreeSpinDate", lastSpinTime);
			PlayerPrefs.Save();
			lastFreeSpinDate = lastSpinTime;
			return TimeSpan.Zero;					//No Spinning going back
		}
		return t;
	}
	
	public void SetLastFreeSpinDateAsNow() {
		// TotalSpinsCount is kept as a string. It is incremented, and then now is stored as file
		// time in both prefs and the cache.
		int totalSpins = int.Parse(PlayerPrefs.GetString("TotalSpinsCount","0"));
		totalSpins++;
		PlayerPrefs.SetString("TotalSpinsCount",totalSpins+string.Empty);
		string lastSpinTime = getNowTime().ToFileTimeUtc().ToString();
		PlayerPrefs.SetString("LastFreeSpinDate", lastSpinTime);
		PlayerPrefs.Save();
		lastFreeSpinDate = lastSpinTime;
	}
	
	public DateTime getNowTime() {
		try {
			// Uses UnbiasedTime when it succeeds. Any exception falls back to the system UTC
			// clock.
			return UnbiasedTime.Instance.Now().ToUniversalTime();
		} catch {
			
		}
		return DateTime.UtcNow;
	}

	#region share

	public void CaptureScreen(UITexture photo) {
		// Captures first, then passes the file name and the target texture to WriteCapture.
		CaptureCam.Instance.Capture();
		
		CaptureCam.Instance.WriteCapture("Share.png", photo);
	}

	public void SharePhoto () {
		string path = string.Empty;
		string imagePath = System.IO.Path.Combine(Application.persistentDataPath,"Share.png");
	}
	#endregion
	#region vibrate

	public void HandheldVibrate() {
		// Plays a light haptic only when the Vibrate setting is on.
		if (Vibrate)
			MMVibrationManager.Haptic (HapticTypes.LightImpact);
	}

	#endregion

	#region 支付

	public void PurchaseVIP () {
		// Connects to the game service first when it is not connected, then requests the no-ads
		// purchase.
		if (!SDKManager.Instance.GameServerIsConnected()) {
			SDKManager.Instance.GameCenterConnect();
		}
		SDKManager.Instance.Purchase("com.jalvano.smashzombietown.noads",true,0);
	}
	
	public void PurchaseVIPOK(string iapId) {
		// Checks only the last three characters: an id ending in "vip" or "ads" sets the VIP flag
		// in prefs. Ids shorter than three characters make Substring throw.
		string idStr = iapId.Substring(iapId.Length - 3, 3);
		if (idStr.Equals("vip") || idStr.Equals("ads")) {
			PlayerPrefs.SetInt("meltavik_vip", 1);
			PlayerPrefs.Save();
		}
	}
	#endregion

}
