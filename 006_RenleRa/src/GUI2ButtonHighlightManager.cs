/*
 * Coordinates a group of highlightable buttons: at start it highlights the button at defaultIndex,
 * and SetHighlightState sets one button's state and, unless multi-select is asked for, clears
 * every other button in the list. Buttons that opt into global settings copy its sprite and color
 * fields during their own Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI2ButtonHighlightManager : MonoBehaviour {
	public List <GUI2ButtonHighlightPropertiesManager>		buttonList;
	/// <summary>
	/// Must be a valid index into buttonList whenever the list is non-empty, since Start indexes it
	/// without a bounds check.
	/// </summary>
	public int												defaultIndex;
	
	[Space]
	public bool 		useSprite;
	public Sprite 		selectedSprite;
	public Sprite 		unselectedSprite;
	public Sprite 		hoverSprite;
	public Sprite 		disabledSprite;
	
	[Space]
	public bool 		useTextColor;
	public VariableColor 		selectedTextColor;
	public VariableColor 		unselectedTextColor;
	public VariableColor 		hoverTextColor;
	public VariableColor 		disabledTextColor;
	
	[Space]
	public bool 		useTextGradientColor;
	public VariableColor 		selectedTextGradientSecondColor;
	public VariableColor 		unselectedTextGradientSecondColor;
	public VariableColor 		hoverTextGradientSecondColor;
	public VariableColor 		disabledTextGradientSecondColor;
	
	private void Start() {
		if(buttonList.Count > 0) {
			buttonList[defaultIndex].SetHighlightState(true);
		}
	}
	
	private void Update() {
	}
	
	public void SetHighlightState(GUI2ButtonHighlightPropertiesManager inButton, bool inState, bool inMultiSelect) {
		for(int i = 0; i < buttonList.Count; i++) {
			if(buttonList[i] == inButton) {
				buttonList[i].SetHighlightState(inState);
			} else if(!inMultiSelect) {
				// Force the highlight if this is not a multi-select highlight manager.
				buttonList[i].SetHighlightState(false);
			}
		}
	}
}
