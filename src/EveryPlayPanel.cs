using UnityEngine;

public class EveryPlayPanel : MonoBehaviour {
    public static bool hasRecord = false;
    public static bool isRecord = false;
    public GameObject buttonFaceCam;
    public GameObject buttonRecordShare;
    public UISprite record;
	void Start () {
        
    }
    public void Show()
    {
        gameObject.SetActive(true);
        buttonRecordShare.SetActive(hasRecord);
        record.spriteName = isRecord ? "ButtonIcons_36" : "ButtonIcons_35";
    }
    public void Hide()
    {
        gameObject.SetActive(false);
        GameManager.Instance.menuPanel.Show();
    }
    void ButtonClose()
    {
        Hide();
    }
    void ButtonEPRecordStartStop()
    {
       
    }
    void ButtonEPEverplayFeed()
    {
    }
    void ButtonEPFace()
    {
    }
    void ButtonEPShare()
    {
    }
}
