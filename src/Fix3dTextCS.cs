using UnityEngine;


/// <summary>
/// Fixes Arabic text within a 3D Text game object. Attach this to the object, and set the text.
/// </summary>
public class Fix3dTextCS : MonoBehaviour {

	/// <summary>
	/// The text to be fixed.
	/// </summary>
	public string text;
	
	/// <summary>
	/// Keep the tashkeel?
	/// </summary>
	public bool tashkeel = true;
	
	/// <summary>
	/// Use Hindu numbers?
	/// </summary>
	public bool hinduNumbers = true;

	/// <summary>
	/// Read the given text, fix it and display it within the object.
	/// </summary>
	void Start () {
		// Needs a TextMesh on the same object. The text is fixed only once, so later changes to
		// text are not shown.
		gameObject.GetComponent<TextMesh>().text = ArabicSupport.ArabicFixer.Fix(text, tashkeel, hinduNumbers);
	}
}
