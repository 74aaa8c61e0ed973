/*
 * Two-step tutorial: the first press swaps step one for step two, the second hides everything and
 * records completion in PlayerPrefs.
 */
using UnityEngine;

public class TutorialButton : MonoBehaviour
{
	/// <summary>
	/// Static, so every TutorialButton shares the same progress.
	/// </summary>
	static int tutorial = 0;

	public GameObject tutorialObj;

	public GameObject tutorialStep1;
	public GameObject tutorialStep2;

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			if (tutorial == 0)
			{
				tutorialStep1.SetActive(false);
				tutorialStep2.SetActive(true);
				tutorial++;
			}
			else if (tutorial == 1)
			{
				tutorialObj.SetActive(false);
				tutorialStep1.SetActive(false);
				tutorialStep2.SetActive(false);
				PlayerPrefs.SetInt("Tutorial", 1);
				PlayerPrefs.Save();
			}
		}
	}
}
