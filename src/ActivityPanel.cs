/*
 * Shows a kill-count progress bar toward milestone rewards: the fraction KillZombieNum /
 * ActivityKillMaxNum is drawn on a slider, with each milestone tagged along it. The fraction last
 * shown is kept in PlayerPrefs. Start draws the bar from that value, and each Show animates from
 * it up to the current count and then stores the new value. ActivityNeedShow checks the same
 * stored value to tell whether the bar has moved enough to be worth opening. After the animation,
 * if the next unclaimed milestone has been reached, a reward tip appears through the game tip
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivityPanel : MonoBehaviour
{
    public UISlider killZombieProgress;
    public UILabel allKillNum;
    public GameObject[] tagAnchors;
    public UILabel[] bounsNumLabels;
    public UILabel[] killNumLabels;

    public GameObject[] getBounsTags;

    /// <summary>
    /// The bar runs from local x -340 to +340, and milestone tags are placed by their share of
    /// ActivityKillMaxNum along these 680 units.
    /// </summary>
    private float initPosX = -340;
    private float progressLength = 680;

    private float LastShowKillValue
    {
        get
        {
            return PlayerPrefs.GetFloat("LastShowKillValue", 0);
        }
        set
        {
            PlayerPrefs.SetFloat("LastShowKillValue", value);
            PlayerPrefs.Save();
        }
    }

    private void Start()
    {
        InitUI();
    }

    public void Show(bool direct = false)
    {
        gameObject.SetActive(true);
        UpdateUI();
    }

    public void Hide(bool direct = false)
    {
        gameObject.SetActive(false);
    }

    private void InitUI()
    {
        killZombieProgress.sliderValue = LastShowKillValue;
        allKillNum.text = (int)(GameManager.ActivityKillMaxNum * LastShowKillValue) + "";
        for (int i = 0; i < tagAnchors.Length; i++)
        {
            // Example: milestone 250 of a maximum 1000 gives x = -340 + 680 × 0.25 = -170.
            tagAnchors[i].transform.localPosition = new Vector3(initPosX + progressLength * (GameManager.ActivityProgressNum[i] / GameManager.ActivityKillMaxNum), 0, 0);
            killNumLabels[i].text = string.Empty + GameManager.ActivityProgressNum[i];
            bounsNumLabels[i].text = string.Empty + GameManager.ActivityProgressBouns[i];
            if (i == tagAnchors.Length - 1)
            {
                tagAnchors[i].transform.localPosition -= new Vector3(12, 0, 0);
            }
            // Milestones with an index below ActivityGetTimes count as already claimed and show
            // their marker.
            if (i < GameManager.ActivityGetTimes)
            {
                getBounsTags[i].SetActive(true);
            }
            else
            {
                getBounsTags[i].SetActive(false);
            }
        }
    }

    public bool ActivityNeedShow()
    {
        float progress = GameManager.KillZombieNum / GameManager.ActivityKillMaxNum;
        // Needs a gain of more than 0.01: with 0.25 stored, progress 0.262 returns true and 0.255
        // returns false.
        if (progress > LastShowKillValue + 0.01)
        {
            return true;
        }
        return false;
    }

    private void UpdateUI()
    {
        for (int i = 0; i < tagAnchors.Length; i++)
        {
            if (i < GameManager.ActivityGetTimes)
            {
                getBounsTags[i].SetActive(true);
            }
            else
            {
                getBounsTags[i].SetActive(false);
            }
        }

        // Stopping by name only affects coroutines started by name, so the string form of
        // StartCoroutine is used here; reopening the panel restarts the animation instead of
        // running two at once.
        StopCoroutine("UpdateKillZombieProgress");
        StartCoroutine("UpdateKillZombieProgress", true);
    }

    IEnumerator UpdateKillZombieProgress(bool showAnim)
    {
        // Runs only while unclaimed milestones remain, which keeps ActivityGetTimes a valid index
        // into the milestone arrays below.
        if (GameManager.ActivityGetTimes < GameManager.ActivityProgressNum.Length)
        {
            float targetValue = GameManager.KillZombieNum / GameManager.ActivityKillMaxNum;
            if (targetValue > LastShowKillValue)
            {
                float shownValue = LastShowKillValue;
                while (shownValue < targetValue)
                {
                    // Advances 0.001 per step with a wait of at least 0.01 s, so going from 0.2 to
                    // 0.3 takes 100 steps, about one second or more.
                    shownValue += 0.001f;
                    killZombieProgress.sliderValue = shownValue;
                    allKillNum.text = (int)(GameManager.ActivityKillMaxNum * shownValue) + "";
                    yield return new WaitForSeconds(0.01f);
                }
            }

            killZombieProgress.sliderValue = targetValue;
            LastShowKillValue = targetValue;
            allKillNum.text = GameManager.KillZombieNum + "";
            Debug.Log("========" + GameManager.KillZombieNum + "+++++++" + GameManager.ActivityProgressNum[GameManager.ActivityGetTimes]);
            if (GameManager.KillZombieNum >= GameManager.ActivityProgressNum[GameManager.ActivityGetTimes])
            {
                // The reward kind follows its amount: above 100 is coins, above 1 up to 100 is
                // keys, and anything else is a car.
                if (GameManager.ActivityProgressBouns[GameManager.ActivityGetTimes] > 100)
                {
                    GameManager.Instance.gameTipPanel.ShowCoinBouns(GameManager.ActivityProgressBouns[GameManager.ActivityGetTimes]);
                }
                else if (GameManager.ActivityProgressBouns[GameManager.ActivityGetTimes] > 1)
                {
                    GameManager.Instance.gameTipPanel.ShowKeyBouns(GameManager.ActivityProgressBouns[GameManager.ActivityGetTimes]);
                }
                else
                {
                    GameManager.Instance.gameTipPanel.ShowCarBouns(GameManager.ActivityProgressBouns[GameManager.ActivityGetTimes]);
                }
            }
        }
    }

    public void ButtonClose()
    {
        Hide();
    }
}
