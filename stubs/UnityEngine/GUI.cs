// Stand-in for Unity's immediate-mode GUI and legacy text components (not the real engine): GUILayout labels are recorded for tests; GUIText and TextMesh hold their text.
using System;

namespace UnityEngine
{
	/// <summary>How a GUI control looks in one state.</summary>
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor;
	}

	/// <summary>The look of a GUI control.</summary>
	public class GUIStyle
	{
		/// <summary>Look in the normal state.</summary>
		public GUIStyleState normal = new GUIStyleState();
		/// <summary>Font size in points (0 = the font's default).</summary>
		public int fontSize;
	}

	/// <summary>Automatic-layout GUI calls; nothing is drawn, the labels are recorded.</summary>
	public static class GUILayout
	{
		static GUILayout()
		{
			Engine.OnReset += () => { LastLabelText = null; LastLabelStyle = null; LabelCount = 0; };
		}

		/// <summary>Test hook: text of the most recent label.</summary>
		public static string LastLabelText { get; private set; }
		/// <summary>Test hook: style of the most recent label.</summary>
		public static GUIStyle LastLabelStyle { get; private set; }
		/// <summary>Test hook: labels drawn since the last reset.</summary>
		public static int LabelCount { get; private set; }

		public static void Label(string text, GUIStyle style)
		{
			if (style == null)
				throw new ArgumentNullException("style");
			LastLabelText = text;
			LastLabelStyle = style;
			LabelCount++;
		}
	}

	/// <summary>Legacy screen text (a GUIElement).</summary>
	public class GUIText : Behaviour
	{
		public string text = "";
	}

	/// <summary>3D text in the scene.</summary>
	public class TextMesh : Component
	{
		public string text = "";
	}
}
