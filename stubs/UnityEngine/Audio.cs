// Stand-in for Unity's audio (not the real engine): clips with a length, sources that remember what they played and how long it sounds, and the listener's volume.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A sound asset: only its name and length are kept (no samples).</summary>
	public class AudioClip : Object
	{
		/// <summary>Sample frames per channel.</summary>
		public int samples { get; private set; }
		public int channels { get; private set; }
		/// <summary>Sample rate in Hz.</summary>
		public int frequency { get; private set; }
		/// <summary>Length in seconds (samples / frequency).</summary>
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>A silent clip of that many sample frames (the host's placeholder sounds); null with an error on a bad size, as in Unity.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (channels <= 0) { Debug.LogError("AudioClip.Create failed. Number of channels must be greater than 0."); return null; }
			if (lengthSamples <= 0) { Debug.LogError("AudioClip.Create failed. Length of created clip must be larger than 0."); return null; }
			if (frequency <= 0) { Debug.LogError("AudioClip.Create failed. Frequency must be greater than 0."); return null; }
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.channels = channels;
			c.frequency = frequency;
			return c;
		}
	}

	/// <summary>Plays clips. Sound runs in unscaled time; nothing is heard, but what was played is kept.</summary>
	public class AudioSource : Behaviour
	{
		static int s_Scan;

		static AudioSource()
		{
			Engine.AfterUpdate += ScanLive;
		}

		/// <summary>The clip Play starts.</summary>
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		/// <summary>Play the clip when the source becomes active and enabled.</summary>
		public bool playOnAwake = true;
		float m_Volume = 1f;

		// Runtime state, not copied to clones.
		readonly List<AudioClip> m_Played = new List<AudioClip>();
		readonly List<double> m_OneShotEnds = new List<double>();
		bool m_Playing, m_Paused;
		double m_PlayEnd, m_PausedAt;
		int m_LastSeenScan = -1;

		/// <summary>Test hook: every clip started by Play or PlayOneShot, oldest first.</summary>
		public List<AudioClip> Played { get { return m_Played; } }
		/// <summary>Test hook: the clip most recently started, or null.</summary>
		public AudioClip LastPlayed { get { return m_Played.Count > 0 ? m_Played[m_Played.Count - 1] : null; } }
		/// <summary>Test hook: the volume scale of the most recent start (1 for Play).</summary>
		public float LastVolumeScale { get; private set; }

		/// <summary>Volume, kept within 0..1.</summary>
		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		static double Now { get { return Time.unscaledTime; } }

		double Duration(AudioClip c)
		{
			float p = Math.Abs(pitch);
			if (p < 1e-6f) return double.PositiveInfinity;
			return c.length / p;
		}

		/// <summary>True while the clip (forever when looping) or a one-shot is still sounding on an active, enabled source.</summary>
		public bool isPlaying
		{
			get
			{
				if (!isActiveAndEnabled) return false;
				Sync();
				if (m_Paused) return false;
				double now = Now;
				if (m_Playing && (loop || now < m_PlayEnd)) return true;
				foreach (double end in m_OneShotEnds)
					if (now < end) return true;
				return false;
			}
		}

		bool CanPlay()
		{
			if (isActiveAndEnabled) return true;
			Debug.LogWarning("Can not play a disabled audio source");
			return false;
		}

		/// <summary>Starts the clip from the beginning, or resumes it after Pause.</summary>
		public void Play()
		{
			if (!CanPlay()) return;
			Sync();
			if (m_Paused)
			{
				double shift = Now - m_PausedAt;
				m_PlayEnd += shift;
				for (int i = 0; i < m_OneShotEnds.Count; i++) m_OneShotEnds[i] += shift;
				m_Paused = false;
				return;
			}
			StartClip();
		}

		void StartClip()
		{
			if (clip == null) return;
			m_Playing = true;
			m_PlayEnd = Now + Duration(clip);
			Record(clip, 1f);
		}

		/// <summary>Plays a clip over whatever is playing, without changing clip.</summary>
		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				Debug.LogError("PlayOneShot was called with a null AudioClip.");
				return;
			}
			if (!CanPlay()) return;
			Sync();
			m_OneShotEnds.RemoveAll(end => end <= Now);
			m_OneShotEnds.Add(Now + Duration(clip));
			Record(clip, volumeScale);
		}

		/// <summary>Stops the clip and every one-shot.</summary>
		public void Stop()
		{
			Sync();
			StopAll();
		}

		void StopAll()
		{
			m_Playing = false;
			m_Paused = false;
			m_OneShotEnds.Clear();
		}

		/// <summary>Holds playback where it is; Play resumes it.</summary>
		public void Pause()
		{
			if (m_Paused || !isPlaying) return;
			m_Paused = true;
			m_PausedAt = Now;
		}

		void Record(AudioClip c, float volumeScale)
		{
			m_Played.Add(c);
			LastVolumeScale = volumeScale;
		}

		// A source found active and enabled that was not so at the last scan (nor seen since) has just
		// been switched on: what it played before it went off stopped then, and it plays its clip now
		// if playOnAwake. Every query and call runs this first, so the switch-on is seen at once.
		void Sync()
		{
			if (m_gameObject == null || !isActiveAndEnabled || m_LastSeenScan >= s_Scan) return;
			bool wasSeen = m_LastSeenScan >= 0;
			m_LastSeenScan = s_Scan;
			if (wasSeen) StopAll();
			if (playOnAwake) StartClip();
		}

		// After each frame's updates: notices sources switched on this frame, then marks the live ones seen.
		static void ScanLive()
		{
			List<AudioSource> live = new List<AudioSource>();
			foreach (AudioSource s in Engine.Live<AudioSource>())
				if (s.enabled) live.Add(s);
			foreach (AudioSource s in live) s.Sync();
			s_Scan++;
			foreach (AudioSource s in live) s.m_LastSeenScan = s_Scan;
		}

		protected internal override void CopyFrom(Component src, Func<object, object> remap)
		{
			base.CopyFrom(src, remap);
			m_Playing = m_Paused = false;
			m_PlayEnd = m_PausedAt = 0;
			m_LastSeenScan = -1;
			LastVolumeScale = 0f;
		}
	}

	/// <summary>Hears the scene; its static volume scales all sound.</summary>
	public class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		static AudioListener()
		{
			Engine.OnReset += () => s_Volume = 1f;
		}

		/// <summary>Master volume (1 = full).</summary>
		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = value; }
		}
	}
}
