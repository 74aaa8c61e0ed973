// Stand-in for Unity's ParticleSystem (not the real engine): counts particles by their remaining lifetimes, emits a burst each cycle while playing, ages them each frame in scaled time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A particle system reduced to its particles' lifetimes. While playing it emits burstCount
	/// particles at the start of each cycle of duration seconds (one cycle unless loop); every
	/// particle lives startLifetime seconds. After each frame's updates the live, active systems
	/// age by Time.deltaTime; a system that has just become active plays if playOnAwake.
	/// </summary>
	public class ParticleSystem : Component
	{
		enum State { Stopped, Playing, Paused }

		static int s_Scan;

		static ParticleSystem()
		{
			Engine.AfterUpdate += StepAll;
		}

		/// <summary>Start a new cycle when one ends.</summary>
		public bool loop = true;
		/// <summary>Play when the object becomes active.</summary>
		public bool playOnAwake = true;
		/// <summary>Seconds of one emission cycle.</summary>
		public float duration = 1f;
		/// <summary>Seconds each particle lives.</summary>
		public float startLifetime = 1f;
		/// <summary>Particles emitted at the start of each cycle while playing.</summary>
		public int burstCount = 10;

		// Runtime state, not copied to clones.
		readonly List<float> m_Particles = new List<float>();  // remaining lifetimes
		State m_State = State.Stopped;
		float m_Time;
		bool m_Emitting, m_BurstPending;
		int m_LastSeenScan = -1;

		/// <summary>Particles alive now.</summary>
		public int particleCount { get { Sync(); return m_Particles.Count; } }
		/// <summary>Playing: emitting, or waiting for the particles of a finished cycle to die.</summary>
		public bool isPlaying { get { Sync(); return m_State == State.Playing; } }
		public bool isPaused { get { Sync(); return m_State == State.Paused; } }
		public bool isStopped { get { Sync(); return m_State == State.Stopped; } }

		// This system, then the systems on its active descendants.
		IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			Sync();
			yield return this;
			if (!withChildren) yield break;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				if (ReferenceEquals(ps, this)) continue;
				ps.Sync();
				yield return ps;
			}
		}

		public void Play() { Play(true); }

		/// <summary>Starts a cycle from time 0 (its burst comes with the next step); resumes a paused system that was still emitting; a playing one goes on.</summary>
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren)) ps.PlaySelf();
		}

		void PlaySelf()
		{
			if (m_State == State.Playing) return;
			if (m_State == State.Paused && m_Emitting) { m_State = State.Playing; return; }
			Restart();
			m_State = State.Playing;
		}

		void Restart()
		{
			m_Time = 0f;
			m_Emitting = true;
			m_BurstPending = true;
		}

		public void Stop() { Stop(true); }

		/// <summary>Stops emitting; particles already out live their lifetimes.</summary>
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.m_State = State.Stopped;
				ps.m_Emitting = false;
				ps.m_BurstPending = false;
			}
		}

		/// <summary>Emits count particles now, whether or not the system plays.</summary>
		public void Emit(int count)
		{
			Sync();
			EmitNow(count);
		}

		void EmitNow(int count)
		{
			for (int i = 0; i < count; i++)
				m_Particles.Add(startLifetime);
		}

		/// <summary>Fast-forwards by t seconds and leaves the system paused: from a fresh start when restart, else from where it is (a stopped system then only ages its particles).</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				if (restart)
				{
					ps.m_Particles.Clear();
					ps.Restart();
				}
				ps.Advance(t);
				ps.m_State = !ps.m_Emitting && ps.m_Particles.Count == 0 ? State.Stopped : State.Paused;
			}
		}

		/// <summary>True while any particle lives or the system will still emit (with its active descendants' systems when withChildren).</summary>
		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Family(withChildren))
				if (ps.m_Particles.Count > 0 || (ps.m_State != State.Stopped && ps.m_Emitting)) return true;
			return false;
		}

		// Emits the cycle's burst if due, ages every particle by dt and moves the cycle clock on.
		void Advance(float dt)
		{
			if (m_Emitting && m_BurstPending)
			{
				m_BurstPending = false;
				EmitNow(burstCount);
			}
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				float remaining = m_Particles[i] - dt;
				if (remaining <= 0f) m_Particles.RemoveAt(i);
				else m_Particles[i] = remaining;
			}
			if (m_Emitting)
			{
				m_Time += dt;
				if (m_Time >= duration)
				{
					if (loop && duration > 0f)
					{
						m_Time -= duration * (float)Math.Floor(m_Time / duration);
						m_BurstPending = true;
					}
					else
					{
						m_Time = duration;
						m_Emitting = false;
					}
				}
			}
			if (m_State == State.Playing && !m_Emitting && m_Particles.Count == 0)
				m_State = State.Stopped;
		}

		// A system found active that was not active at the last scan (nor seen since) has just been
		// switched on: it lost its particles and stopped when it went off, and plays now if
		// playOnAwake. Every query and call runs this first, so the switch-on is seen at once.
		void Sync()
		{
			if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_LastSeenScan >= s_Scan) return;
			bool wasSeen = m_LastSeenScan >= 0;
			m_LastSeenScan = s_Scan;
			if (wasSeen)
			{
				m_Particles.Clear();
				m_State = State.Stopped;
				m_Emitting = m_BurstPending = false;
			}
			if (playOnAwake) PlaySelf();
		}

		// After each frame's updates: every live system that is not paused ages by the frame's scaled time.
		static void StepAll()
		{
			List<ParticleSystem> live = new List<ParticleSystem>(Engine.Live<ParticleSystem>());
			foreach (ParticleSystem ps in live) ps.Sync();
			s_Scan++;
			float dt = Time.deltaTime;
			foreach (ParticleSystem ps in live)
			{
				ps.m_LastSeenScan = s_Scan;
				if (ps.m_State != State.Paused) ps.Advance(dt);
			}
		}

		protected internal override void CopyFrom(Component src, Func<object, object> remap)
		{
			base.CopyFrom(src, remap);
			m_State = State.Stopped;
			m_Time = 0f;
			m_Emitting = m_BurstPending = false;
			m_LastSeenScan = -1;
		}
	}
}
