using UnityEngine;

/// <summary>
/// Example of using the Arabic Support class.
/// </summary>
public class SetArabicTextExample : MonoBehaviour {
	
	/// <summary>
	/// The text to be fixed.
	/// </summary>
	public string text;
	
	/// <summary>
	/// Read the given text, fix it , and display.
	/// </summary>
	void Start () {
		// Shows the raw text and the fixed text together, with tashkeel and Hindu numbers both
		// off.
		gameObject.GetComponent<GUIText>().text = "This sentence (wrong display):\n"+text+"\n\nWill appear correctly as:\n"+ArabicSupport.ArabicFixer.Fix(text, false, false);
	}
}
