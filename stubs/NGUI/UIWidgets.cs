// Stand-in for NGUI's widgets (not the real library): UILabel keeps its text, UISprite its sprite name, UITexture its texture, each with a colour whose alpha TweenAlpha drives.
using UnityEngine;

/// <summary>Base of the drawn widgets: a colour (white by default); its alpha is what TweenAlpha fades.</summary>
public abstract class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = new Color(1f, 1f, 1f, 1f);

	public Color color { get { return mColor; } set { mColor = value; } }

	/// <summary>The colour's alpha (0 transparent, 1 opaque).</summary>
	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	/// <summary>The shown text; null is stored as an empty string.</summary>
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";

	/// <summary>Name of the atlas sprite shown.</summary>
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	/// <summary>The texture shown.</summary>
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}
