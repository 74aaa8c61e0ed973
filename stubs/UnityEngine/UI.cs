// Stand-in for Unity's UI Image (not the real engine): a UI graphic that shows a sprite.
namespace UnityEngine.UI
{
	/// <summary>Shows a sprite on a UI canvas.</summary>
	public class Image : Behaviour
	{
		/// <summary>The sprite shown.</summary>
		public Sprite sprite { get; set; }
	}
}
