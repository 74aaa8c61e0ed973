// Stand-in for the Unity player loop (not the real engine): the world, the frame loop, cloning, destroying and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's and tests' handle on the stand-in engine.</summary>
	public static class Engine
	{
		/// <summary>A frame of the 60 Hz display, or of the lower cap the game sets with Application.targetFrameRate.</summary>
		public static float FrameSeconds { get { int cap = Application.targetFrameRate; return 1f / (cap > 0 && cap < 60 ? cap : 60); } }
		public static bool QuitRequested;
		/// <summary>
		/// Saved data lives in this fixed folder under the user's local application data, or in the
		/// folder Reset is given, not in Unity's per-company, per-product location.
		/// </summary>
		public static string PersistentDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "arcade-game");
		/// <summary>Errors and exceptions logged since the last Reset, as Unity's console would show them.</summary>
		public static readonly List<string> Errors = new List<string>();

		internal static event Action BeforeFrame, AfterUpdate, OnGUIPhase, EndFrame, OnReset;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
		static double s_time, s_realtime;
		static string s_pendingScene;
		static GameObject s_prefabRoot;
		static int s_suspend;

		class InvokeEntry { public MonoBehaviour owner; public string method; public double at; public float repeat; }

		/// <summary>A fresh world: every object gone, time at zero, saved data read from the given folder.</summary>
		public static void Reset(string persistentDataPath = null)
		{
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear(); s_scenes.Clear();
			s_time = s_realtime = 0; Time.s_time = Time.s_realtime = Time.s_levelLoadTime = 0; Time.s_frameCount = 0;
			Time.timeScale = 1f;
			s_pendingScene = null; s_prefabRoot = null; s_suspend = 0;
			QuitRequested = false;
			Errors.Clear();
			if (persistentDataPath != null) PersistentDataPath = persistentDataPath;
			OnReset?.Invoke();
		}

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }
		internal static void RequestScene(string name) { s_pendingScene = name; }

		/// <summary>Lays the scene out at once (the host's start); Awake and OnEnable follow in creation order.</summary>
		public static void LoadSceneNow(string name)
		{
			if (!s_scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered");
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.transform.parent == null && !go.m_dontDestroy) DestroyNow(go);
			Time.s_levelLoadTime = Time.s_time;
			s_suspend++;
			try { build(); } finally { s_suspend--; }
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed) RefreshObject(go);
		}

		/// <summary>A GameObject kept under the inactive prefab root: no lifecycle, not found by Find.</summary>
		public static GameObject NewPrefab(string name)
		{
			if (!s_prefabRoot)
			{
				s_prefabRoot = new GameObject("Prefabs");
				s_prefabRoot.m_isPrefabRoot = true;
				s_prefabRoot.m_dontDestroy = true;
			}
			var go = new GameObject(name);
			Link(go.transform, s_prefabRoot.transform);
			return go;
		}

		internal static bool IsPrefab(GameObject go) { return go.transform.root.gameObject.m_isPrefabRoot; }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && !IsPrefab(go)) yield return go;
		}

		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && c is T t) yield return t;
			}
		}

		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { s_behaviours.Add(mb); }

		// ---------------------------------------------------------------- frame loop

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) StepOne();
		}

		static void StepOne()
		{
			Time.s_frameCount++;
			s_time += Time.deltaTime; s_realtime += FrameSeconds;
			Time.s_time = (float)s_time; Time.s_realtime = (float)s_realtime;
			BeforeFrame?.Invoke();

			// This loop calls Start, Update, LateUpdate and OnGUI but no FixedUpdate, which Unity
			// runs in steps of fixedDeltaTime.
			MonoBehaviour[] all = s_behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
				if (mb.m_isOn && !mb.m_started && !mb.IsDestroyed) { mb.m_started = true; CallLifecycle(mb, "Start"); }
			foreach (MonoBehaviour mb in all)
				if (mb.m_isOn && mb.m_started && !mb.IsDestroyed) CallLifecycle(mb, "Update");
			foreach (MonoBehaviour mb in all)
				if (mb.m_isOn && mb.m_started && !mb.IsDestroyed) CallLifecycle(mb, "LateUpdate");

			// Coroutines waiting on null, on seconds or on another coroutine resume here, after
			// LateUpdate, whereas Unity resumes them after Update and before LateUpdate.
			RunCoroutines(false);
			RunInvokes();
			AfterUpdate?.Invoke();
			// OnGUI is called once per frame here; Unity calls it once per GUI event, usually more
			// than once a frame (layout, then repaint).
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_isOn && !mb.IsDestroyed) CallLifecycle(mb, "OnGUI");
			OnGUIPhase?.Invoke();
			RunCoroutines(true);
			RunDestroys();
			if (s_pendingScene != null)
			{
				string scene = s_pendingScene;
				s_pendingScene = null;
				LoadSceneNow(scene);
			}
			EndFrame?.Invoke();
			s_behaviours.RemoveAll(b => b.IsDestroyed);
			s_objects.RemoveAll(g => g.m_destroyed);
		}

		// ---------------------------------------------------------------- lifecycle

		internal static void RefreshComponent(Component c)
		{
			if (s_suspend == 0 && c is MonoBehaviour mb) UpdateState(mb);
		}

		internal static void RefreshTree(GameObject go)
		{
			if (s_suspend > 0 || go.m_destroyed) return;
			RefreshObject(go);
			foreach (Transform child in go.transform.m_children.ToArray()) RefreshTree(child.gameObject);
		}

		static void RefreshObject(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb) UpdateState(mb);
		}

		static void UpdateState(MonoBehaviour mb)
		{
			if (mb.IsDestroyed) return;
			GameObject go = mb.gameObject;
			if (go.activeInHierarchy && !mb.m_awoken)
			{
				mb.m_awoken = true;
				CallLifecycle(mb, "Awake");
				if (mb.IsDestroyed) return;
			}
			bool on = go.activeInHierarchy && mb.m_enabled;
			if (on && !mb.m_isOn) { mb.m_isOn = true; CallLifecycle(mb, "OnEnable"); }
			else if (!on && mb.m_isOn) { mb.m_isOn = false; CallLifecycle(mb, "OnDisable"); }
			if (!go.activeInHierarchy) StopCoroutines(mb, c => true);
		}

		static void CallLifecycle(MonoBehaviour mb, string name)
		{
			object r = InvokeMethod(mb, name, null, true);
			if (r is IEnumerator e) StartCoroutine(mb, e, null);
		}

		/// <summary>Calls a message method of that name (most derived type first, any access) with 0 or 1 parameter.</summary>
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg, bool quiet)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg);
			if (m == null) return false;
			Call(mb, m, arg);
			return true;
		}

		internal static object InvokeMethod(MonoBehaviour mb, string name, object arg, bool quiet)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg);
			if (m == null)
			{
				if (!quiet) Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + " which does not exist");
				return null;
			}
			return Call(mb, m, arg);
		}

		static object Call(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException ?? ex);
				return null;
			}
		}

		static MethodInfo FindMethod(Type type, string name, object arg)
		{
			var key = (type, name);
			if (!s_methods.TryGetValue(key, out MethodInfo[] found))
			{
				found = new MethodInfo[0];
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					var list = new List<MethodInfo>();
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
					if (list.Count > 0) { found = list.ToArray(); break; }
				}
				s_methods[key] = found;
			}
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in found)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) none = none ?? m;
				else if (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)) one = one ?? m;
			}
			return arg != null ? (one ?? none) : (none ?? one);
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines)
				if (c.m_owner == (object)owner && match(c)) c.m_done = true;
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				if (c.m_stack.Count == 0) { c.m_done = true; return; }
				IEnumerator top = c.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.m_done = true; return; }
				if (!moved) { c.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.m_stack.Push(nested); continue; }
				c.m_wait = y;
				c.m_yieldFrame = Time.s_frameCount;
				if (y is WaitForSeconds w) c.m_resumeAt = (float)(s_time + w.m_seconds);
				else if (y is WaitForSecondsRealtime r) c.m_resumeAt = (float)(s_realtime + r.m_seconds);
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.s_frameCount <= c.m_yieldFrame) return false;
			if (w is WaitForSeconds) return s_time + 1e-6 >= c.m_resumeAt;
			if (w is WaitForSecondsRealtime) return s_realtime + 1e-6 >= c.m_resumeAt;
			if (w is Coroutine other) return other.m_done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				if (c.m_owner.IsDestroyed || !c.m_owner.gameObject.activeInHierarchy) { c.m_done = true; continue; }
				if (Ready(c, endOfFrame)) Advance(c);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		// ---------------------------------------------------------------- invoke

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, at = s_time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_invokes.Exists(e => e.owner == (object)owner && e.method == method);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e)) continue;
				if (e.owner.IsDestroyed) { s_invokes.Remove(e); continue; }
				if (s_time + 1e-6 < e.at) continue;
				if (e.repeat > 0f) e.at += e.repeat; else s_invokes.Remove(e);
				InvokeMethod(e.owner, e.method, null, false);
			}
		}

		// ---------------------------------------------------------------- destroy

		internal static void ScheduleDestroy(Object obj, float at)
		{
			s_destroys.Add(new KeyValuePair<Object, double>(obj, Math.Max(at, 0f)));
		}

		static void RunDestroys()
		{
			foreach (var d in s_destroys.ToArray())
			{
				if (s_time + 1e-6 < d.Value) continue;
				s_destroys.Remove(d);
				if (d.Key) DestroyNow(d.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				var objects = new List<GameObject>();
				Collect(go, objects);
				foreach (GameObject g in objects)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_isOn) { mb.m_isOn = false; CallLifecycle(mb, "OnDisable"); }
				foreach (GameObject g in objects)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) CallLifecycle(mb, "OnDestroy");
				foreach (GameObject g in objects)
				{
					g.m_destroyed = true;
					foreach (Component c in g.m_components) c.m_destroyed = true;
				}
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Destroying the Transform component is not permitted"); return; }
				if (comp is MonoBehaviour mb)
				{
					if (mb.m_isOn) { mb.m_isOn = false; CallLifecycle(mb, "OnDisable"); }
					if (mb.m_awoken) CallLifecycle(mb, "OnDestroy");
				}
				comp.m_destroyed = true;
				comp.gameObject.m_components.Remove(comp);
			}
			else obj.m_destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_children.ToArray()) Collect(child.gameObject, list);
		}

		// ---------------------------------------------------------------- instantiate

		static void Link(Transform child, Transform parent)
		{
			child.m_parent = parent;
			parent.m_children.Add(child);
		}

		internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.CloneAsset();

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			s_suspend++;
			GameObject clone;
			try
			{
				clone = CloneObject(src, map);
				Func<object, object> remap = o => o != null && map.TryGetValue(o, out object r) ? r : o;
				foreach (var pair in map)
					if (pair.Key is Component from && !(from is Transform)) CopyComponent(from, (Component)pair.Value, remap);
				clone.name = src.name + "(Clone)";
				if (parent != null) Link(clone.transform, parent);
				else { clone.transform.m_localPosition = src.transform.position; clone.transform.m_localRotation = src.transform.rotation; }
				if (setPose) { clone.transform.position = position; clone.transform.rotation = rotation; }
			}
			finally { s_suspend--; }
			RefreshTree(clone);
			return original is Component ? (Object)map[original] : clone;
		}

		static GameObject CloneObject(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.m_activeSelf = src.m_activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyFrom(src.transform, null);
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachComponent(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.m_children)
				Link(CloneObject(child.gameObject, map).transform, go.transform);
			return go;
		}

		static void CopyComponent(Component from, Component to, Func<object, object> remap)
		{
			if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
			if (!(from is MonoBehaviour))
			{
				to.CopyFrom(from, remap);
				return;
			}
			for (Type t = from.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerializedField(f)) f.SetValue(to, CopyValue(f.GetValue(from), remap, true));
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
			// Any value type outside the core library counts as serializable here, so such fields
			// are copied to clones, whereas Unity serializes a custom struct only when it carries
			// [Serializable].
			return t.IsValueType || (t.IsClass && !t.IsAbstract && t.IsSerializable);
		}

		/// <summary>Copies a field value for a clone: engine objects remapped, arrays, lists and (when serialized) plain classes deep-copied.</summary>
		internal static object CopyValue(object value, Func<object, object> remap, bool serialized)
		{
			// A null serialized field of a plain class stays null in the clone; Unity's serializer
			// keeps no null for such classes and gives the clone a new default instance.
			if (value == null) return null;
			if (value is Object) return remap(value);
			Type t = value.GetType();
			if (t.IsValueType || value is string) return value;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), remap, serialized), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)value) list.Add(CopyValue(o, remap, serialized));
				return list;
			}
			if (serialized && IsSerializableType(t))
			{
				object copy = Activator.CreateInstance(t, true);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (IsSerializedField(f)) f.SetValue(copy, CopyValue(f.GetValue(value), remap, true));
				return copy;
			}
			return value;
		}
	}

	public static partial class Application
	{
		public static bool isPlaying { get { return true; } }
		/// <summary>The folder exists whenever it is asked for, as on a device.</summary>
		public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; } }
		/// <summary>As in Unity, the request is honoured after the current frame; the host's loop ends then.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit() requested");
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message)
		{
			Engine.Errors.Add(message + "");
			Console.WriteLine("Error: " + message);
		}
		public static void LogException(Exception exception)
		{
			Engine.Errors.Add(exception.ToString());
			Console.WriteLine("Exception: " + exception);
		}
		/// <summary>Editor-only gizmo line: draws nothing here.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Loads at the end of the frame: every object not kept with DontDestroyOnLoad goes, then the scene is laid out again.</summary>
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
	}
}
