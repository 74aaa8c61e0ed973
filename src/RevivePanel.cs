/*
 * Counts down a revive offer: Show starts ShowProgress, which lowers the slider by 0.02 every 0.1
 * s, so from 1 it ends the game after about 5 s. While a revive ad is pending the countdown
 * pauses; ReviveOK and ReviceCancel close the panel and pass the result to GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RevivePanel : MonoBehaviour
{
	public UISlider reviveSlider;

    /// <summary>
    /// Set while the revive ad plays; it freezes the slider, not the loop.
    /// </summary>
    private bool isReviving = false;

    // Use this for initialization
    void Start ()
	{
		
	}

	public void Show()
	{
		gameObject.SetActive(true);
		StartCoroutine(ShowProgress());
	}

	private void OnDisable()
	{
		GameManager.Instance.isReviveShow = false;
		StopCoroutine(ShowProgress());
	}

	private void BtnRevive()
    {
        SDKManager.Instance.UmengGameEvent("PlayAdsToRevive");
        SDKManager.Instance.PlayVideoAd(3);
        isReviving = true;
    }

	private void BtnSkip()
    {
        StopCoroutine(ShowProgress());
        gameObject.SetActive(false);
        isReviving = false;
        GameManager.Instance.GameOver(false);
    }

    // revive ok
    public void ReviveOK()
    {
        isReviving = false;
        gameObject.SetActive(false);
        GameManager.Instance.ReviveOK();
    }

    public void ReviceCancel()
    {
        isReviving = false;
        StopCoroutine(ShowProgress());
        gameObject.SetActive(false);
        GameManager.Instance.ReviveCancel();
    }

    private IEnumerator ShowProgress()
	{
		reviveSlider.sliderValue = 1;
		while (reviveSlider.sliderValue > 0)
		{
            if (!isReviving)
            {
                reviveSlider.sliderValue -= 0.02f;
            }
			yield return new WaitForSeconds(0.1f);
		}
		// Reaching zero ends the game the same way as the skip button.
		gameObject.SetActive(false);
		GameManager.Instance.GameOver(false);
	}

}
