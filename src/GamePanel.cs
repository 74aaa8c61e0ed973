/*
 * Drives the in-game HUD: the blue and power bars, the score label, the badge row, the
 * player-level progress bar and the floating "+n" labels. Each score update sets the label, badges
 * and progress as a fraction of the current level's level_target. Once the score reaches that
 * target, time slows to 0.2, winBack fades in, and a delayed GameOver restores time and reports
 * the win to GameManager. Show must run before score updates, because it fills the level labels
 * and resets progress to zero.
 */
using UnityEngine;
using DG.Tweening;

public class GamePanel : MonoBehaviour {


	public UISlider mBloodBar;//蓝量条
	public UISlider mPowerBar;//体力条
	public UILabel  mScoreLabel;//分数

	public GameObject mBloodBarIcon;//蓝量条图标动画
	public GameObject mPowerBarIcon;//体力条图标动画

	public UILabel currentLevel;
	public UILabel nextLevel;
	public UILabel addPoint;
	public UILabel addPointPlayer;
	public UISlider levelProgress;

	public GameObject bloodBack;
	public GameObject winBack;

	public GameTips gameTips;
	public GameObject tutorialObj;
	public GameObject[] mBadges;

	/// <summary>
	/// Ascending score thresholds; entry i lights mBadges[i].
	/// </summary>
	private int[] badgeScores = new int[7]{15, 45, 100, 160, 260, 400, 680};

	// Use this for initialization
	void Start () {
		init ();

	}

	/// <summary>
	/// Bars start full only when a player exists.
	/// </summary>
	private void init(){
		if (GameManager.Instance.mPlayer != null) {
			mBloodBar.sliderValue = 1f;
			mPowerBar.sliderValue = 1f;
		}
	}

	private void InitPlayerLevelProgress(){
		levelProgress.sliderValue = 0f;
		currentLevel.text = GameManager.PlayerLevel + string.Empty;
		nextLevel.text = (GameManager.PlayerLevel + 1) + string.Empty;
	}

	public void ShowGameTips(int kill = 0){
		gameTips.ShowTips(kill);
	}

	/// <summary>
	/// Restarts the position and alpha tweens so each gain replays the float-up from the start.
	/// Zero or negative gains are ignored, and gains of 3 or more also show the game tips with a
	/// kill count of 0.
	/// </summary>
	public void UpdatePlayerLevelAddScore(int addScore){
		if (addScore <= 0) {
			return;
		}
		addPoint.text = "+" + addScore;
		addPoint.gameObject.GetComponent<TweenPosition>().enabled = true;
		addPoint.gameObject.GetComponent<TweenPosition>().Reset();
		addPoint.gameObject.GetComponent<TweenAlpha>().enabled = true;
		addPoint.gameObject.GetComponent<TweenAlpha>().Reset();
		if (addScore >= 3)
		{
			ShowGameTips();
		}
	}

	public void UpdatePlayerBlood(int addBlood){
		if (addBlood < 1) {
			return;
		}
		addPointPlayer.text = "+" + addBlood;
		addPointPlayer.gameObject.GetComponent<TweenPosition>().enabled = true;
		addPointPlayer.gameObject.GetComponent<TweenPosition>().Reset();
		addPointPlayer.gameObject.GetComponent<TweenAlpha>().enabled = true;
		addPointPlayer.gameObject.GetComponent<TweenAlpha>().Reset();
	}

	/// <summary>
	/// The cast makes this a fraction rather than integer division, e.g. score 30 with level_target
	/// 120 gives 0.25.
	/// </summary>
	private void UpdatePlayerLevelProgress(int score){
		levelProgress.sliderValue = score / (float)GameManager.Instance.GetPlayerLevelData(GameManager.PlayerLevel).level_target;
	}

	/// <summary>
	/// Clears every badge, then lights them in order until the first unmet threshold. For example,
	/// score 120 lights badges 0, 1 and 2 (15, 45, 100) and stops at 160.
	/// </summary>
	private void UpdateBadges(int score){
		for (int i = 0; i < mBadges.Length; i++) {
			mBadges [i].SetActive (false);
		}
		for (int i = 0; i < badgeScores.Length; i++) {
			if(score >= badgeScores[i]){
				mBadges [i].SetActive (true);
			} else {
				break;
			}
		}
	}

	/// <summary>
	/// 更新分数的显示
	/// </summary>
	/// <param name="score">Score.</param>
	public void UpdateScoreLable(int score){
		mScoreLabel.text = string.Empty + score;
		UpdateBadges(score);
		UpdatePlayerLevelProgress(score);
		if (score >= GameManager.Instance.GetPlayerLevelData (GameManager.PlayerLevel).level_target) {
			Time.timeScale = 0.2f;
			// Guard so that later score updates don't restart the fade or end the game again.
			if (!winBack.activeSelf) {
				winBack.SetActive (true);
				winBack.GetComponent<TweenAlpha>().enabled = true;
				winBack.GetComponent<TweenAlpha>().Reset();
				// Invoke delays run on scaled time, so at timeScale 0.2 this 0.3 s wait lasts
				// about 1.5 real seconds.
				Invoke ("GameOver", 0.3f);
			}
		}
	}

	private void GameOver(){
		// The time scale must be restored here, or the slow motion set when the target was reached
		// would carry into the next screen.
		Time.timeScale = 1;
		winBack.SetActive (false);
		GameManager.Instance.GameOver (true);
	}

	/// <summary>
	/// 更新蓝条显示
	/// </summary>
	/// <param name="value">Value.</param>
	public void UpdateBloodBar(float value, bool anim = false){
		mBloodBar.sliderValue = value;
		// The alarm and warning backdrop appear only while value is strictly between 0 and 0.1
		// during GameRun. An empty bar (0), or any other game state, switches them off.
		if (value < 0.1f && value > 0 & GameManager.Instance.mGameState == GameState.GameRun) {
			GameManager.Instance.alertSound.SetActive (true);
			bloodBack.SetActive (true);
		} else {
			GameManager.Instance.alertSound.SetActive (false);
			bloodBack.SetActive (false);
		}
		if (anim) {
			mBloodBarIcon.GetComponent<TweenScale> ().Reset();
			mBloodBarIcon.GetComponent<TweenScale> ().enabled = true;
		}
	}
	/// <summary>
	/// 更新体力条显示
	/// </summary>
	/// <param name="value">Value.</param>
	public void UpdatePowerBar(float value, bool anim = false){
		mPowerBar.sliderValue = value;
		if (anim) {
			mPowerBarIcon.GetComponent<TweenScale> ().Reset();
			mPowerBarIcon.GetComponent<TweenScale> ().enabled = true;
		} 
	}

	public void Show(){
		this.gameObject.SetActive (true);
		GameManager.Instance.SwitchOnGameLight(GameLightType.TypeGame);
		InitPlayerLevelProgress ();
		// The tutorial shows until the "Tutorial" preference is at least 1; nothing in this class
		// sets it.
		if (PlayerPrefs.GetInt ("Tutorial", 0) < 1) {
			tutorialObj.SetActive (true);
		} else {
			tutorialObj.SetActive (false);
		}
	}

	public void Hide(){
		this.gameObject.SetActive (false);
	}

	public void BtnGamePause(){
		GameManager.Instance.pausePanel.Show ();
	}
}
