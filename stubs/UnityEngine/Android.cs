// Stand-in for Unity's Android bridge and Handheld (not the real library): a plain phone whose package carries no signing certificate, and an ad/billing/sign-in/share plugin that answers "no ad" and "unpaid" unless a test says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Raised as JNI raises a Java exception: unknown class, method or field, or a mismatched signature.</summary>
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>A reference to a Java object of the stand-in phone.</summary>
	public class AndroidJavaObject : IDisposable
	{
		internal readonly JavaClassDef m_class;
		internal readonly JavaObj m_obj; // null for a class reference
		bool m_disposed;

		/// <summary>Creates an object of that class (only the plugin can be created).</summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			m_class = AndroidDevice.FindClass(className);
			m_obj = m_class.New(args ?? new object[0]);
		}

		internal AndroidJavaObject(JavaClassDef cls) { m_class = cls; }
		internal AndroidJavaObject(JavaObj obj) { m_class = obj.Class; m_obj = obj; }

		/// <summary>Calls a method that returns nothing.</summary>
		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args, typeof(void));
		}

		/// <summary>Calls a method returning T (bool, int, string, AndroidJavaObject...).</summary>
		public T Call<T>(string methodName, params object[] args)
		{
			return (T)Invoke(methodName, args, typeof(T));
		}

		/// <summary>Reads an instance field.</summary>
		public T Get<T>(string fieldName)
		{
			CheckLive();
			JavaField f = null;
			if (m_obj == null || !m_obj.Fields.TryGetValue(fieldName, out f) || !JavaTypes.Fits(f.Type, typeof(T)))
				throw new AndroidJavaException("java.lang.NoSuchFieldError: no \"" + JavaTypes.Sig(typeof(T)) + "\" field \"" + fieldName + "\" in class " + m_class.JniName);
			return (T)JavaTypes.ToManaged(f.Get(), typeof(T));
		}

		/// <summary>Reads a static field of the object's class.</summary>
		public T GetStatic<T>(string fieldName)
		{
			CheckLive();
			if (!m_class.StaticFields.TryGetValue(fieldName, out JavaField f) || !JavaTypes.Fits(f.Type, typeof(T)))
				throw new AndroidJavaException("java.lang.NoSuchFieldError: no \"" + JavaTypes.Sig(typeof(T)) + "\" static field \"" + fieldName + "\" in class " + m_class.JniName);
			return (T)JavaTypes.ToManaged(f.Get(), typeof(T));
		}

		/// <summary>Releases the reference; the object can no longer be used through it.</summary>
		public void Dispose()
		{
			m_disposed = true;
		}

		object Invoke(string methodName, object[] args, Type want)
		{
			CheckLive();
			args = (args ?? new object[] { null }).Select(a => a is AndroidJavaObject j ? (object)j.m_obj : a).ToArray();
			Dictionary<string, JavaMethod> table = m_obj != null ? m_obj.Methods : m_class.StaticMethods;
			if (!table.TryGetValue(methodName, out JavaMethod m) || !m.Accepts(args) || !JavaTypes.Fits(m.Returns, want))
				throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (m_obj != null ? "non-static" : "static") + " method with name='" + methodName
					+ "' signature='(" + string.Concat(args.Select(a => JavaTypes.Sig(a == null ? typeof(object) : a.GetType()))) + ")" + JavaTypes.Sig(want) + "' in class " + m_class.JniName);
			AndroidPlugin.Record(m_class.SimpleName, methodName, args);
			return JavaTypes.ToManaged(m.Body(args), want);
		}

		void CheckLive()
		{
			if (m_disposed) throw new ObjectDisposedException("AndroidJavaObject", "The Java reference to " + m_class.Name + " was disposed");
		}
	}

	/// <summary>A reference to a Java class, for its static fields and methods.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(AndroidDevice.FindClass(className)) { }
	}

	/// <summary>The vibration motor of the phone.</summary>
	public static class Handheld
	{
		/// <summary>Test hook: vibrations since the last world reset.</summary>
		public static int VibrateCount { get; private set; }

		static Handheld()
		{
			Engine.OnReset += () => VibrateCount = 0;
		}

		public static void Vibrate()
		{
			VibrateCount++;
			Debug.Log("[Handheld] Vibrate");
		}
	}

	/// <summary>One call the game made into Java: class (simple name), method and arguments.</summary>
	public sealed class AndroidCall
	{
		public readonly string Class;
		public readonly string Method;
		public readonly object[] Args;

		internal AndroidCall(string cls, string method, object[] args) { Class = cls; Method = method; Args = args; }

		public override string ToString()
		{
			return Class + "." + Method + "(" + string.Join(", ", Args.Select(a => a is string s ? "\"" + s + "\"" : (a == null ? "null" : a.ToString()))) + ")";
		}
	}

	/// <summary>
	/// Test hooks and state of the phone's ad/billing/sign-in/share plugin (class `UnityPluginManager`).
	/// By default it has no video ad, leaves purchases unpaid, owns no products and is not signed in;
	/// every world reset (Engine.Reset) sets it back so. Its answers reach the object "SDKManager" as
	/// UnitySendMessage delivers them: at the start of the next frame.
	/// Plugin methods: Initialize(), ShowBannerAds(), HideBannerAds(), ShowInterstitialAds(),
	/// bool CanPlayAd(), PlayAd() -> PlayAdCallback("success" | "fail"),
	/// Purchase(string productId, bool nonConsumable) -> PurchaseCallBack("success|productId" | "fail|productId"),
	/// ResortProduct() -> ResortProductCallBack("id1,id2,...": the owned product ids, comma-separated),
	/// bool GameServerIsConnected(), GameCenterConnect(), ShowLeaderboards(), SendLeaderboard(string id, int score),
	/// DF_ShareWithPic(string message, string url, string picturePath), sendHelpToEmail().
	/// A Unity message carries one string, so every answer is one string.
	/// </summary>
	public static class AndroidPlugin
	{
		/// <summary>Test hook: a video ad can play (CanPlayAd true, PlayAd answers "success").</summary>
		public static bool AdAvailable;
		/// <summary>Test hook: purchases are paid.</summary>
		public static bool PurchasePaid;
		/// <summary>Test hook: signed in to the game service (GameCenterConnect sets it).</summary>
		public static bool SignedIn;
		/// <summary>Test hook: the products the store reports owned (ResortProduct); a paid non-consumable purchase adds to it.</summary>
		public static readonly List<string> OwnedProducts = new List<string>();
		/// <summary>Test hook: every call the game made into Java since the last reset, in order.</summary>
		public static readonly List<AndroidCall> Calls = new List<AndroidCall>();

		static readonly List<KeyValuePair<string, string>> s_pending = new List<KeyValuePair<string, string>>();

		static AndroidPlugin()
		{
			Engine.OnReset += Reset;
			Engine.BeforeFrame += Deliver;
		}

		/// <summary>Back to the defaults: no ad, unpaid, nothing owned, signed out, no calls, no pending answers.</summary>
		public static void Reset()
		{
			AdAvailable = false;
			PurchasePaid = false;
			SignedIn = false;
			OwnedProducts.Clear();
			Calls.Clear();
			s_pending.Clear();
		}

		internal static void Record(string cls, string method, object[] args)
		{
			var call = new AndroidCall(cls, method, args);
			Calls.Add(call);
			Debug.Log("[Android] " + call);
		}

		/// <summary>Queues an answer to the object "SDKManager", as UnitySendMessage does.</summary>
		internal static void Answer(string method, string arg)
		{
			s_pending.Add(new KeyValuePair<string, string>(method, arg));
		}

		static void Deliver()
		{
			if (s_pending.Count == 0) return;
			var answers = s_pending.ToArray();
			s_pending.Clear();
			foreach (var a in answers)
			{
				Debug.Log("[Android] UnitySendMessage(SDKManager, " + a.Key + ", " + a.Value + ")");
				GameObject target = GameObject.Find("SDKManager");
				if (target == null) Debug.Log("[Android] SendMessage: object SDKManager not found");
				else target.SendMessage(a.Key, a.Value);
			}
		}

		internal static JavaObj NewPlugin(JavaClassDef cls)
		{
			var o = new JavaObj(cls);
			o.Method("Initialize", typeof(void), _ => null);
			o.Method("ShowBannerAds", typeof(void), _ => null);
			o.Method("HideBannerAds", typeof(void), _ => null);
			o.Method("ShowInterstitialAds", typeof(void), _ => null);
			o.Method("CanPlayAd", typeof(bool), _ => AdAvailable);
			o.Method("PlayAd", typeof(void), _ => { Answer("PlayAdCallback", AdAvailable ? "success" : "fail"); return null; });
			o.Method("Purchase", typeof(void), a =>
			{
				string product = (string)a[0];
				bool paid = PurchasePaid;
				if (paid && (bool)a[1] && !OwnedProducts.Contains(product)) OwnedProducts.Add(product);
				Answer("PurchaseCallBack", (paid ? "success|" : "fail|") + product);
				return null;
			}, typeof(string), typeof(bool));
			o.Method("ResortProduct", typeof(void), _ => { Answer("ResortProductCallBack", string.Join(",", OwnedProducts)); return null; });
			o.Method("GameServerIsConnected", typeof(bool), _ => SignedIn);
			o.Method("GameCenterConnect", typeof(void), _ => { SignedIn = true; return null; });
			o.Method("ShowLeaderboards", typeof(void), _ => NeedsSignIn());
			o.Method("SendLeaderboard", typeof(void), _ => NeedsSignIn(), typeof(string), typeof(int));
			o.Method("DF_ShareWithPic", typeof(void), _ => null, typeof(string), typeof(string), typeof(string));
			o.Method("sendHelpToEmail", typeof(void), _ => null);
			return o;
		}

		static object NeedsSignIn()
		{
			if (!SignedIn) Debug.Log("[Android] not signed in to the game service: nothing shown or sent");
			return null;
		}
	}

	// ------------------------------------------------------------------ the phone's Java side

	internal static class AndroidDevice
	{
		internal const string PackageName = "com.example.game";
		internal const int GET_SIGNATURES = 64;

		static JavaClassDef s_unityPlayer;
		static JavaObj s_activity;
		static readonly Dictionary<string, JavaClassDef> s_plugins = new Dictionary<string, JavaClassDef>();

		internal static JavaClassDef FindClass(string className)
		{
			if (className == "com.unity3d.player.UnityPlayer") return UnityPlayer();
			if (className != null && JavaClassDef.Simple(className) == "UnityPluginManager")
			{
				if (!s_plugins.TryGetValue(className, out JavaClassDef plugin))
				{
					plugin = new JavaClassDef(className);
					plugin.Constructor = AndroidPlugin.NewPlugin;
					s_plugins[className] = plugin;
				}
				return plugin;
			}
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		static JavaClassDef UnityPlayer()
		{
			if (s_unityPlayer == null)
			{
				s_unityPlayer = new JavaClassDef("com.unity3d.player.UnityPlayer");
				s_unityPlayer.StaticFields["currentActivity"] = new JavaField(typeof(JavaObj), () => Activity());
			}
			return s_unityPlayer;
		}

		static JavaObj Activity()
		{
			if (s_activity != null) return s_activity;
			var pmClass = new JavaClassDef("android.content.pm.PackageManager");
			pmClass.StaticFields["GET_SIGNATURES"] = new JavaField(typeof(int), () => GET_SIGNATURES);
			var packageManager = new JavaObj(pmClass);
			var infoClass = new JavaClassDef("android.content.pm.PackageInfo");
			packageManager.Method("getPackageInfo", typeof(JavaObj), a =>
			{
				if ((string)a[0] != PackageName)
					throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + a[0]);
				var info = new JavaObj(infoClass);
				// This build is not signed with a release certificate: there is none to report.
				info.Fields["signatures"] = new JavaField(typeof(JavaObj[]), () => null);
				return info;
			}, typeof(string), typeof(int));

			s_activity = new JavaObj(new JavaClassDef("com.unity3d.player.UnityPlayerActivity"));
			s_activity.Method("getPackageName", typeof(string), _ => PackageName);
			s_activity.Method("getPackageManager", typeof(JavaObj), _ => packageManager);
			return s_activity;
		}
	}

	internal sealed class JavaClassDef
	{
		public readonly string Name;
		public readonly Dictionary<string, JavaField> StaticFields = new Dictionary<string, JavaField>();
		public readonly Dictionary<string, JavaMethod> StaticMethods = new Dictionary<string, JavaMethod>();
		public Func<JavaClassDef, JavaObj> Constructor;

		public JavaClassDef(string name) { Name = name; }

		public string SimpleName { get { return Simple(Name); } }
		public string JniName { get { return "L" + Name.Replace('.', '/') + ";"; } }

		public static string Simple(string className)
		{
			return className.Substring(className.LastIndexOf('.') + 1);
		}

		public JavaObj New(object[] args)
		{
			if (Constructor == null || args.Length != 0)
				throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor with " + args.Length + " arguments in class " + JniName);
			return Constructor(this);
		}
	}

	internal sealed class JavaObj
	{
		public readonly JavaClassDef Class;
		public readonly Dictionary<string, JavaField> Fields = new Dictionary<string, JavaField>();
		public readonly Dictionary<string, JavaMethod> Methods = new Dictionary<string, JavaMethod>();

		public JavaObj(JavaClassDef cls) { Class = cls; }

		public void Method(string name, Type returns, Func<object[], object> body, params Type[] parameters)
		{
			Methods[name] = new JavaMethod(returns, parameters, body);
		}
	}

	internal sealed class JavaField
	{
		public readonly Type Type;
		public readonly Func<object> Get;
		public JavaField(Type type, Func<object> get) { Type = type; Get = get; }
	}

	internal sealed class JavaMethod
	{
		public readonly Type Returns;
		public readonly Type[] Parameters;
		public readonly Func<object[], object> Body;

		public JavaMethod(Type returns, Type[] parameters, Func<object[], object> body) { Returns = returns; Parameters = parameters; Body = body; }

		public bool Accepts(object[] args)
		{
			if (args.Length != Parameters.Length) return false;
			for (int i = 0; i < args.Length; i++)
				if (args[i] == null ? Parameters[i].IsValueType : !Parameters[i].IsInstanceOfType(args[i])) return false;
			return true;
		}
	}

	internal static class JavaTypes
	{
		/// <summary>Whether a Java value of type `java` can be read as the managed type `want`.</summary>
		public static bool Fits(Type java, Type want)
		{
			if (java == typeof(JavaObj)) return want == typeof(AndroidJavaObject);
			if (java == typeof(JavaObj[])) return want == typeof(AndroidJavaObject[]);
			return java == want;
		}

		public static object ToManaged(object value, Type want)
		{
			if (value is JavaObj o) return new AndroidJavaObject(o);
			if (value is JavaObj[] arr) return arr.Select(x => x == null ? null : new AndroidJavaObject(x)).ToArray();
			return value;
		}

		public static string Sig(Type t)
		{
			if (t == typeof(void)) return "V";
			if (t == typeof(bool)) return "Z";
			if (t == typeof(int)) return "I";
			if (t == typeof(long)) return "J";
			if (t == typeof(float)) return "F";
			if (t == typeof(double)) return "D";
			if (t == typeof(string)) return "Ljava/lang/String;";
			if (t.IsArray) return "[" + Sig(t.GetElementType());
			return "Ljava/lang/Object;";
		}
	}
}
