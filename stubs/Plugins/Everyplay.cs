// Stand-in for the Everyplay game-recording service (not the real library): keeps the face-cam state and prints each call; no video is recorded.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	/// <summary>Test hook: every call the game made since the last world reset, in order.</summary>
	public static readonly List<string> Calls = new List<string>();

	static bool s_faceCam;

	static Everyplay()
	{
		Engine.OnReset += () => { Calls.Clear(); s_faceCam = false; };
	}

	public static void StartRecording() { Record("StartRecording"); }

	public static void StopRecording() { Record("StopRecording"); }

	public static void FaceCamStartSession() { s_faceCam = true; Record("FaceCamStartSession"); }

	public static void FaceCamStopSession() { s_faceCam = false; Record("FaceCamStopSession"); }

	public static bool FaceCamIsSessionRunning() { return s_faceCam; }

	/// <summary>Opens the service's feed of shared recordings.</summary>
	public static void Show() { Record("Show"); }

	/// <summary>Opens the share view of the last recording.</summary>
	public static void ShowSharingModal() { Record("ShowSharingModal"); }

	static void Record(string call)
	{
		Calls.Add(call);
		Debug.Log("[Everyplay] " + call);
	}
}
