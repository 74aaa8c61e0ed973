/*
 * Hides its GameObject a set delay after each enable; re-enabling restarts the countdown.
 */
using UnityEngine;

public class DisableSelf : MonoBehaviour
{
	//禁用的延迟时间
	public float delay = 1.5f;
    private void OnEnable()
    {
        CancelInvoke("DisableGameObj");
        Invoke("DisableGameObj", delay);
    }

    void DisableGameObj()
	{
		gameObject.SetActive(false);
	}
}
