/*
 * Localizes a Dropdown's caption and option labels: every frame it compares the gameplay language
 * with the last one applied and, on a change, translates each entry of keys by position, with the
 * key itself as fallback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUI2DropdownTextSetter : MonoBehaviour {
	public string 								key;
	public string 								defaultKey;
	
	public bool 								forceUppercase;
	
	public Dropdown 							dropdownUI;
	public List <string>						keys;
	
	private string		LastLanguage 	= string.Empty;
	
	private void Awake() {
		if(dropdownUI == null) {
			dropdownUI 		= gameObject.GetComponent<Dropdown>();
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
		// keys must hold at least as many entries as the dropdown has options, since both the
		// caption and each option index it directly.
		dropdownUI.captionText.text		= PosTranslator.GetValue( keys[dropdownUI.value], keys[dropdownUI.value]);
		
		if(forceUppercase) {
			dropdownUI.captionText.text		= dropdownUI.captionText.text.ToUpper();
		}
		
		for(int i = 0; i < dropdownUI.options.Count; i++) {
			dropdownUI.options[i].text		= PosTranslator.GetValue( keys[i], keys[i]);
		
			if(forceUppercase) {
				dropdownUI.options[i].text		= dropdownUI.options[i].text.ToUpper();
			}
		}
		
		// Recording the language last stops the per-frame check from translating again until the
		// language changes.
		LastLanguage 				= PosPrefsManager.GetGameplayLanguage();
	}
	
	public void ResetToDefaultKey() {
		key			= defaultKey;
		UpdateText();
	}
}
