/*
 * Fills a Text with underscores as long as the translation of key in the current gameplay
 * language, refreshing whenever that language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI2LineSetter : MonoBehaviour {
	public string 								key;
	
	private Text 								textUI;
	private string								LastLanguage 	= string.Empty;

	
	private void Awake() {
		if(textUI == null) {
			textUI 		= gameObject.GetComponent<Text>();
		}
	}
	
	private void Update() {
		CheckLanguage();
	}
	
	private void CheckLanguage() {
		if(LastLanguage != PosPrefsManager.GetGameplayLanguage()) {
			UpdateText();
		}
	}
	
	public void ChangeKey(string key) {
		this.key 					= key;
		
		UpdateText();
	}
	
	private void UpdateText() {
		// Only the length of the translation is kept, e.g. a five-character translation shows
		// "_____".
		int						length		= PosTranslator.GetValue( key, key).Length;
		
		textUI.text 				= new string('_', length);
		
		LastLanguage 				= PosPrefsManager.GetGameplayLanguage();
	}
}
