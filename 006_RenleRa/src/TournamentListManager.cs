/*
 * Builds a table of tournament rows from a TournamentDayEntry and keeps it in step with
 * TournamentDirectory. Update picks one of three modes: the reservation list rebuilds from
 * reservedTournamentList, the search list asks the calendar to search again, and the default list
 * rebuilds from its own data, each when the matching directory counter changes. Each rebuild
 * clears the table, creates a row from a Resources prefab for every tournament, colors reserved
 * rows differently and restores the highlight on the selected tournament. Selecting a row passes
 * the directory's current DTO to TournamentInfoManager and opens the info menu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// One day's tournaments, used as the data source for a list.
/// </summary>
[System.Serializable]
public class TournamentDayEntry
{
	public System.DateTime date;
	
	public List<SYNETOR.Online2.DTO.TournamentDTO> tournamentList;
}

/// <summary>
/// The same class drives the day list, the reservation list and the search results, chosen by
/// isReservationList and isSearchList.
/// </summary>
public class TournamentListManager : MonoBehaviour
{
	public string menuName="TournamentList";
	
	public List<string> monthList;
	
	//my header is different from my sub header
	public string header;
	public List<GUI2TokenSetterTokenData> headerTokens;
	public GUI2TextFieldManager headerObj;

	public string headerSubtitle;
	public GUI2TextFieldManager headerSubtitleObj;
	public List<GUI2TokenSetterTokenData> headerSubtitleTokens;
	
	
	public bool useExtendedEntry;
	
	private string tournamentListEntryPrefabName="TournamentListEntry";
	private string tournamentListEntryExtendedPrefabName="TournamentListEntryExtended";

	//all tournaments in a single day
	public TournamentDayEntry tournamentData;
	
	//all my tournaments for the past days, present and future
	public List<TournamentListEntryManager> tournamentList;
	public Transform tournamentListEntryParentObj;
	
	public GUI2TableManager table;
	
	public VariableColorGroup tournamentColors;
	public VariableColorGroup reservedTournamentColors;
	
	public InputField searchField;
	public MenuManager searchFieldTransition;
	
	public TournamentMenuManager tournamentMenuManager;
	public MenuManager menuManager;
	
	public int updateCounter=0;
	public bool isReservationList;
	public bool isSearchList;
	
	// Use this for initialization
	void Awake()
	{
		if(tournamentMenuManager == null)
		{
			tournamentMenuManager = GameObject.Find("TournamentMenuManager").GetComponent<TournamentMenuManager>();
		}
		if(menuManager == null)
		{
			menuManager = this.GetComponent<MenuManager>();
		}
		
		InitializeTournamentListManager();
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// isReservationList is checked first, so it takes priority when both flags are set.
		if(isReservationList)
		{
			if(tournamentMenuManager.tournamentDirectory.updateReservedCounter != updateCounter)
			{
				updateCounter = tournamentMenuManager.tournamentDirectory.updateReservedCounter;
				
				SetTournamentList(tournamentMenuManager.tournamentDirectory.reservedTournamentList);
			}
		}
		else
		if(isSearchList)
		{
			if(tournamentMenuManager.tournamentDirectory.updateCounter != updateCounter)
			{
				updateCounter = tournamentMenuManager.tournamentDirectory.updateCounter;
				// FindTournaments is expected to feed new results back into the search list.
				tournamentMenuManager.calendarManager.FindTournaments(false);
			}
		}
		else
		{
			if(tournamentMenuManager.tournamentDirectory.updateCounter != updateCounter)
			{
				updateCounter = tournamentMenuManager.tournamentDirectory.updateCounter;
				
				UpdateTournamentList();
			}
		}
	}
	
	public void AddTournament(SYNETOR.Online2.DTO.TournamentDTO inTournament)
	{
		// Creates the day entry and its list on first use; every call rebuilds the whole table.
		if(tournamentData==null)
		{
			tournamentData = new TournamentDayEntry();
		}
		if(tournamentData.tournamentList==null)
		{
			tournamentData.tournamentList = new List<SYNETOR.Online2.DTO.TournamentDTO>();
		}
		
		tournamentData.tournamentList.Add(inTournament);
		
		UpdateTournamentList();
	}
	
	public void Display(bool inState)
	{
		// Passing false keeps the menu group's stored index and default stack unchanged.
		tournamentMenuManager.Display(menuName, inState, false);
		
		//hide the tournament info display
		if(!inState)
		{
			// Hiding the list also hides the info panel and shows the main menu's return button.
			tournamentMenuManager.Display("TournamentInfo", inState, false);
			tournamentMenuManager.tournamentDirectory.mainMenu.ShowTournamentListReturnButton();
		}
	}
	
	public string GetMonth(int inIndex)
	{
		string outString = string.Empty;
		// Returns an empty string for an index outside monthList.
		if(inIndex >= 0 && inIndex < monthList.Count)
		{
			outString = monthList[inIndex];
		}
		return outString;
	}

	public void SetTournamentList(List<SYNETOR.Online2.DTO.TournamentDTO> inTournamentList)
	{
		if(tournamentData == null)
		{
			tournamentData = new TournamentDayEntry();
		}
		// Stores the caller's list object itself, so later changes to it show on the next rebuild.
		tournamentData.tournamentList = inTournamentList;
		
		UpdateTournamentList();
	}

	private void InitializeTournamentListManager()
	{
		// Uses the month names from TournamentMenuManager and adds any rows already under the
		// parent; tournamentList must already exist.
		monthList =  tournamentMenuManager.monthList;
		
		headerObj.SetTokenKey(header);
		headerSubtitleObj.SetTokenKey(headerSubtitle);
		
		TournamentListEntryManager[] tournamentListTransform = tournamentListEntryParentObj.GetComponentsInChildren<TournamentListEntryManager>();
		for(int i=0;i<tournamentListTransform.Length;i++)
		{
			tournamentList.Add(tournamentListTransform[i]);
		}
	}
	
    public GameObject InstantiateObject(string inName, string inPrefabName, string inPath, Transform inParent)
    {
    	GameObject tempObj = null;
		
		// Loads from Resources under "DynamicLoad/" plus inPath plus inPrefabName; returns null
		// and logs when nothing is found.
		Object resourceObj =  Resources.Load("DynamicLoad/"+inPath+inPrefabName);
		if(resourceObj != null)
		{
	        tempObj = Instantiate(resourceObj) as GameObject;
	        tempObj.name = inName;
			
			
			// Passing false keeps the prefab's local layout under the new parent.
			tempObj.transform.SetParent(inParent, false);
		}
		else
		{
			Debug.LogError("Error, could not instantiate resource object "+inName);
		}
        
        return tempObj;
    }
	
	public void SelectEntry(TournamentListEntryManager inEntry)
	{
		// Clears the previous selection first so only one row stays highlighted.
		if(tournamentMenuManager.tournamentInfoManager.currentSelectedTournament != null)
		{
			tournamentMenuManager.tournamentInfoManager.DelectEntry();
		}

		//get the updated Tournament instead of the one stored in the list
		SYNETOR.Online2.DTO.TournamentDTO currentTournament = tournamentMenuManager.tournamentDirectory.GetTournament(inEntry.tournament);
		if(currentTournament == null)
		{
			currentTournament = inEntry.tournament;
		}
		
		tournamentMenuManager.tournamentInfoManager.SetTournament(currentTournament);
		
		// This list becomes the group's default menu, so closing the info panel returns to it.
		tournamentMenuManager.SetDefaultMenu(this.menuName, true);
		tournamentMenuManager.Display(tournamentMenuManager.tournamentInfoManager.menuName, true, false);
		
		tournamentMenuManager.tournamentInfoManager.currentSelectedTournament = inEntry;
		// The ID is stored as a string so UpdateTournamentList can find the same tournament among
		// newly created rows.
		tournamentMenuManager.tournamentInfoManager.currentSelectedTournamentID = inEntry.tournament.TournamentID.ToString();
		tournamentMenuManager.tournamentInfoManager.currentSelectedTournament.SetHighlightState(true);
	}
	
	public void SetAsDefaultMenu(bool inState)
	{
		tournamentMenuManager.SetDefaultMenu(this.menuName, inState);
	}
	public void SetTournamentData(TournamentDayEntry inTournamentData)
	{
		tournamentData = inTournamentData;
		UpdateTournamentList();
		
		// Month is 1-based, so March (3) reads monthList[2]; headerTokens needs at least three
		// entries.
		headerTokens[0].value = this.GetMonth(tournamentData.date.Month-1);
		headerTokens[1].value = tournamentData.date.Day.ToString();
		headerTokens[2].value = tournamentData.date.Year.ToString();
		
		headerObj.SetTokenList(headerTokens, false);
		headerObj.SetTokenKey(header);
		
	}
	
	public void UpdateTournamentList()
	{
		// Every rebuild drops all rows and creates new ones, so row objects never survive an
		// update.
		table.Clear();
		
		
		if(tournamentData != null && tournamentData.tournamentList != null)
		{
			for(int i=0;i<tournamentData.tournamentList.Count;i++)
			{
				// The extended prefab also shows the date field.
				string prefabName = this.tournamentListEntryPrefabName;
				if(this.useExtendedEntry)
					prefabName = this.tournamentListEntryExtendedPrefabName;
				
        		GameObject instantiateObj = InstantiateObject(
        			"TournamentListEntry_"+tournamentData.tournamentList[i].TournamentName,
        			prefabName,  
        			string.Empty, 
        			tournamentListEntryParentObj);
				
				if(instantiateObj != null)
				{
		        	TournamentListEntryManager tempEntryManager =  instantiateObj.GetComponent<TournamentListEntryManager>();
					if(tempEntryManager != null)
					{
						tempEntryManager.tournament = tournamentData.tournamentList[i];
						tempEntryManager.tournamentListManager =  this;
						
						tempEntryManager.SetTextField(tempEntryManager.GetTextFieldIndex("organization"), 	tournamentData.tournamentList[i].OrganizationName);
						tempEntryManager.SetTextField(tempEntryManager.GetTextFieldIndex("tournamentName"), tournamentData.tournamentList[i].TournamentName);
						tempEntryManager.SetTextField(tempEntryManager.GetTextFieldIndex("time"), 			tournamentData.tournamentList[i].StartTime.ToLocalTime().ToString("HH:mm"));
						
						if(useExtendedEntry)
						{
							tempEntryManager.SetTextField(tempEntryManager.GetTextFieldIndex("date"), tournamentData.tournamentList[i].StartTime.ToLocalTime().ToString("MM-dd-yyyy"));
							tempEntryManager.SetTextDate(tempEntryManager.GetTextFieldIndex("date"), tournamentData.tournamentList[i].StartTime);
						}
						
						// The color group is chosen before SetHighlightState, which paints the row
						// with it.
						if(tempEntryManager.tournament.IsReserved)
						{
							tempEntryManager.rowColors = reservedTournamentColors;
						}
						else
						{
							tempEntryManager.rowColors = tournamentColors;
						}
						
						// After a rebuild, the selected row reference is moved to the new row with
						// the same ID.
						if(tempEntryManager.tournament.TournamentID.ToString().Equals(tournamentMenuManager.tournamentInfoManager.currentSelectedTournamentID))
						{
							tournamentMenuManager.tournamentInfoManager.currentSelectedTournament = tempEntryManager;
							tempEntryManager.SetHighlightState(true);
						}
						else
						{
							tempEntryManager.SetHighlightState(false);
						}
						
						table.AddRow(tempEntryManager);
					}
				}
			}
			
			// Sorting and filtering run once, after all rows are added.
			table.SortTable();
			table.FilterList();
		}
	}

	public void ToggleSearch()
	{
		// Clears the search text before toggling the field's visibility.
		searchField.text = string.Empty;
		searchField.ForceLabelUpdate();
		
		searchFieldTransition.SetOpenVisbility(!searchFieldTransition.isVisible);
	}
}
