/*
 * Panel for Everyplay screen recording: it toggles recording and the face camera, and opens the
 * feed and the sharing dialog. Recording state lives in static fields, so it outlives the panel
 * being closed and reopened, and Show reapplies it to the record sprite and share button.
 */
using UnityEngine;

public class EveryPlayPanel : MonoBehaviour {
    /// <summary>
    /// Set once a recording has been stopped; nothing here clears it.
    /// </summary>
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
        // Sprite "ButtonIcons_36" marks recording in progress; "ButtonIcons_35" marks idle.
        record.spriteName = isRecord ? "ButtonIcons_36" : "ButtonIcons_35";
    }
    /// <summary>
    /// Closing always returns to the menu panel.
    /// </summary>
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
        // Stopping leaves a recording that the share button offers.
        if (isRecord)
        {
            Everyplay.StopRecording();
            hasRecord = true;
        }
        else
        {
            Everyplay.StartRecording();
        }
        isRecord = !isRecord;
        record.spriteName = isRecord ? "ButtonIcons_36" : "ButtonIcons_35";
        buttonRecordShare.SetActive(hasRecord);
    }
    void ButtonEPEverplayFeed()
    {
        Everyplay.Show();
    }
    void ButtonEPFace()
    {
        if (Everyplay.FaceCamIsSessionRunning())
        {
            Everyplay.FaceCamStopSession();
        }
        else
        {
            Everyplay.FaceCamStartSession();
        }
    }
    void ButtonEPShare()
    {
        Everyplay.ShowSharingModal();
    }
}
