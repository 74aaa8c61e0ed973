// Stand-in for NGUI's UISlider (not the real library): a progress bar whose value is kept clamped to 0..1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	[SerializeField] float rawValue = 1f;

	/// <summary>The bar's fill, clamped to 0..1 on every set.</summary>
	public float sliderValue
	{
		get { return rawValue; }
		set { rawValue = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}
