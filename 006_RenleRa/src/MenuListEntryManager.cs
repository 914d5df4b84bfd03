/*
 * One clickable row of a menu list. It reports its stored index to its MenuListManager when
 * selected, and it recolours its background from its disabled, highlighted and hover state.
 */
using UnityEngine;
using UnityEngine.UI;

using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;

using SYNETORData = SYNETOR.Online2.SYNETORData;



public class MenuListEntryManager : GUI2TableRowManager
{
	public VariableColorGroup rowColors;
	public MenuListManager menuListManager;



	// State
	public bool isDisabled;
	public bool isHighlighted;
	public bool isHovering;


	public virtual void SelectEntry()
	{
		// Field 1 holds the index written by MenuListManager.AddRow. If it does not parse,
		// TryParse leaves 0, and entry 0 is selected.
		int intValue = 0;
		int.TryParse( GetTextFieldValue(1), out intValue);
		menuListManager.SelectEntry(intValue);
	}

	public void DeselectUIObject()
	{
	}

	//--------------------
	// Button State Functions
	//--------------------

	public void SetDisabledState(bool inState)
	{
		// The argument means enabled: passing true clears isDisabled.
		isDisabled = !inState;
		UpdateButtonSprite();
		UpdateButtonText();
	}

	public void SetHighlightState(bool inState)
	{
		isHighlighted = inState;
		UpdateButtonSprite();
		UpdateButtonText();
	}

	public void SetHoverState(bool inState)
	{
		isHovering = inState;
		UpdateButtonSprite();
		UpdateButtonText();
	}

	public void UpdateButtonText()
	{
	}


	public void UpdateButtonSprite()
	{
		// Priority runs disabled, then highlighted, then hover, then default. A disabled row keeps
		// whatever colour it already had.
		if( isDisabled )
		{
			//----------------
			// Disabled		
			//----------------
		}
		else if( isHighlighted )
		{
			//----------------
			// Selected
			//----------------

			rowBG.color = rowColors.GetColor( "OrganizationBGHighlight" );

		}
		else if( isHovering )
		{
			//----------------
			// Hover
			//----------------

			rowBG.color = rowColors.GetColor( "OrganizationBGHover" );
		}
		else
		{
			//----------------
			// Default
			//----------------
			rowBG.color = rowColors.GetColor( "OrganizationBG" );
		}
	}
}
