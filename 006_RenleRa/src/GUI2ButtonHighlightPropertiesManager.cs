/*
 * Drives one button's look from three flags, disabled, hovering and highlighted: each setter
 * stores its flag and then refreshes both the image sprite and the text color. Visuals come from
 * its own fields or, with useGlobalSettings, from values copied once in Awake from the group's
 * GUI2ButtonHighlightManager, which also routes highlight requests so siblings get cleared. State
 * priority is disabled, then hover, then highlighted, then unselected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUI2ButtonHighlightPropertiesManager : MonoBehaviour {
	
	public bool isDisabled;
	public bool isHighlighted;
	public bool isHovering;
	
	public Image imageObj;
	public Text textObj;
	public GradientColor textGradientObj;
	
	[Space]
	public bool useGlobalSettings;
	/// <summary>
	/// Needed when useGlobalSettings is set or HighlightButton is called, because Awake and
	/// HighlightButton use it without a null check.
	/// </summary>
	public GUI2ButtonHighlightManager highlightManager;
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
	public VariableColor 		disabledTextColor;
	public VariableColor 		hoverTextColor;
	
	[Space]
	public bool 		useTextGradientColor;
	public VariableColor 		selectedTextGradientSecondColor;
	public VariableColor 		unselectedTextGradientSecondColor;
	public VariableColor 		disabledTextGradientSecondColor;
	public VariableColor 		hoverTextGradientSecondColor;
	
	private void Awake() {
		// The copy happens once, here, so values changed on the manager afterward are not picked
		// up by this button.
		if(useGlobalSettings) {
			useSprite 				= highlightManager.useSprite;
			selectedSprite 			= highlightManager.selectedSprite;
			unselectedSprite 		= highlightManager.unselectedSprite;
			hoverSprite 			= highlightManager.hoverSprite;
			disabledSprite 			= highlightManager.disabledSprite;
			
			useTextColor			= highlightManager.useTextColor;
			selectedTextColor 		= highlightManager.selectedTextColor;
			unselectedTextColor 	= highlightManager.unselectedTextColor;
			hoverTextColor 			= highlightManager.hoverTextColor;
			disabledTextColor 		= highlightManager.disabledTextColor;
			
			useTextGradientColor				= highlightManager.useTextGradientColor;
			selectedTextGradientSecondColor 	= highlightManager.selectedTextGradientSecondColor;
			unselectedTextGradientSecondColor 	= highlightManager.unselectedTextGradientSecondColor;
			hoverTextGradientSecondColor 		= highlightManager.hoverTextGradientSecondColor;
			disabledTextGradientSecondColor 	= highlightManager.disabledTextGradientSecondColor;
		}
	}
	
	private void Start() {
	}
	
	private void Update() {
	}
	
	public void DeselectUIObject() {
		// Clearing the EventSystem selection drops navigation focus from whatever object held it.
		EventSystem.current.SetSelectedGameObject(null);
	}
	
	public void SetDisabledState(bool inState) {
		// The argument means enabled: SetDisabledState(true) clears isDisabled and
		// SetDisabledState(false) sets it.
		isDisabled = !inState;
		UpdateButtonSprite();
		UpdateButtonText();
	}
	
	public void HighlightButton() {
		// Goes through the manager with multi-select off, so every other button in its list is
		// unhighlighted and this one highlighted if it is in that list.
		highlightManager.SetHighlightState(this, true, false);
	}
	
	public void SetHighlightState(bool inState) {
		isHighlighted = inState;
		UpdateButtonSprite();
		UpdateButtonText();
	}
	
	public void SetHoverState(bool inState) {
		isHovering = inState;
		UpdateButtonSprite();
		UpdateButtonText();
	}
	
	/// <summary>
	/// Gradient colors are used only when both useTextColor and useTextGradientColor are set, and
	/// then only textGradientObj is written, never textObj. A state is taken only when both of its
	/// colors are non-null; otherwise the next state in priority is tried.
	/// </summary>
	public void UpdateButtonText() {
		// If there is a text color, set it to the correct state.
		if(useTextColor) {
			// Set the color for a gradient.
			if(useTextGradientColor) {
				// Disabled falls back to the unselected colors; if those are missing too, the
				// gradient keeps whatever it showed before.
				if(isDisabled) {
					// Set to disabled
					if( disabledTextColor != null 
						&& disabledTextGradientSecondColor != null
					) {
						textGradientObj.firstColor 		= disabledTextColor.value;
						textGradientObj.secondColor 		= disabledTextGradientSecondColor.value;
					} else if(unselectedTextColor != null
						&& unselectedTextGradientSecondColor != null) {
						textGradientObj.firstColor 		= unselectedTextColor.value;
						textGradientObj.secondColor 		= unselectedTextGradientSecondColor.value;
					}
				}
				else if(isHovering
					&& hoverTextColor != null
					&& hoverTextGradientSecondColor != null
				) {
					// Set to a hovered state.
					textGradientObj.firstColor 		= hoverTextColor.value;
					textGradientObj.secondColor 	= hoverTextGradientSecondColor.value;
				} else if(isHighlighted
					&& selectedTextColor != null
					&& selectedTextGradientSecondColor != null
				) {
					// Set to the highlighted state.
					textGradientObj.firstColor 		= selectedTextColor.value;
					textGradientObj.secondColor 	= selectedTextGradientSecondColor.value;
				} else {
					// Set to unselected.
					if(unselectedTextColor != null
						&& unselectedTextGradientSecondColor != null) {
						textGradientObj.firstColor 		= unselectedTextColor.value;
						textGradientObj.secondColor 	= unselectedTextGradientSecondColor.value;
					}
				}
			} 
			// Otherwise, just set the regular color.
			else {
				// Same priority as the gradient branch with single colors, e.g. hovering and
				// highlighted with no hover color shows the selected color.
				if(isDisabled) {
					// Set to disabled
					if(disabledTextColor != null) {
						textObj.color 					= disabledTextColor.value;
					} else if(unselectedTextColor != null) {
						textObj.color 					= unselectedTextColor.value;
					}
				}
				else if(isHovering && hoverTextColor != null) {
					// Set to a hovered state.
					textObj.color 					= hoverTextColor.value;
				} else if(isHighlighted && selectedTextColor != null) {
					// Set to the highlighted state.
					textObj.color 					= selectedTextColor.value;
				} else {
					// Set to unselected.
					if(unselectedTextColor != null) {
						textObj.color 					= unselectedTextColor.value;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sprite choice follows the same priority as the text; with useSprite off the image is never
	/// touched, and a missing unselected sprite leaves the current sprite in place.
	/// </summary>
	public void UpdateButtonSprite() {
		// If there is a sprite, set it to the correct state.
		if(useSprite) {
			if(isDisabled) {
				// Disabled
				if(disabledSprite != null) {
					imageObj.sprite 					= disabledSprite;
				} else if(unselectedSprite != null) {
					imageObj.sprite 					= unselectedSprite;
				}
			}
			else if(hoverSprite != null && isHovering) {
				// Hover
				imageObj.sprite 						= hoverSprite;
			} else if(selectedSprite != null && isHighlighted) {
				// Highlighted
				imageObj.sprite 						= selectedSprite;
			} else {
				// Unselected
				if(unselectedSprite != null) {
					imageObj.sprite 					= unselectedSprite;
				}
			}
		}
	}
}
