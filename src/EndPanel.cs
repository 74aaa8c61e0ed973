/*
 * Shows the end-of-run results. Show moves banners off-screen, replays the intro tweens, records
 * and submits the high score, starts three count-up coroutines for level progress, kills and
 * coins, then picks which banners and buttons appear. Level progress can raise PlayerLevel and
 * grant keys. The ad-reward callbacks add currency and stamp TimeLastAdFinished, which Hide
 * consults before showing an interstitial. The Btn handlers all call Hide first, then set
 * mLoadSceneType, then call GameReset.
 */
using ArabicSupport;
using System.Collections;
using UnityEngine;
using System.IO;

public class EndPanel : MonoBehaviour {
    public UITweener[] tweeners;
    public GameObject bannerAds;
    public GameObject bannerGift;
    public GameObject bannerPrize;
    public GameObject bannerRate;
    public GameObject buttonAds;
    public GameObject buttonPrize;
    public GameObject buttonRate;
    public GameObject buttonAdsKey;
    public GameObject buttonNewCar;
    public GameObject buttonNewBall;

    public UILabel scoreLabel;
    public UILabel highscoreLabel;
    public UILabel levelscoreLabel;

    public GameObject giftButton;
    public GameObject adsButton;
    public GameObject rateButton;

    public UILabel giftLable;
    public UILabel prizeLable;
    public UILabel adsLabel;
    public UILabel rateLabel;

    public UILabel killZombieLabel;
    public UILabel getCoinLabel;

    public UILabel preLevelLable;
    public UILabel curLevelLabel;
    public UILabel nextLevelLabel;

    public UITexture sharePhoto;
    public GameObject shareUI;

    /// <summary>
    /// Banner choices from the latest Show. UpdateAdsBanner reads showRate, so UpdateRateBanner
    /// must run first.
    /// </summary>
    bool showAds;
    bool showPrize;
    bool showGift;
    bool showRate;

	void Start () {
       
    }
	
	public void Show(bool showLevelAnim = false)
    {
        GameManager.Instance.SwitchOnGameLight(GameLightType.TypeGame);

        shareUI.SetActive(false);
        bannerAds.SetActive(false);
        bannerGift.SetActive(false);
        bannerPrize.SetActive(false);
        bannerRate.SetActive(false);

        // Parks each banner at x -1500 so its tween starts from the same off-screen spot each
        // time.
        bannerAds.transform.position = new Vector3(-1500, bannerAds.transform.position.y);
        bannerGift.transform.position = new Vector3(-1500, bannerGift.transform.position.y);
        bannerPrize.transform.position = new Vector3(-1500, bannerPrize.transform.position.y);
        bannerRate.transform.position = new Vector3(-1500, bannerRate.transform.position.y);

        gameObject.SetActive(true);

        // Reset rewinds each tween so the entry animation replays on every Show.
        for(int i = 0; i < tweeners.Length; i++)
        {
            tweeners[i].Reset();
            tweeners[i].enabled = true;
        }
        scoreLabel.text = GameManager.Score + string.Empty;

        //当前游戏记录
        if (GameManager.Score > GameManager.HighScore)
        {
            GameManager.HighScore = GameManager.Score;
            PlayerPrefs.SetInt("HighScore", GameManager.HighScore);
        }

        //发送排行榜数据
        SDKManager.Instance.SendLeaderboard("LEADERBOARD_ID_PLACEHOLDER", GameManager.HighScore);

        highscoreLabel.text = Language.Get("LABEL_TOP", true) + " " + GameManager.HighScore;

        // Coroutines started by name can be stopped by name, so a repeated Show cancels the
        // previous count-ups instead of running two at once.
        StopCoroutine("UpdateLevelProgressData");
        StartCoroutine("UpdateLevelProgressData", showLevelAnim);

        StopCoroutine("UpdateKillZombieThisPlay");
        StartCoroutine("UpdateKillZombieThisPlay", showLevelAnim);
        
        StopCoroutine("UpdateGetCoinThisPlay");
        StartCoroutine("UpdateGetCoinThisPlay", showLevelAnim);

        UpdateRateBanner();
        UpdateAdsBanner();
        UpdateGiftBanner();
        UpdatePrizeBanner();
        GameManager.Instance.SaveData();
    }

