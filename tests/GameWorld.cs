using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world for one test: the engine reset, a new persistent-data folder, the game's static
/// fields set back to their first values, and the scene "game" registered as the host lays it out.
/// </summary>
public sealed class GameWorld : IDisposable
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public GameWorld()
	{
		Engine.Reset(DataPath);
		UnityEngine.Random.InitState(0);   // every test starts from the same chances, whatever ran before it
		GameManager.Instance = null;
		GameManager.mLoadSceneType = LoadSceneType.TypeHome;
		GameManager.mCurrentCharId = "000";
		GameManager.mCurrentBallId = "01";
		GameManager.SoundOff = GameManager.BatterySave = GameManager.Vibrate = false;
		GameManager.GameTimes = 0;
		GameManager.KillZombieThisPlay = GameManager.GetCoinThisPlay = 0;
		GameManager.TimeLastAdFinished = 0;
		SDKManager.Inited = false;
		SDKManager.aJC = null;
		EveryPlayPanel.hasRecord = EveryPlayPanel.isRecord = false;
		PlayerCtrl.rot = 1f;
		typeof(TutorialButton).GetField("tutorial", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
		typeof(CaptureCam).GetField("hasInit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		Engine.RegisterScene("game", GameScene.Build);
	}

	/// <summary>Loads the scene as the host does, then runs the given seconds of frames.</summary>
	public GameManager Load(float seconds = 0f)
	{
		Engine.LoadSceneNow("game");
		Run(seconds);
		return GameManager.Instance;
	}

	public void Run(float seconds)
	{
		Engine.Step((int)Math.Ceiling(seconds * 60 - 1e-3));
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}
}
