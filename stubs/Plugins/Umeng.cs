// Stand-in for the Umeng analytics SDK (not the real library): keeps and prints the events the game reports.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
	public static class Analytics
	{
		/// <summary>Test hook: every event reported since the last world reset, in order.</summary>
		public static readonly List<string> Events = new List<string>();

		/// <summary>Test hook: the app key and channel the SDK was started with (null before the start).</summary>
		public static string AppKey { get; private set; }
		public static string ChannelId { get; private set; }

		/// <summary>Test hook: whether the SDK's own logging was turned on.</summary>
		public static bool LogEnabled { get; private set; }

		static Analytics()
		{
			Engine.OnReset += () => Events.Clear();
		}

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			AppKey = appKey;
			ChannelId = channelId;
			Debug.Log("[Analytics] started, channel " + channelId);
		}

		public static void SetLogEnabled(bool value)
		{
			LogEnabled = value;
		}

		/// <summary>Reports an event by its id.</summary>
		public static void Event(string eventId)
		{
			Events.Add(eventId);
			Debug.Log("[Analytics] event " + eventId);
		}
	}
}
