/*
 * Applies shared colors to an InputField's normal and highlighted tints and its text selection
 * color, once at Start or every frame when updateEveryFrame is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI2InputFieldPropertiesManager : MonoBehaviour {
	
	public InputField 	inputFieldObj;
	public VariableColor	normalColor;	public string		normalColorVariableName;
	public VariableColor	selectionColor;	public string		selectionColorVariableName;
	public VariableColor	highlightedColor;	public string	highlightedColorVariableName;
	
	
	public bool 		updateEveryFrame;
	
	private void Awake() {
		if(inputFieldObj == null) {
			// Falls back to the InputField on this object when none is assigned.
			inputFieldObj 		= GetComponent<InputField>();
		}
	}
				
	private void Start() {
		if(!updateEveryFrame) {
			UpdateProperties();
		}
	}
	
	private void Update() {
		if(updateEveryFrame) {
			UpdateProperties();
		}
	}
	
	private void UpdateProperties() {
		if(inputFieldObj != null) {
			// The ColorBlock copy is written back before the selection color, which is set
			// directly on the field.
			ColorBlock 		block		= inputFieldObj.colors;
			if(normalColor != null) {
				block.normalColor 		= normalColor.value;
			}
			
			if(highlightedColor != null) {
				block.highlightedColor 	= highlightedColor.value;
			}
			
			inputFieldObj.colors 		= block;
			
			if(selectionColor != null) {
				inputFieldObj.selectionColor 		= selectionColor.value;
			}
		}
	}
}
