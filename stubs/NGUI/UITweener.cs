// Stand-in for NGUI's tweens (not the real library): while enabled a tween runs its factor from 0 to 1 over its duration, applies from..to (scale, position or alpha), disables itself at the end and sends its finish notice; Reset() rewinds it.
using UnityEngine;

/// <summary>
/// Base of the tweens. Enabled-driven: it advances in Update while enabled, in real (unscaled) time as
/// NGUI's tweens do by default, so pausing or slowing the game does not hold them. Reset() rewinds to
/// the start and applies it; reaching the end applies `to` and turns the tween off.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>Seconds from start to end.</summary>
	public float duration = 1f;

	/// <summary>NGUI's finish notice: at the end, callWhenFinished is sent to eventReceiver (with this tween).</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor;

	/// <summary>How far the tween is, 0 (start) to 1 (end).</summary>
	public float tweenFactor { get { return mFactor; } }

	/// <summary>Rewinds to the start and applies it at once.</summary>
	public void Reset()
	{
		mFactor = 0f;
		Sample(mFactor);
	}

	protected void Update()
	{
		float step = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
		mFactor += step;
		if (mFactor >= 1f)
		{
			mFactor = 1f;
			Sample(1f);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Sample(mFactor);
		}
	}

	void Sample(float factor)
	{
		OnUpdate(factor < 0f ? 0f : (factor > 1f ? 1f : factor));
	}

	/// <summary>Applies the tweened value for a factor in 0..1.</summary>
	protected abstract void OnUpdate(float factor);
}

/// <summary>Tweens transform.localScale from `from` to `to`.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens transform.localPosition from `from` to `to`.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens the alpha of the widget on its object (UILabel, UISprite, UITexture), or a kept alpha value when there is none.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[SerializeField] float mAlpha = 1f;

	/// <summary>The current alpha: the widget's colour alpha, or the kept value without a widget.</summary>
	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.alpha : mAlpha;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.alpha = value;
			else mAlpha = value;
		}
	}

	protected override void OnUpdate(float factor)
	{
		alpha = from * (1f - factor) + to * factor;
	}
}
