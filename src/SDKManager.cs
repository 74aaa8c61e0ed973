/*
 * Lazily created singleton that forwards ads, purchases, sharing, leaderboards and analytics to an
 * Android Java plugin object held in aJC. Most calls return early, or return false, when
 * DoAndroidSdk is off or aJC is still null, so calls made before InitSDK do nothing. Plugin
 * results arrive as string messages. The showAdsType and productKind values saved with the request
 * decide which game panel gets the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SDKManager : MonoBehaviour {

	public static bool DoAndroidSdk = true;
	public static bool Inited = false;
	private static SDKManager m_Instance = null;
	public static AndroidJavaObject aJC;
	/// <summary>
	/// Static so the later ad callback still knows which of the seven reward cases (0 to 6)
	/// requested the ad.
	/// </summary>
	public static int showAdsType;
	private int productKind;
	private string googleStoreUrl = "https://play.google.com/store/apps/details?id=com.jalvano.SmashZombieTown";

	/// <summary>
	/// When no instance exists yet, this builds a new GameObject and adds the component to it; its
	/// Start then runs InitSDK once.
	/// </summary>
	public static SDKManager Instance
	{
		get{
			if (null == m_Instance)
			{
				GameObject singleton = new GameObject("SDKManager");
				m_Instance = singleton.AddComponent<SDKManager>();
			}
			return m_Instance;
		}
	}

	void Start()
	{
		if (!Inited) {
			Debug.Log ("AndroidSdkManager Start()");
			InitSDK ();
		}
	}

	public void InitSDK()
	{
		// Inited is set before the early return, so Start skips InitSDK even when the plugin was
		// never created.
		Inited = true;

		if (!DoAndroidSdk || aJC != null) {
			return;
		}

		// The using blocks release the temporary Java references, while aJC is kept for all later
		// calls.
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				aJC = new AndroidJavaObject("com.meltavik.ghskyadslib.UnityPluginManager");
				aJC.Call("Initialize");
			}
		}
		Umeng.Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", "HaoYouKuaiBao");
		Umeng.Analytics.SetLogEnabled (false);
	}

///////////////////////////////////////////////////////// share /////////////
	public void DF_ShareWithPic(string msg, string url, string picPath) {
		if (!DoAndroidSdk || aJC == null) return;
		aJC.Call("DF_ShareWithPic", msg, url, picPath);
	}

	public void UmengGameEvent(string eventKey) {
		Umeng.Analytics.Event (eventKey);
	}

	public string GetUmengGameConfig(string key) {
		return null;
	}

	public void HideBanner() {
		// A stored VIP flag above 0 suppresses the banner and interstitial calls; ShowBanner and
		// ShowInterstitial repeat the same check.
		if (PlayerPrefs.GetInt ("meltavik_vip", 0) > 0)
			return;
		
		if (!DoAndroidSdk || aJC == null) {
			return;
		}
		Debug.Log("AndroidSdkManager HideBannerAds");
		aJC.Call("HideBannerAds");
	}

	public void ShowBanner() {
		if (PlayerPrefs.GetInt ("meltavik_vip", 0) > 0)
			return;
		
		if (!DoAndroidSdk || aJC == null) {
			return;
		}
		Debug.Log ("AndroidSdkManager ShowBannerAds");
		aJC.Call ("ShowBannerAds");
	}

	public void ShowInterstitial() {
		if (PlayerPrefs.GetInt ("meltavik_vip", 0) > 0)
			return;
		
		if (!DoAndroidSdk || aJC == null) {
			return;
		}
		Debug.Log("AndroidSdkManager ShowInterstitialAds");
		aJC.Call("ShowInterstitialAds");
	}

	/// <summary>
	/// Returns false whenever the plugin is absent, which makes PlayerCtrl skip its revive offer.
	/// </summary>
	public bool CanPlayVideoAd() {
		if (!DoAndroidSdk || aJC == null) {
			return false;
		}
		
		Debug.Log ("AndroidSdkManager CanPlayAd");
		return aJC.Call<bool> ("CanPlayAd");
	}

	public void PlayVideoAd(int type = 0) {
		// showAdsType is stored even when the plugin is absent, so callbacks are routed by the
		// last request made.
		showAdsType = type;
		if (!DoAndroidSdk || aJC == null) {
			return;
		}

		Debug.Log ("AndroidSdkManager PlayAd");
		aJC.Call ("PlayAd");
	}

	//Unity 用
	public void PlayAdCallback(string callback) {
		Debug.Log ("playAdCallback: " + callback + "====showAdsType====" + showAdsType);
		// Any answer other than exactly "success" counts as a failure. Only type 3, the revive,
		// reacts to a failure, by cancelling.
		if (callback.Equals ("success")) {
			if (showAdsType == 0) {
				GameManager.Instance.endPanel.PlayAdsGetCoinSuccess();
			} else if (showAdsType == 1) {
				GameManager.Instance.prizePanel.PlayAdsSuccess();
			} else if (showAdsType == 2) {
				GameManager.Instance.PlayAdsSuccess();
			} else if (showAdsType == 3) {
				GameManager.Instance.revivePanel.ReviveOK();
			} else if (showAdsType == 4) {
				GameManager.Instance.ballPanel.PlayAdsSuccess();
			} else if (showAdsType == 5) {
				GameManager.Instance.characterPanel.PlayAdsSuccess();
			} else if (showAdsType == 6) {
				GameManager.Instance.endPanel.PlayAdsGetKeySuccess();
			}
		} else {
			if (showAdsType == 3) {
				GameManager.Instance.revivePanel.ReviceCancel();
			}
		}
	}

	public void ResortProduct() {
		if (!DoAndroidSdk || aJC == null) return;
		aJC.Call("ResortProduct");
	}

	// UnitySendMessage carries one string: the owned product ids, comma-separated.
	protected void ResortProductCallBack(string owned) {
		// Empty entries are dropped, so an empty string gives an empty list and no restores.
		ResortProductCallBack(new List<string>(owned.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries)));
	}

	protected void ResortProductCallBack(List<string> product) {
		if (product.Count > 0) {
			Debug.Log("ResortProduct ok");

			foreach(string pid in product)
			{
				GameManager.Instance.characterPanel.RestoreOK(pid);
			}
		}
	}

	public void Purchase(string productKey, bool nonConsume, int kind = 0) {
		productKind = kind;
		if (!DoAndroidSdk || aJC == null) return;
		aJC.Call("Purchase", productKey, nonConsume);
	}

	// UnitySendMessage carries one string: "success|productId" or "fail|productId".
	protected void PurchaseCallBack(string answer) {
		// Everything after the first bar becomes the product id. An answer with no bar gives
		// IndexOf -1, so the whole string is used and the result is false.
		PurchaseCallBack(answer.StartsWith("success|"), answer.Substring(answer.IndexOf('|') + 1));
	}

	protected void PurchaseCallBack(bool result, object callback) {
		if (result) {
			// Ids containing vip or noad go to PurchaseVIPOK. For other ids, kind 1 only sets the
			// VIP flag, and any other kind unlocks the product on the character panel and also
			// sets the flag.
			if (callback.ToString().Contains("vip") || callback.ToString().Contains("noad")) {
				GameManager.Instance.PurchaseVIPOK(callback.ToString());
			} else if (productKind == 1){
				PlayerPrefs.SetInt ("meltavik_vip", 1);
				PlayerPrefs.Save();
			} else {
				GameManager.Instance.characterPanel.PurchaseOK(callback.ToString());
				PlayerPrefs.SetInt ("meltavik_vip", 1);
				PlayerPrefs.Save();
			}
		} else {
			
		}
	}

	public Hashtable GetAllProductPrice() {
		return null;
	}

	public bool GameServerIsConnected(){
		if (!DoAndroidSdk || aJC == null) return false;
		return aJC.Call<bool>("GameServerIsConnected");
	}

	public void GameCenterConnect(){
		if (!DoAndroidSdk || aJC == null) return;
		aJC.Call("GameCenterConnect");
	}

	public void GameCenterDisconnect(){
	}

	public void ShowLeaderboards(){
		if (!DoAndroidSdk || aJC == null) return;
		aJC.Call("ShowLeaderboards");
	}

	public void ShowLeaderboard(string leaderboardKey) {
	}

	public void SendLeaderboard(string leaderboardKey, int score) {
		if (!DoAndroidSdk || aJC == null) return;
		aJC.Call("SendLeaderboard", leaderboardKey, score);
	}
	
	public void ShowAchievements(){
	}

	public void UnlockAchievement(string achievementKey) {
	}

	public void RateGame() {
		Application.OpenURL (googleStoreUrl);
	}

	public void sendHelpToEmail() {
		if (!DoAndroidSdk || aJC == null) return;
		aJC.Call("sendHelpToEmail");
	}
}