    /// <summary>
    /// With showAnim, the label counts up from 1 in steps at least 0.01 s of scaled time apart (50
    /// kills take 49 steps); totals of 1 or less skip the count. Either way, it ends on the exact
    /// total and replays its scale tween.
    /// </summary>
    IEnumerator UpdateKillZombieThisPlay(bool showAnim)
    {
            if (showAnim)
            {
                int shownKills = 1;
                while (shownKills < GameManager.KillZombieThisPlay)
                {
                    shownKills++;
                    killZombieLabel.text = "x" + shownKills;
                    yield return new WaitForSeconds(0.01f);
                }
            }
            killZombieLabel.text = "x" + GameManager.KillZombieThisPlay;
            killZombieLabel.transform.GetComponent<TweenScale>().Reset();
            killZombieLabel.transform.GetComponent<TweenScale>().enabled = true;
    }

    /// <summary>
    /// Same count-up as for kills, applied to coins collected this run.
    /// </summary>
    IEnumerator UpdateGetCoinThisPlay(bool showAnim)
    {
            if (showAnim)
            {
                int shownCoins = 1;
                while (shownCoins < GameManager.GetCoinThisPlay)
                {
                    shownCoins++;
                    getCoinLabel.text = "x" + shownCoins;
                    yield return new WaitForSeconds(0.01f);
                }
            }
            getCoinLabel.text = "x" + GameManager.GetCoinThisPlay;
            getCoinLabel.transform.GetComponent<TweenScale>().Reset();
            getCoinLabel.transform.GetComponent<TweenScale>().enabled = true;
    }

    IEnumerator UpdateLevelProgressData(bool showAnim)
    {
        // Level data is fetched before any level increase, so the target and reward are those of
        // the level just played.
        PlayerLevelConfigItem levelItem = GameManager.Instance.GetPlayerLevelData(GameManager.PlayerLevel);
        // Truncated percentage of the level target reached: a score of 750 against a target of
        // 1000 gives 75. Anything at or above 100 is capped.
        int levelPercent = (int)((float)GameManager.Score / levelItem.level_target * 100);
        if (levelPercent >= 100)
        {
            levelPercent = 100;
            // PlayerLevel advances only while below HighPlayerLevel. A named event is reported at
            // levels 5 and 58 and at every multiple of 10.
            if (GameManager.PlayerLevel < GameManager.HighPlayerLevel)
            {
                GameManager.PlayerLevel++;
                if (GameManager.PlayerLevel % 10 == 0)
                {
                    SDKManager.Instance.UmengGameEvent("PlayerLevel_" + GameManager.PlayerLevel.ToString("000"));
                }
                if (GameManager.PlayerLevel == 5)
                {
                    SDKManager.Instance.UmengGameEvent("PlayerLevel_" + GameManager.PlayerLevel.ToString("000"));
                }
                if (GameManager.PlayerLevel == 58)
                {
                    SDKManager.Instance.UmengGameEvent("PlayerLevel_" + GameManager.PlayerLevel.ToString("000"));
                }
            }
        }

        preLevelLable.text = string.Empty + (GameManager.PlayerLevel - 1);
        curLevelLabel.text = string.Empty + GameManager.PlayerLevel;
        nextLevelLabel.text = string.Empty + (GameManager.PlayerLevel + 1);

        // Counts from 1 up to the percent in real-time steps, so a zero timeScale does not stall
        // it.
        if (showAnim)
        {
            int shownPercent = 1;
            SoundManager.Instance.PlaySoundByType(GameSoundType.LevelProgress);
            while (shownPercent < levelPercent)
            {
                shownPercent++;
                levelscoreLabel.text = string.Format(Language.Get("LABEL_LEVEL_COMPLETE", true), shownPercent);
                yield return new WaitForSecondsRealtime(0.01f);
            }
        }
        levelscoreLabel.text = string.Format(Language.Get("LABEL_LEVEL_COMPLETE", true), levelPercent);
        levelscoreLabel.GetComponent<TweenScale>().Reset();
        levelscoreLabel.GetComponent<TweenScale>().enabled = true;
        // level_addcoin is added as keys whenever the target is reached, even when PlayerLevel
        // could not advance.
        if (levelPercent >= 100)
        {
            SoundManager.Instance.PlaySoundByType(GameSoundType.LevelUp);

            GameManager.Instance.UpdateKey(levelItem.level_addcoin);
        }
    }

