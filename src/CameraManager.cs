using UnityEngine;

/// <summary>
/// Keeps exactly one camera view active. Each view's camera is tagged MainCamera and carries the
/// AudioListener, so Camera.main is always the view on screen.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static CameraManager Instance;

	public GameObject cameraMenu;
	public GameObject cameraChar;
	public GameObject cameraBall;
	public GameObject cameraGacha;
	public GameObject cameraGame;

	void Awake()
	{
		Instance = this;
		// The scene opens on the menu; a reload into a garage or a run switches 0.3 s later.
		ChangeToCameraMenu();
	}

	public void ChangeToCameraMenu()
	{
		ShowOnly(cameraMenu);
	}

	public void ChangeToCameraChar()
	{
		ShowOnly(cameraChar);
	}

	public void ChangeToCameraBall()
	{
		ShowOnly(cameraBall);
	}

	public void ChangeToCameraGacha()
	{
		ShowOnly(cameraGacha);
	}

	public void ChangeToCameraGame()
	{
		ShowOnly(cameraGame);
	}

	private void ShowOnly(GameObject view)
	{
		// The others go off first, so two listeners are never active together.
		GameObject[] lViews = { cameraMenu, cameraChar, cameraBall, cameraGacha, cameraGame };
		foreach (GameObject lView in lViews)
		{
			if (lView != null && lView != view)
				lView.SetActive(false);
		}

		if (view != null)
			view.SetActive(true);
	}
}
