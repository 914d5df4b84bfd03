/*
 * Shows a translated text in a Text component: the key is looked up through PosTranslator, and,
 * for a token key, each token's placeholder in the text is replaced by its value. The text is set
 * again whenever the gameplay language changes, as GUI2LineSetter and GUI2DropdownTextSetter do.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUI2TextFieldManager : MonoBehaviour {
	public string 								key;
	public string 								defaultKey;
	
	public bool 								forceUppercase;
	
	public Text 								textField;
	public List <GUI2TokenSetterTokenData>		tokens;
	
	private bool		useTokens;
	private string		LastLanguage 	= string.Empty;
	
	private void Awake() {
		if(textField == null) {
			textField 		= gameObject.GetComponent<Text>();
		}
	}
	
	private void Update() {
		CheckLanguage();
	}
	
	private void CheckLanguage() {
		if(LastLanguage != PosPrefsManager.GetGameplayLanguage() && !string.IsNullOrEmpty(key)) {
			UpdateText();
		}
	}
	
	public void SetKey(string key) {
		this.key 					= key;
		useTokens 					= false;
		UpdateText();
	}
	
	public void ResetToDefaultKey() {
		SetKey(defaultKey);
	}
	
	public void SetTokenKey(string key) {
		this.key 					= key;
		useTokens 					= true;
		UpdateText();
	}
	
	public void SetTokenValue(string token, string value, bool applyNow) {
		GUI2TokenSetterTokenData data = tokens.Find(t => t.token == token);
		if(data == null) {
			data 					= new GUI2TokenSetterTokenData();
			data.token 				= token;
			tokens.Add(data);
		}
		data.value 					= value;
		
		if(applyNow) {
			UpdateText();
		}
	}
	
	public void SetTokenList(List <GUI2TokenSetterTokenData> tokens, bool applyNow) {
		this.tokens 				= tokens;
		
		if(applyNow) {
			UpdateText();
		}
	}
	
	private void UpdateText() {
		string text 				= PosTranslator.GetValue(key, key) ?? string.Empty;
		
		if(useTokens) {
			foreach(GUI2TokenSetterTokenData token in tokens) {
				if(!string.IsNullOrEmpty(token.token)) {
					text 			= text.Replace(token.token, token.value);
				}
			}
		}
		
		if(forceUppercase) {
			text 					= text.ToUpper();
		}
		
		textField.text 				= text;
		
		LastLanguage 				= PosPrefsManager.GetGameplayLanguage();
	}
}
