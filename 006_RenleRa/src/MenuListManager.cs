/*
 * Fills a MenuListTableManager with named rows whose text fields carry a label and an index. When
 * a row is clicked, it forwards that row's index together with entryType to the main menu. It also
 * filters rows by label text, toggles a search field, and shows or hides itself through the
 * TournamentMenuManager under menuName.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.DTO;

using SYNETORData = SYNETOR.Online2.SYNETORData;



public class MenuListManager : MonoBehaviour
{
	public string menuName = "TournamentList";

	public string header;
	public GUI2TextFieldManager headerObj;
	public string headerSubtitle;
	public GUI2TextFieldManager headerSubtitleObj;

	public InputField searchField;
	public MenuManager searchFieldTransition;

	public MenuListTableManager table;
	public string entryType;
	public bool hideFavoriteOrganizations;

	public string entryPrefabName = string.Empty;

	public VariableColorGroup organizationsColors;
	public VariableColorGroup favoriteOrganizationsColors;

	public TournamentMenuManager tournamentMenuManager;
	public MenuManager menuManager;

	public ETPGMainMenu2 mainMenu;
	
	//--------------------
	// MonoBehaviour Functions
	//--------------------

	void Awake()
	{
		// Falls back to a scene object named exactly TournamentMenuManager. Without one, Find
		// returns null and GetComponent throws.
		if( tournamentMenuManager == null )
		{
			tournamentMenuManager			= GameObject.Find( "TournamentMenuManager" ).GetComponent<TournamentMenuManager>();
		}

		if( menuManager == null )
		{
			menuManager						= GetComponent<MenuManager>();
		}
	}


	void Start()
	{
		SetupHeader();
	}


	void Update()
	{
	}

	//--------------------
	// TournamentListManager Functions
	//--------------------
	
	public void AddRow( string inString, int inIndex )
	{
		// The row name strips spaces from the label, so "My Club" becomes "Button_MyClub". The
		// cast requires the created row to be a MenuListEntryManager.
		MenuListEntryManager row		= (MenuListEntryManager)table.CreateRow( "Button_" + inString.Replace(" ", string.Empty) );
		row.SetTextField( 0, inString );
		row.SetTextField( 1, inIndex.ToString() );
		row.rowColors					= organizationsColors;
		row.SetHighlightState( false );
	}

	public void AddOrganizationRow( string inString, int inIndex, int isFavorite )
	{
		// Rows with a positive flag always appear, rows with 0 appear only when
		// hideFavoriteOrganizations is false, and negative flags add no row.
		if(isFavorite > 0 || (isFavorite == 0 && hideFavoriteOrganizations == false)) {

			MenuListEntryManager row		= (MenuListEntryManager)table.CreateRow( "Button_" + inString.Replace(" ", string.Empty) );
			row.SetTextField( 0, inString );
			row.SetTextField( 1, inIndex.ToString() );
			row.SetTextField( 2, isFavorite.ToString() );
			// A 0 flag gets favoriteOrganizationsColors and any positive flag gets
			// organizationsColors. Field 2 keeps the flag as text.
			if( isFavorite == 0)
			{
				row.rowColors = favoriteOrganizationsColors;
			}else{
				row.rowColors = organizationsColors;
			}
			row.SetHighlightState( false );
		}
	}
    
	public void ClearList()
	{
		table.Clear();
	}
	    
	public void Display( bool inState )
	{
		tournamentMenuManager.Display( menuName, inState );
	}
    
	public void FilterList( string inFilter )
	{
		for( int i = 0; i < table.rows.Count; i++ )
		{
			// This is a case-insensitive substring match on field 0. An empty filter matches every
			// row, so all rows become active.
			if( table.rows[i].textFields[0].textField.text.ToLower().Contains( inFilter.ToLower() ) )
			{
				table.rows[i].gameObject.SetActive(true);
			}
			else
			{
				table.rows[i].gameObject.SetActive(false);
			}
		}
	}
    
	public void SelectEntry( int inIndex )
	{
		mainMenu.SelectMenuEntry( entryType, inIndex );
	}
    
	public void SetupHeader()
	{
		if( headerObj != null )
		{
			headerObj.SetTokenKey( header );
		}
		if( headerSubtitleObj != null )
		{
			headerSubtitleObj.SetTokenKey( headerSubtitle );
		}
	}
    
	public void ToggleSearch()
	{
		searchField.text						= string.Empty;
		searchField.ForceLabelUpdate();
		// The query is cleared first, then the transition flips to the opposite of its current
		// visibility.
		searchFieldTransition.SetOpenVisbility( searchFieldTransition.isVisible == false );
	}
}
