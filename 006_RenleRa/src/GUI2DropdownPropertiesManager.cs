/*
 * Applies shared colors to a Dropdown's normal and highlighted tints, once at Start or every frame
 * when updateEveryFrame is set, using the Dropdown on the same object if none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI2DropdownPropertiesManager : MonoBehaviour {
	
	public Dropdown 	dropdownObj;
	public VariableColor	normalColor;	public string		normalColorVariableName;
	public VariableColor	highlightedColor;	public string	highlightedColorVariableName;
	
	
	public bool 		updateEveryFrame;
	
	private void Awake() {
		if(dropdownObj == null) {
			dropdownObj 		= GetComponent<Dropdown>();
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
		if(dropdownObj != null) {
			// ColorBlock is a struct, so the edited copy must be assigned back for the change to
			// apply.
			ColorBlock 		block		= dropdownObj.colors;
			if(normalColor != null) {
				block.normalColor 		= normalColor.value;
			}
			
			if(highlightedColor != null) {
				block.highlightedColor 	= highlightedColor.value;
			}
			
			dropdownObj.colors 		= block;
		}
	}
}
