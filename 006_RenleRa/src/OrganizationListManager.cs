/*
 * Shows the player's favourite organizations as toggleable rows and lets several be selected for
 * removal. Update polls the tournament directory's favourite-organizations counter and rebuilds
 * the rows whenever it changes, restoring the toggle of every alias still selected. Selected
 * aliases live in selectedOrganizationList: row toggles grow and shrink it, and it decides whether
 * the remove button is enabled. RemoveSelectedOrganizations removes one selected favourite per
 * call, and once the selection is empty it asks the directory to rebuild its lists.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.DTO;

using SYNETORData = SYNETOR.Online2.SYNETORData;



public class OrganizationListManager : MonoBehaviour
{
	public string menuName				= "MyOrganizationsList";

	public List<string> monthList;

	private string organizationListEntryPrefabName		= "TournamentListEntry";

	public string header;
	public List<GUI2TokenSetterTokenData> headerTokens;
	public GUI2TextFieldManager headerObj;
	public string headerSubtitle;
	public GUI2TextFieldManager headerSubtitleObj;
	public List<GUI2TokenSetterTokenData> headerSubtitleTokens;

	public Button removeButton;
	public GUI2ButtonHighlightPropertiesManager removeButtonGradient;

	public InputField searchField;
	public MenuManager searchFieldTransition;

	public IList<InstanceID<IOrganization>> organizationData;
	public List<string> selectedOrganizationList;
	public GUI2TableManager organizationList;

	public TournamentMenuManager tournamentMenuManager;
	public MenuManager menuManager;

	// Updates
	public int updateCounter;
	public bool isReservationList;
	
	public ETPGMainMenu2 mainMenu;
	
	//--------------------
	// MonoBehaviour Functions
	//--------------------
	
	void Awake()
	{
		if( tournamentMenuManager == null )
		{
			tournamentMenuManager			= GameObject.Find( "TournamentMenuManager" ).GetComponent<TournamentMenuManager>();
		}

		if( menuManager == null )
		{
			menuManager						= GetComponent<MenuManager>();
		}

		InitializeTournamentListManager();
	}
	
	
	void Start()
	{
	}
	
	
	void Update()
	{
		//----------------
		// Update Tournament List
		//----------------
		if( tournamentMenuManager.tournamentDirectory.updateFavoriteOrganizationsCounter != updateCounter )
		{
			updateCounter					= tournamentMenuManager.tournamentDirectory.updateFavoriteOrganizationsCounter;
			UpdateOrganizationList();
		}

		//----------------
		// Update Remove Button State
		//----------------
		if( selectedOrganizationList == null || selectedOrganizationList.Count <= 0 )
		{
			removeButton.interactable		= false;
			removeButtonGradient.SetDisabledState( false );
		}
		else
		{
			removeButton.interactable		= true;
			removeButtonGradient.SetDisabledState( true );
		}
	}


	//--------------------
	// Button Manager Functions
	//--------------------

	public void AddOrganizationToSelectedList( string inOrganization )
	{
		if( selectedOrganizationList == null )
		{
			selectedOrganizationList			= new List<string>();
		}

		// A linear scan by value keeps each alias stored only once, so a repeated toggle-on adds
		// nothing.
		string foundOrg						= null;
		for( int i = 0; i < selectedOrganizationList.Count; i++ )
		{
			if( selectedOrganizationList[i].Equals( inOrganization ) )
			{
				foundOrg					= selectedOrganizationList[i];
			}
		}

		if( foundOrg == null )
		{
			selectedOrganizationList.Add( inOrganization );
		}
	}


	//--------------------
	// OrganizationListManager Functions
	//--------------------

	private void ClearOrganizationList()
	{
		organizationList.Clear();
	}
    
	public void Display( bool inState )
	{
		tournamentMenuManager.Display( menuName, inState );

		if( inState == false )
		{
			// Hiding this list also hides the organizations panel and returns to the main menu;
			// showing it does neither.
			tournamentMenuManager.Display( "PanelOrganizations", inState );
			mainMenu.ShowMain();
		}
	}
    
	public void FilterList( string inFilter )
	{
		organizationList.FilterList( 0, inFilter );
	}
    
	/// <summary>
	/// Runs from Awake without null checks, so headerObj and headerSubtitleObj must be assigned.
	/// </summary>
	private void InitializeTournamentListManager()
	{
		headerObj.SetTokenKey( header );
		headerSubtitleObj.SetTokenKey( headerSubtitle );
	}
	
    
	public GameObject InstantiateObject( string inName, string inPrefabName, string inPath, Transform inParent )
	{
		GameObject newObject					= null;
		// The path is built as "DynamicLoad/" + inPath + inPrefabName, so inPath "UI/" with "Row"
		// gives "DynamicLoad/UI/Row". This means inPath must end with its own separator.
		UnityEngine.Object loadedPrefab			= Resources.Load( "DynamicLoad/" + inPath + inPrefabName );
		
		if( loadedPrefab != null )
		{
			newObject							= UnityEngine.Object.Instantiate( loadedPrefab ) as GameObject;
			newObject.name						= inName;
            
			//--------------------
			// Set Parent
			//--------------------
			newObject.transform.SetParent( inParent, false );
		}
		else
		{
			// When the resource is missing, the error is logged and null is returned, so callers
			// must check the result.
			Debug.LogError( "Error, could not instantiate resource object " + inName );
		}
		
		return newObject;
	}

	public bool RemoveOrganization( string inOrganization )
	{
		bool foundOrganization					= false;
		IList<InstanceID<IOrganization>> favoriteOrganizations			= SYNETORGlobals.GetFavoriteOrganizations();

		if( favoriteOrganizations != null )
		{
			// Matches by Alias, stops after the first hit, and removes that entry through the
			// directory. It returns false when the list is null or holds no match.
			for( int i = 0; i < favoriteOrganizations.Count && !foundOrganization; i++ )
			{
				if( favoriteOrganizations[i].Alias.Equals( inOrganization ))
				{
					foundOrganization				= true;
					tournamentMenuManager.tournamentDirectory.RemoveFavoriteOrganization( favoriteOrganizations[i] );
				}
			}
		}

		return foundOrganization;
	}

	public void RemoveOrganizationFromSelectedList( string inOrganization )
	{
		for( int i = 0; i < selectedOrganizationList.Count; i++)
		{
			if( selectedOrganizationList[i].Equals( inOrganization ) )
			{
				selectedOrganizationList.RemoveAt( i );
			}
		}
	}

	public void RemoveSelectedOrganizations()
	{
		// Only the first selected alias is dropped per call, whether or not a favourite matched
		// it. An empty selection instead sets the directory's rebuild flags.
		if( selectedOrganizationList.Count > 0 )
		{
			RemoveOrganization( selectedOrganizationList[0] );
			selectedOrganizationList.RemoveAt( 0 );
		}
		else
		{
			tournamentMenuManager.tournamentDirectory.createList					= true;
			tournamentMenuManager.tournamentDirectory.createFavoriteOrganizationsList = true;
		}
	}

	public void SelectEntry( OrganizationListEntryManager inEntry )
	{
		// Text field 0 holds the alias, so the selection is keyed by alias rather than by row
		// position.
		if( inEntry.GetToggleValue(0) )
		{
			AddOrganizationToSelectedList( inEntry.GetTextFieldValue(0) );
		}
		else
		{
			RemoveOrganizationFromSelectedList( inEntry.GetTextFieldValue(0) );
		}
	}

	public void DisplayOrganizationList()
	{
		mainMenu.DisplayOrganiationList();
	}

	public void DisplayOrganization( OrganizationListEntryManager inEntry )
	{
	}

	public void SetAsDefaultMenu( bool inState )
	{
		tournamentMenuManager.SetDefaultMenu( menuName, inState );
	}

	private void UpdateOrganizationList()
	{
		// Rows are rebuilt from scratch each time, and toggles are reapplied from
		// selectedOrganizationList so the selection survives a refresh.
		ClearOrganizationList();
		organizationData			= SYNETORGlobals.GetFavoriteOrganizations();

		if( organizationData != null )
		{
			for( int i = 0; i < organizationData.Count; i++ )
			{
				OrganizationListEntryManager newRow		= organizationList.CreateRow( organizationData[i].Alias ) as OrganizationListEntryManager;
				newRow.SetTextField( 0, organizationData[i].Alias );
				newRow.organizationListManager		= this;

				for( int j = 0; j < selectedOrganizationList.Count; j++ )
				{
					if( selectedOrganizationList[j].Equals( organizationData[i].Alias ) )
					{
						newRow.SetToggle( 0, true );
					}
				}
			}

			// Sorting and filtering run once, after every row has been added.
			organizationList.SortTable();
			organizationList.FilterList();
		}
	}

	public void ToggleSearch()
	{
		searchField.text						= string.Empty;
		searchField.ForceLabelUpdate();
		searchFieldTransition.SetOpenVisbility( searchFieldTransition.isVisible == false );
	}
}