    void UpdateRateBanner()
    {
        // Both branches set showRate to false, so the rate button stays hidden.
        if (PlayerPrefs.GetInt("appraise",0) == 0 && Random.Range(0, 10) < 3 && GameManager.Instance.GetUnlockCharacterNum() < 3)
        {
            showRate = false;
        }
        else
        {
            showRate = false;
        }
        buttonRate.SetActive(showRate);
        // Random.Range(0, 10) yields 0 to 9, so the new-car and new-ball buttons each appear half
        // the time.
        if(Random.Range(0,10) < 5)
        {
            buttonNewCar.SetActive(true);
            buttonNewBall.SetActive(false);
        }
        else
        {
            buttonNewCar.SetActive(false);
            buttonNewBall.SetActive(true);
        }
    }

    void UpdateAdsBanner()
    {
        // With showRate false, the ad button is enabled.
        if (!showRate)
        {
            showAds = true;
            adsButton.SetActive(true);
        }
        else
        {
            showAds = false;
        }
        buttonAds.SetActive(showAds);
    }
    void UpdateGiftBanner()
    {
        System.TimeSpan wait = GameManager.Instance.GetTimeToNextSpin();
        bool giftReady = true;
        string giftText = string.Empty;
        if (wait.TotalSeconds > 0)
        {
            giftReady = false;
            // Adding a minute rounds the display up: 1 h 29 m 30 s remaining shows as 1 H 30 M.
            wait += System.TimeSpan.FromMinutes(1); 
            if (wait.Hours > 0)
            {
                giftText = string.Format("FREE GIFT IN TIME {0} H {1} M", wait.Hours, wait.Minutes);
            }
            else
            {
                giftText = string.Format("FREE GIFT IN TIME {0} M", wait.Minutes);
            }
            // While waiting, the banner appears when Random.Range(0, 5) returns 0, 1 or 2, three
            // chances in five. A ready gift always shows it.
            if (Random.Range(0, 5) < 3)
            {
                showGift = true;
            }
            else
            {
                showGift = false;
            }
        }
        else 
        {
            giftReady = true;
            giftText = "Free Gift";
            showGift = true;
        }
        giftButton.SetActive(giftReady);
        giftLable.text = giftText;

        if (showGift)
        {
            bannerGift.GetComponent<TweenPosition>().Reset();
            bannerGift.GetComponent<TweenPosition>().enabled = true;
            bannerGift.SetActive(true);
        }
    }

    void UpdatePrizeBanner()
    {
        // Coins at or above mGachaGold show the prize button; otherwise the ad-for-key button
        // takes its place.
        if (GameManager.Coin >= GameManager.mGachaGold)
        {
            showPrize = true;
        }
        else
        {
            showPrize = false;
        }
        buttonPrize.SetActive(showPrize);
        buttonAdsKey.SetActive(!showPrize);
    }

    void BannerAnimFinish()
    {
        SoundManager.Instance.PlaySoundByType(GameSoundType.UIBanner);
    }

    bool CanPlayAds()
    {
        return SDKManager.Instance.CanPlayVideoAd();
    }

    public void ButtonGacha()
    {
        Hide();
        GameManager.Instance.prizePanel.Show();
    }

    public void ButtonGift()
    {
        Hide();
        GameManager.Instance.giftPanel.Show();
    }

