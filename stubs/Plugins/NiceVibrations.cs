// Stand-in for MoreMountains NiceVibrations (not the real library): keeps and prints every haptic the game plays.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
	public enum HapticTypes
	{
		LightImpact
	}

	public static class MMVibrationManager
	{
		/// <summary>Test hook: every haptic played since the last world reset, in order.</summary>
		public static readonly List<HapticTypes> Played = new List<HapticTypes>();

		/// <summary>Test hook: whether the iOS haptics engine is set up (between initialize and release).</summary>
		public static bool iOSHapticsInitialized { get; private set; }

		static MMVibrationManager()
		{
			Engine.OnReset += () => Played.Clear();
		}

		public static void iOSInitializeHaptics()
		{
			iOSHapticsInitialized = true;
		}

		public static void iOSReleaseHaptics()
		{
			iOSHapticsInitialized = false;
		}

		/// <summary>Plays a haptic of that type (here: records and prints it).</summary>
		public static void Haptic(HapticTypes type)
		{
			Played.Add(type);
			Debug.Log("[Haptic] " + type);
		}
	}
}
