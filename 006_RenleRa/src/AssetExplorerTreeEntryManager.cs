/*
 * Tree row for one database category: it can make its category the explorer's current directory,
 * and it toggles an expand state that runs a GUI2 transition and swaps the expand button's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetExplorerTreeEntryManager : AssetExplorerHighlightableEntryManager {
	[Space]
	public bool 				isExpanded;
	public Image 				expandButton;
	public Sprite 				expandedSprite;
	public Sprite 				notExpandedSprite;
	
	[Space]
	public GUI2TransitionManager 	transitionManager;
	public GUI2Transition 			transition;
	[Space]
	public bool 					hasSubdirectory;
	public GUI2TableManager			subTable;
	[Space]
	public DatabaseCategoryManager			directory;
	public AssetExplorerManager				explorer;
	
	protected override void Start() {
		base.Start();
		UpdateButton();
	}
	
	public void SetDirectory() {
		explorer.SetCurrentDirectory(this);
	}
	
	public void ToggleGroupExpansion() {
		// Flip before the transition and UpdateButton so both read the new state.
		isExpanded = !isExpanded;
		transitionManager.SetTransition(string.Empty, isExpanded);
		UpdateButton();
	}
	
	public void UpdateButton() {
		expandButton.enabled 	= hasSubdirectory;
		if(isExpanded) {
			expandButton.sprite 	= expandedSprite;
		} else {
			expandButton.sprite 	= notExpandedSprite;
		}
	}
}