    public void ButtonAdsGetCoin()
    {
        SDKManager.Instance.UmengGameEvent("EarnCoinInEndPanel");
        SDKManager.Instance.PlayVideoAd(0);
    }
    /// <summary>
    /// Grants 200 coins, hides the ad button and stamps TimeLastAdFinished, so Hide waits
    /// MinTimeToAllowNewAd before the next interstitial.
    /// </summary>
    public void PlayAdsGetCoinSuccess()
    {
        GameManager.Instance.UpdateCoin(200);
        adsLabel.text = "Earn " + 200;
        adsButton.SetActive(false);
        GameManager.Instance.SaveData();
        GameManager.TimeLastAdFinished = Time.time;
    }

    public void ButtonAdsGetKey()
    {
        SDKManager.Instance.UmengGameEvent("EarnCoinInEndPanel");
        SDKManager.Instance.PlayVideoAd(6);
    }
    /// <summary>
    /// Same as the coin reward, but grants 2 keys.
    /// </summary>
    public void PlayAdsGetKeySuccess()
    {
        GameManager.Instance.UpdateKey(2);
        adsLabel.text = "Earn " + 2;
        adsButton.SetActive(false);
        GameManager.Instance.SaveData();
        GameManager.TimeLastAdFinished = Time.time;
    }

    /// <summary>
    /// Sets the "appraise" preference that UpdateRateBanner reads.
    /// </summary>
    public void BtnRate()
    {
        SDKManager.Instance.RateGame();
        rateButton.SetActive(false);
        PlayerPrefs.SetInt("appraise", 1);
        PlayerPrefs.Save();
    }

    //关闭结算UI
    public void Hide()
    {
        gameObject.SetActive(false);
        // An interstitial needs more than two games played, no revive this run, and
        // MinTimeToAllowNewAd elapsed since the last ad.
        if (GameManager.GameTimes > 2 && !GameManager.Instance.hasRevive && Time.time >= GameManager.TimeLastAdFinished + GameManager.MinTimeToAllowNewAd)
        {
            SDKManager.Instance.ShowInterstitial();
            //设定上次广告播放结束时间
            GameManager.TimeLastAdFinished = Time.time;
        }
    }

    /// <summary>
    /// Replay reloads with TypeRefresh; the Home, NewCar and NewBall handlers differ only in the
    /// load type.
    /// </summary>
    public void BtnGameReplay()
    {
        Hide();
        GameManager.mLoadSceneType = LoadSceneType.TypeRefresh;
        GameManager.Instance.GameReset();
    }
    public void BtnGameHome()
    {
        Hide();
        GameManager.mLoadSceneType = LoadSceneType.TypeHome;
        GameManager.Instance.GameReset();
    }
    public void BtnNewCar()
    {
        Hide();
        GameManager.mLoadSceneType = LoadSceneType.TypeNewCar;
        GameManager.Instance.GameReset();
    }
    public void BtnNewBall()
    {
        Hide();
        GameManager.mLoadSceneType = LoadSceneType.TypeNewBall;
        GameManager.Instance.GameReset();
    }
    public void BtnGameRank()
    {
        if (!SDKManager.Instance.GameServerIsConnected())
        {
            SDKManager.Instance.GameCenterConnect();
        }
        SDKManager.Instance.ShowLeaderboards();
    }
    /// <summary>
    /// Shares a message containing the high score, along with the store page address and an icon
    /// path under persistentDataPath.
    /// </summary>
    public void BtnGameShare()
    {
        string storeUrl = "https://play.google.com/store/apps/details?id=com.jalvano.SmashZombieTown";
        string iconPath = Path.Combine(Application.persistentDataPath, "Icon.png");
        SDKManager.Instance.DF_ShareWithPic("Smash Zombie Town! Top is " + GameManager.HighScore, storeUrl, iconPath);
    }
    /// <summary>
    /// Waits 1.2 s of scaled time, then shows shareUI, which Show hides.
    /// </summary>
    public IEnumerator ShowShareUI()
    {
        yield return new WaitForSeconds(1.2f);
        shareUI.SetActive(true);
    }
}
