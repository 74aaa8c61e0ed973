// Stand-in for NGUI's UICamera (not the real library): one finger of touch input; a press, release or tap on a widget sends it OnPress(true/false) and OnClick as NGUI does, and hoveredObject is the widget held.
using System;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>The widget under the finger while one is held; null when nothing is touched.</summary>
	public static GameObject hoveredObject;

	static GameObject s_pressed;

	static UICamera()
	{
		Engine.OnReset += () => { hoveredObject = null; s_pressed = null; };
	}

	// ------------------------------------------------------------ host/test hooks

	/// <summary>Puts the finger down on the active object of that name (or path "Parent/Child").</summary>
	public static void Press(string widgetName)
	{
		Press(FindWidget(widgetName));
	}

	/// <summary>Puts the finger down on the widget: it becomes hoveredObject and gets OnPress(true).</summary>
	public static void Press(GameObject widget)
	{
		if (widget == null) throw new ArgumentNullException("widget", "No widget to press (missing or destroyed)");
		if (!widget.activeInHierarchy) throw new InvalidOperationException("Widget '" + widget.name + "' is not active, so it cannot be touched");
		if (s_pressed != null) throw new InvalidOperationException("Widget '" + s_pressed.name + "' is still held; release it first");
		s_pressed = widget;
		hoveredObject = widget;
		widget.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Lifts the finger over the object of that name: the held widget gets OnPress(false),
	/// then OnClick when the finger is lifted over that same (still active) widget.</summary>
	public static void Release(string widgetName)
	{
		GameObject over = (s_pressed != null && s_pressed.name == widgetName) ? s_pressed : GameObject.Find(widgetName);
		Release(over);
	}

	/// <summary>Lifts the finger over the given object (null: over nothing).</summary>
	public static void Release(GameObject widget)
	{
		if (ReferenceEquals(s_pressed, null)) throw new InvalidOperationException("No widget is held, so there is nothing to release");
		GameObject pressed = s_pressed;
		s_pressed = null;
		try
		{
			if (pressed != null) pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			// NGUI sends OnClick only when the touch ends over the object it began on.
			if (pressed != null && widget == pressed && pressed.activeInHierarchy)
				pressed.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			hoveredObject = null;
		}
	}

	/// <summary>Press and release on the object of that name: OnPress(true), OnPress(false), OnClick.</summary>
	public static void Tap(string widgetName)
	{
		Tap(FindWidget(widgetName));
	}

	public static void Tap(GameObject widget)
	{
		Press(widget);
		Release(widget);
	}

	static GameObject FindWidget(string widgetName)
	{
		GameObject go = GameObject.Find(widgetName);
		if (go == null) throw new ArgumentException("No active widget named '" + widgetName + "'", "widgetName");
		return go;
	}
}
