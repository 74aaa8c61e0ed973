/*
 * Forwards press and release of this button to the player's left or right turn.
 */
using UnityEngine;

public class TrunBt : MonoBehaviour
{
	public bool isLeft = false;

	private void OnPress(bool isDown)
	{
		if (isLeft)
		{
			GameManager.Instance.GetPlayerCtrl().TurnLeft(isDown);
		}
		else
		{
			GameManager.Instance.GetPlayerCtrl().TurnRight(isDown);
		}

	}
}
