/*
 * A table row for one tournament that colors its background from rowColors by state, with
 * highlight taking priority over hover; clicking it forwards the selection to its
 * TournamentListManager.
 */
using UnityEngine;

using UnityEngine.UI;

using SYNETOR.Unity;
using SYNETOR.Unity.DB.MasterRepository;
using SYNETOR.Client2;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.DTO;


public class TournamentListEntryManager : GUI2TableRowManager
{
	public TournamentDTO tournament;

	public TournamentListManager tournamentListManager;
	
	public VariableColorGroup rowColors;
	
	public bool isDisabled;
	public bool isHighlighted;
	public bool isHovering;
	
	public virtual void SelectEntry()
	{
		tournamentListManager.SelectEntry(this);
	}
	
	public void DeselectUIObject()
	{
		
	}
	
	public void SetDisabledState(bool inState)
	{
		// The flag is inverted: SetDisabledState(true) marks the entry as enabled.
		isDisabled = !inState;
		UpdateButtonSprite();
		UpdateButtonText();
	}
	
	public void HighlightButton()
	{
		
	}
	
	//set the sprite swapping states
	public void SetHighlightState(bool inState)
	{
		isHighlighted = inState; 
		
		UpdateButtonSprite();
		UpdateButtonText();
	}
	
	public void SetHoverState(bool inState)
	{
		isHovering=inState;
		
		UpdateButtonSprite();
		UpdateButtonText();
	}
	
	
	public void UpdateButtonText()
	{
	}
	//color the sprite depending on the state of the button
	public void UpdateButtonSprite()
	{
		// A disabled entry leaves the row color as it is.
		if(isDisabled)
		{
		}
		else
		{
			if(isHighlighted)
			{
				// Highlight wins over hover, and hover wins over the plain background color.
				rowBG.color = rowColors.GetColor("TournamentBGHighlight");
			}
			else if(isHovering)
			{
				rowBG.color = rowColors.GetColor("TournamentBGHover");
			}
			else
			{
				rowBG.color = rowColors.GetColor("TournamentBG");
			}
		}
	}
}
