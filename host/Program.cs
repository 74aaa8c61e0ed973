// The start: lays out the scene "game", then steps frames of 1/60 s until the game asks to quit.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	// Ten minutes of frames: a safety cap in case the game never asks to quit.
	const int MaxFrames = 60 * 60 * 10;

	public static int Main(string[] args)
	{
		// Saved progress lives in the persistent folder; GAME_DATA overrides the default.
		string dataPath = Environment.GetEnvironmentVariable("GAME_DATA");
		if (string.IsNullOrEmpty(dataPath))
			dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "arcade-game");

		// The player makes the folder on first start; the game lists and writes files in it from its first Awake.
		Directory.CreateDirectory(dataPath);
		Engine.Reset(dataPath);
		Engine.RegisterScene("game", GameScene.Build);
		Engine.LoadSceneNow("game");

		// As in Unity, a quit asked for while the scene wakes takes effect once that frame is done.
		int frames = 0;
		do
		{
			Engine.Step();
			frames++;
		}
		while (!Engine.QuitRequested && frames < MaxFrames);

		GameManager gm = GameManager.Instance;
		if (gm != null)
			Console.WriteLine("State at the end: menu shown {0}, car {1} with ball {2}, coins {3}, keys {4}, tiles laid {5} (the game lays them 0.1 s after waking).",
				gm.menuPanel.gameObject.activeInHierarchy, GameManager.mCurrentCharId, GameManager.mCurrentBallId, GameManager.Coin, GameManager.Key,
				UnityEngine.Object.FindObjectsOfType<PlaneCtrl>().Length);
		if (Engine.QuitRequested)
			Console.WriteLine("Run ended after {0} frame(s): the game asked to quit (its signature check refused the stand-in phone, which has no signing certificate).", frames);
		else
			Console.WriteLine("Run ended after {0} frames ({1:0} s): the frame cap was reached without the game asking to quit.", frames, frames / 60f);
		if (Engine.Errors.Count > 0)
			Console.WriteLine("{0} error(s) were logged during the run.", Engine.Errors.Count);
		return 0;
	}
}
