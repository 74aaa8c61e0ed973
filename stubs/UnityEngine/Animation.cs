// Stand-in for Unity's Animator (not the real engine): keeps the parameters set on it and the name of the state it is in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// An animator without clips: it stores its parameters, and its state machine is reduced to a
	/// current state name. Play(name) enters that state; a trigger moves to the state named like
	/// the trigger. A clone starts fresh in defaultState.
	/// </summary>
	public class Animator : Behaviour
	{
		/// <summary>The state the controller starts in (host-side setting).</summary>
		public string defaultState = "";

		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		string m_State;

		/// <summary>Test hook: the name of the current state.</summary>
		public string CurrentState { get { return m_State ?? defaultState; } }

		public void SetTrigger(string name)
		{
			m_State = name;
		}

		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetInteger(string name, int value) { m_Ints[name] = value; }

		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }

		/// <summary>Enters the named state.</summary>
		public void Play(string stateName)
		{
			m_State = stateName;
		}

		protected internal override void CopyFrom(Component src, Func<object, object> remap)
		{
			base.CopyFrom(src, remap);
			m_Floats = new Dictionary<string, float>();
			m_Bools = new Dictionary<string, bool>();
			m_Ints = new Dictionary<string, int>();
			m_State = null;
		}
	}
}
