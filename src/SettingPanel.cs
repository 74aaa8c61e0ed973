/*
 * Settings screen that toggles sound, battery saving and vibration, each stored in PlayerPrefs
 * under its own key and saved at once, and updates the matching icon. Show reads the current flags
 * to pick the sprites; Hide returns to the menu panel. The other buttons hand off to SDKManager or
 * GameManager for restore, mail and ad removal, or open web pages.
 */
using UnityEngine;

public class SettingPanel : MonoBehaviour
{
	public UISprite SoundIcon;
	public UISprite Batterybg;
	public UISprite VibrateIcon;
	// Use this for initialization
	void Start ()
	{
		
	}

	public void Show()
	{
		gameObject.SetActive(true);
		// Sprite names follow the stored flags, the same choice the toggle buttons make.
		SoundIcon.spriteName = GameManager.SoundOff ? "jingyin" : "sound";
		Batterybg.spriteName = GameManager.BatterySave ? "button_hs_01_small" : "button_zs_01_small";
		VibrateIcon.spriteName = GameManager.Vibrate ? "zd" : "gbzd";
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		GameManager.Instance.menuPanel.Show();
	}

	private void ButtonLanguage()
	{
		// Switches between English and Chinese; the panels shown next read the new language.
		bool chinese = Language.CurrentLanguage() == LanguageCode.ZH || Language.CurrentLanguage() == LanguageCode.ZH_CN;
		Language.SwitchLanguage(chinese ? LanguageCode.EN : LanguageCode.ZH_CN);
	}

	private void ButtonSound()
	{
		GameManager.SoundOff = !GameManager.SoundOff;
		PlayerPrefs.SetInt("SoundOff", GameManager.SoundOff? 1: 0);
		PlayerPrefs.Save();
		// Sound off both disables the main camera's AudioListener and sets global volume to 0;
		// turning it on restores both.
		if (!GameManager.SoundOff)
		{
			Camera.main.GetComponent<AudioListener>().enabled = true;
			AudioListener.volume = 1;
		}
		else
		{
			Camera.main.GetComponent<AudioListener>().enabled = false;
			AudioListener.volume = 0;
		}
		SoundIcon.spriteName = GameManager.SoundOff ? "jingyin" : "sound";
	}

	private void ButtonBattery()
	{
		GameManager.BatterySave = !GameManager.BatterySave;
		PlayerPrefs.SetInt("BatterySave", GameManager.BatterySave ? 1 : 0);
		PlayerPrefs.Save();
		Batterybg.spriteName = GameManager.BatterySave ? "button_hs_01_small" : "button_zs_01_small";
		// Battery saving caps the frame rate at 30 instead of 60.
		Application.targetFrameRate = GameManager.BatterySave ? 30 : 60;
	}

	private void ButtonRestore()
	{
        // Connects to the game service first if needed, then calls ResortProduct.
        if (!SDKManager.Instance.GameServerIsConnected())
        {
            SDKManager.Instance.GameCenterConnect();
        }

        SDKManager.Instance.ResortProduct();
        
        
    }

	private void ButtonMail()
	{
		SDKManager.Instance.sendHelpToEmail();
	}

	private void ButtonVibrate()
	{
		GameManager.Vibrate = !GameManager.Vibrate;
		PlayerPrefs.SetInt("Vibrate", GameManager.Vibrate ? 1 : 0);
		PlayerPrefs.Save();
		VibrateIcon.spriteName = GameManager.Vibrate ? "zd" : "gbzd";
	}

	private void ButtonRemoveAds()
    {
        GameManager.Instance.PurchaseVIP();
    }

    public void BtnTermsOfService()
    {
        Application.OpenURL("https://static.publisher.example/privacy/intel/pcgame/tos.html");
    }

    public void BtnPrivacyPolicy()
    {
        Application.OpenURL("https://static.publisher.example/privacy/intel/pcgame/privacy.html");
    }

    private void ButtonClose()
	{
		Hide();
	}
}
