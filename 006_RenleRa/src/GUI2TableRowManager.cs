/*
 * One row of a GUI2TableManager: its text cells, toggle cells and background. A cell is found by
 * the name of its object; a date cell can also keep the date it shows, which sorting then uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUI2TableRowManager : MonoBehaviour {
	public List <GUI2TextFieldManager>		textFields;
	public List <GUI2ToggleManager>			toggleFields;
	public Image 							rowBG;
	
	private Dictionary <int, DateTime>		dates 		= new Dictionary <int, DateTime>();
	
	protected virtual void Start() {
	}
	
	public void SetTextField(int inIndex, string inValue) {
		textFields[inIndex].textField.text 	= inValue;
	}
	
	public int GetTextFieldIndex(string inName) {
		return textFields.FindIndex(field => field.name == inName);
	}
	
	public void SetTextDate(int inIndex, DateTime inDate) {
		dates[inIndex] 						= inDate;
	}
	
	public bool TryGetTextDate(int inIndex, out DateTime outDate) {
		return dates.TryGetValue(inIndex, out outDate);
	}
	
	public string GetTextFieldValue(int inIndex) {
		return textFields[inIndex].textField.text;
	}
	
	public bool GetToggleValue(int inIndex) {
		return toggleFields[inIndex].toggle.isOn;
	}
	
	public void SetToggle(int inIndex, bool inValue) {
		toggleFields[inIndex].SetValue(inValue);
	}
}
