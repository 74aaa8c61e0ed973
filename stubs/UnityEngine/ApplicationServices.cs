// Stand-in for Unity's Application services, Screen, QualitySettings and Resources (not the real engine): URL opening is printed and recorded, screen and quality settings are plain state, Resources.Load reads a registry the host fills.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Settings and records of this part; set back to Unity's defaults by Engine.Reset.</summary>
    internal static class ServicesState
    {
        internal const int DefaultScreenWidth = 1280;
        internal const int DefaultScreenHeight = 720;

        internal static readonly List<string> OpenedUrls = new List<string>();
        internal static int TargetFrameRate = -1;
        internal static int VSyncCount = 1;
        internal static int ScreenWidth = DefaultScreenWidth;
        internal static int ScreenHeight = DefaultScreenHeight;
        internal static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static ServicesState()
        {
            Engine.OnReset += Reset;
        }

        internal static void Touch() { }

        static void Reset()
        {
            OpenedUrls.Clear();
            TargetFrameRate = -1;
            VSyncCount = 1;
            ScreenWidth = DefaultScreenWidth;
            ScreenHeight = DefaultScreenHeight;
            Resources.Clear();
        }
    }

    public static partial class Application
    {
        /// <summary>Prints the address and records it (see OpenedUrls); nothing is opened.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Application.OpenURL: " + url);
            ServicesState.OpenedUrls.Add(url);
        }

        /// <summary>Test hook: every address passed to OpenURL since the last Engine.Reset, in order.</summary>
        public static IReadOnlyList<string> OpenedUrls => ServicesState.OpenedUrls;

        /// <summary>Requested frame rate (-1 = platform default, as in Unity). The host steps frames of 1/targetFrameRate s (Engine.FrameSeconds) while it is set between 1 and 59, else of 1/60 s.</summary>
        public static int targetFrameRate
        {
            get => ServicesState.TargetFrameRate;
            set => ServicesState.TargetFrameRate = value;
        }
    }

    public static class QualitySettings
    {
        /// <summary>Vertical sync setting (Unity's default quality level uses 1).</summary>
        public static int vSyncCount
        {
            get => ServicesState.VSyncCount;
            set => ServicesState.VSyncCount = Math.Clamp(value, 0, 4);
        }
    }

    public static class Screen
    {
        /// <summary>Screen width in pixels (1280 unless the host calls SetResolution).</summary>
        public static int width => ServicesState.ScreenWidth;

        /// <summary>Screen height in pixels (720 unless the host calls SetResolution).</summary>
        public static int height => ServicesState.ScreenHeight;

        /// <summary>Host/test hook (Unity's own call): sets the screen size in pixels.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Screen size must be positive.");
            ServicesState.ScreenWidth = width;
            ServicesState.ScreenHeight = height;
        }
    }

    public static class Resources
    {
        /// <summary>Host/test hook: makes obj loadable under path ("Folder/Name", no extension; case-insensitive).</summary>
        public static void Register(string path, Object obj)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            ServicesState.Resources[Normalize(path)] = obj;
        }

        /// <summary>The object registered under path, or null when there is none (or it was destroyed), as in Unity.</summary>
        public static Object Load(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (ServicesState.Resources.TryGetValue(Normalize(path), out Object obj) && obj != null)
                return obj;
            return null;
        }

        static string Normalize(string path)
        {
            return path.Replace('\\', '/').Trim().Trim('/');
        }
    }
}
