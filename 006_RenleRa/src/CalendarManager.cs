using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using SYNETOR.Online2.DTO;

public class CalendarManager : MonoBehaviour 
{
	public enum CalendarDisplayOptions
	{
		All        = 0,
		Favorites  = 10,
		Reserved   = 20
	}
	
	public CalendarDisplayOptions displayOption;
	
	public string menuName = "Calendar";
	
	public DateTime firstDay;
	public DateTime lastDay;
	
	/// <summary>
	/// Month of the calendar in 1-12.
	/// </summary>
	public int currentDateMonth;
	/// <summary>
	/// Year of the calendar.
	/// </summary>
	public int currentDateYear;
	public int previousMonth;
	public int previousYear;
	/// <summary>
	/// Last day of the month or number of days in the current month.
	/// </summary>
	public int currentMonthLastDay;
	/// <summary>
	/// First day of the month returned as 0-6 value referencing the day of week.
	/// </summary>
	public int currentMonthFirstDayWeekday;
	/// <summary>
	/// Total amount of days in the previous month.
	/// </summary>
	public int lastMonthTotalDays;
	public int dayOffset;
	public int dayOffsetTable;
	
	/// <summary>
	/// Color of the text for the dates.
	/// </summary>
	public Color dateFieldTextColor = Color.white;
	/// <summary>
	/// Color of the frame for the dates.
	/// </summary>
	public Color dateFieldBGColor = Color.green;
	/// <summary>
	/// Color of the background for the dates.
	/// </summary>
	public Color dayBGColor = Color.black;
	
	public Color otherMonthDateFieldTextColor = Color.white;
	public Color otherMonthDateFieldBGColor = Color.green;
	public Color otherMonthDayBGColor = Color.black;
	
	public Color dateFieldBGSelectedColor = Color.yellow;
	
	public List<string> monthList;
	public string header;
	
	/// <summary>
	/// GUI2 component that displays the month and year the calendar is for.
	/// </summary>
	public GUI2TextFieldManager headerObj;
	
	public string headerSubtitle;
	public GUI2TextFieldManager headerSubtitleObj;
	
	/// <summary>
	/// UI image object that represents the background for the weekday headers.
	/// </summary>
	public Image weekdayBG;
	/// <summary>
	/// Component containing the weekday header objects.
	/// </summary>
	public Transform weekdayHeaderParentObj;
	/// <summary>
	/// Prefab for the weekday header component.
	/// </summary>
	private string calendarWeekdayPrefabName = "CalendarWeekday";
	/// <summary>
	/// List of weekday header strings.
	/// </summary>
	public List<string> weekdayList;
	/// <summary>
	/// List of GUI2 components representing the weekday headers.
	/// </summary>
	public GUI2TextFieldManager[] weekdayHeaders;
	
	/// <summary>
	/// UI image object that represents the background for the grid component.
	/// </summary>
	public Image gridBG;
	/// <summary>
	/// Component containing the calendar day components.
	/// </summary>
	public Transform calendarDayParentObj;
	/// <summary>
	/// Prefab for the calendar day component.
	/// </summary>
	private string calendarDayPrefabName = "CalendarDay";
	/// <summary>
	/// List of CalendarDayManager components that hold tournament data and what is displayed in a given box.
	/// </summary>
	public CalendarDayManager[] calendarDays;
	/// <summary>
	/// A data container that holds the tournaments associated with the selected day.
	/// </summary>
	public CalendarDayManager currentSelectedDay;
	
	/// <summary>
	/// The icon to set a day to if there is a tournament on that day.
	/// </summary>
	public Sprite tournamentIcon;
	public Sprite tournamentReservedIcon;
	
	/// <summary>
	/// Calendar panel object.
	/// </summary>
	public MenuManager calendarPanelObj;
	/// <summary>
	/// Search tournament panel object.
	/// </summary>
	public MenuManager searchPanelObj;
	
	/// <summary>
	/// Toggle for the organization search component.
	/// </summary>
	[Space(10)]
	public Toggle organizationSearchToggle;
	/// <summary>
	/// Searchfield for the organization name.
	/// </summary>
	public InputField organizationSearchField;
	/// <summary>
	/// Toggle for the tournament search component.
	/// </summary>
	public Toggle tournamentSearchToggle;
	/// <summary>
	/// Searchfield for the tournament name.
	/// </summary>
	public InputField tournamentSearchField;
	/// <summary>
	/// Toggle for the start date search component.
	/// </summary>
	public Toggle dateStartToggle;
	/// <summary>
	/// Date picker field for the start date for the tournament.
	/// </summary>
	public GUI2DropdownDateManager dateStartField;
	/// <summary>
	/// Toggle for the end date search component.
	/// </summary>
	public Toggle dateEndToggle;
	/// <summary>
	/// Date picker field for the end date for the tournament.
	/// </summary>
	public GUI2DropdownDateManager dateEndField;
	/// <summary>
	/// Toggle for the start time search component.
	/// </summary>
	public Toggle timeStartToggle;
	/// <summary>
	/// Time picker field for the start time for the tournament.
	/// </summary>
	public GUI2DropdownDateManager timeStartField;
	/// <summary>
	/// Toggle for the end time search component.
	/// </summary>
	public Toggle timeEndToggle;
	/// <summary>
	/// Time picker field for the end time for the tournament.
	/// </summary>
	public GUI2DropdownDateManager timeEndField;
	/// <summary>
	/// Toggle for the end reserved search component.
	/// </summary>
	public Toggle reservedToggle;
	
	public List<TournamentDTO> searchResults;
	public string searchResultSingularKey;
	public string searchResultPluralKey;
	
	/// <summary>
	/// Component that handles displaying the listing of tournaments.
	/// </summary>
	public TournamentMenuManager tournamentMenuManager;
	public MenuManager menuManager;
	
	public int updateCounter;
	
	void Awake()
	{
		if (tournamentMenuManager == null)
		{
			tournamentMenuManager = GameObject.Find("TournamentMenuManager").GetComponent<TournamentMenuManager>();
		}
		if (menuManager == null)
		{
			menuManager = this.GetComponent<MenuManager>();
		}
	}

	// Use this for initialization
	void Start () 
	{
		InitializeDateValues();
		InitializeCalendar();
	}
	
	// Update is called once per frame
	void Update () 
	{
		//check if the tournament directory matches the one used for the calendar.
		if (tournamentMenuManager.tournamentDirectory.updateCounter != updateCounter)
		{
			updateCounter = tournamentMenuManager.tournamentDirectory.updateCounter;
			//refresh the calendar information.
			RefreshCalendar();
		}
		//check to see if there is a tournament list displaying, if there is not then deselect the the current selected day.
		if (currentSelectedDay != null)
		{
			//check if the tournament list menu is displayed.
			if (!tournamentMenuManager.menuGroupList[0].menuList[tournamentMenuManager.menuGroupList[0].currentMenuIndex].name.Equals("TournamentList"))
			{
				DeselectedDay();
			}
		}
	}
	
	public void Display(bool inState)
	{
		tournamentMenuManager.Display(menuName, inState);
	}
	
	public void DisplaySearchOrganizations(bool inState)
	{
		
	}
	
	public void DisplaySubMenu(string inMenu)
	{
		calendarPanelObj.SetVisibility(false);
		searchPanelObj.SetVisibility(false);
		
		switch (inMenu)
		{
			case "CalendarAll":
				displayOption = CalendarDisplayOptions.All;
				RefreshCalendar();
				//force the tournament directory to update.
				tournamentMenuManager.tournamentDirectory.updateCounter++;
				calendarPanelObj.SetVisibility(true);
				break;
			case "CalendarFavorites":
				displayOption = CalendarDisplayOptions.Favorites;
				RefreshCalendar();
				//force the tournament directory to update.
				tournamentMenuManager.tournamentDirectory.updateCounter++;
				calendarPanelObj.SetVisibility(true);
				break;
			case "CalendarReserved":
				displayOption = CalendarDisplayOptions.Reserved;
				RefreshCalendar();
				//force the tournament directory to update.
				tournamentMenuManager.tournamentDirectory.updateCounter++;
				calendarPanelObj.SetVisibility(true);
				break;
			case "Search":
				searchPanelObj.SetVisibility(true);
				break;
			default:
			break;
		}
	}
	
	public void DisplayTournamentsForDate(TournamentDayEntry inTournamentData)
	{
		tournamentMenuManager.tournamentDirectory.mainMenu.ShowTournamentList();
		tournamentMenuManager.tournamentListManager.Display(true);
		tournamentMenuManager.tournamentListManager.SetTournamentData(inTournamentData);
	}
	
	public string GetMonth(int inIndex)
	{
		string returnString = string.Empty;
		if (inIndex >= 0 && inIndex < monthList.Count)
		{
			returnString = monthList[inIndex];
		}
		
		return returnString;
	}
	
	private void InitializeCalendar()
	{
		// set the main header to display the month and year the calendar is for.
		headerObj.SetTokenKey(header);
		headerObj.SetTokenValue("{MONTH}", GetMonth(currentDateMonth - 1), false);
		headerObj.SetTokenValue("{YEAR}", currentDateYear.ToString(), true);
		headerSubtitleObj.SetKey(headerSubtitle);
		//set the weekday header background color.
		weekdayBG.color = dateFieldBGColor;
		//get the weekday header components to be initialized.
		weekdayHeaders = weekdayHeaderParentObj.GetComponentsInChildren<GUI2TextFieldManager>();
		//get the weekday headers.
		for (int i = 0; i < weekdayList.Count; i++)
		{
			if (weekdayHeaders[i] != null)
			{
				//set the weekday header.
				weekdayHeaders[i].SetKey( weekdayList[i] );
			}
		}
		//set the grid background color.
		gridBG.color = dateFieldBGColor;
		//get the calendar day components to be initialized.
		calendarDays = calendarDayParentObj.GetComponentsInChildren<CalendarDayManager>();
		//set the properties for each calendar day.
		for (int i = 0; i < calendarDays.Length; i++)
		{
			//check if the day is for the current month.
			if (i > dayOffsetTable && i <= currentMonthLastDay + dayOffsetTable)
			{
				//the day is for the current month.
				//set the bg/frame values.
				calendarDays[i].SetDateFrameColor(dateFieldBGColor);
				//set the text color.
				calendarDays[i].SetDateTextColor(dateFieldTextColor);
				calendarDays[i].SetBGFrameColor(dateFieldBGColor);
				calendarDays[i].bgColor = dayBGColor;
			}
			else
			{
				//set the bg/frame values.
				calendarDays[i].SetDateFrameColor(otherMonthDateFieldBGColor);
				//set the text color.
				calendarDays[i].SetDateTextColor(otherMonthDateFieldTextColor);
				calendarDays[i].SetBGFrameColor(otherMonthDateFieldBGColor);
				//set the bg color.
				calendarDays[i].SetBGColor(otherMonthDayBGColor);
				calendarDays[i].bgColor = otherMonthDayBGColor;
				calendarDays[i].SetIconAlpha(0.25f);
			}
			
			
			//get the day the current component represents.
			int dateDayValue = 0;
			int otherMonthOffsetValue = 0;
			//test if the day is a part of the previous month.
			if (i >= 0 && i <= dayOffsetTable)
			{
				//the day is for the last month.
				dateDayValue = lastMonthTotalDays + (i - dayOffsetTable);
				otherMonthOffsetValue = -1;
			}
			//if the day is in the current month.
			if (i > dayOffsetTable && i <= currentMonthLastDay + dayOffsetTable)
			{
				dateDayValue = i - dayOffsetTable;
			}
			//if the day is in the next month.
			if (i > currentMonthLastDay + dayOffsetTable)
			{
				dateDayValue = i - dayOffsetTable - currentMonthLastDay;
				otherMonthOffsetValue = 1;
			}
			int dateYearValue = currentDateYear;
			int dateMonthValue = currentDateMonth + otherMonthOffsetValue;
			if (currentDateMonth + otherMonthOffsetValue < 1)
			{
				dateMonthValue += 12;
				dateYearValue -= 1;
			}
			else if (currentDateMonth + otherMonthOffsetValue > 12)
			{
				dateMonthValue -= 12;
				dateYearValue += 1;
			}
			//set the day's data.
			calendarDays[i].tournamentData.date = new DateTime(dateYearValue, dateMonthValue, dateDayValue);
			
			//set the display element for the date.
			calendarDays[i].dateText.text = dateDayValue.ToString();
			
			//set the icon.
			calendarDays[i].icon.sprite = tournamentIcon;
			//set the icon to be disabled.
			calendarDays[i].icon.gameObject.SetActive(false);
			
			calendarDays[i].calendarManager = this;
		}
	}
	
	public void InitializeDateValues()
	{
		monthList = tournamentMenuManager.monthList;
		//initialize the month/year values.
		currentDateMonth = DateTime.Now.Month;
		currentDateYear = DateTime.Now.Year;
		previousMonth = currentDateMonth - 1;
		previousYear = currentDateYear;
		if (previousMonth <= 0)
		{
			previousMonth += 12;
			previousYear--;
		}
		
		//get the first day of the week the month starts on. 0-6 that starts on sunday 
		currentMonthFirstDayWeekday = (int)new DateTime(currentDateYear, currentDateMonth, 1).DayOfWeek;
		//get the last day of the month.
		currentMonthLastDay = DateTime.DaysInMonth(currentDateYear, currentDateMonth);
		//get the total amount of days last month had.
		lastMonthTotalDays = DateTime.DaysInMonth(previousYear, previousMonth);
		//get the day offset value.
		dayOffset = 1 - currentMonthFirstDayWeekday;
		dayOffsetTable = currentMonthFirstDayWeekday - 1;
	}
	
	public void RefreshCalendar()
	{
		//clear the tournamentList for each day, allows the list to be refreshed in time for a new day.
		for (int a = 0; a < calendarDays.Length; a++)
		{
			calendarDays[a].tournamentData.tournamentList = new List<TournamentDTO>();
			//reset the reservation status for the day.
			calendarDays[a].playerHasReversation = false;
		}
		
		for (int i = 0; i < tournamentMenuManager.tournamentDirectory.tournamentList.Count; i++)
		{
			//get the day/month/year from the tournament date in local time.
			int tDay = tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime().Day;
			int tMonth = tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime().Month;
			int tYear = tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime().Year;
			
			//get the day Offset.
			int dayOffsetValue = 0;
			int monthsAway = (tYear - currentDateYear) * 12 + tMonth - currentDateMonth;
			//check if the previous month is being displayed.
			if (monthsAway == -1)
			{
				dayOffsetValue = lastMonthTotalDays * -1;
			}
			//check if the next month is being displayed.
			else if (monthsAway == 1)
			{
				dayOffsetValue = currentMonthLastDay;
			}
			//other months are not on the calendar.
			else if (monthsAway != 0)
			{
				continue;
			}
			
			//calculate what calendar day this would be for.
			int calendarIndex = tDay - 1 + currentMonthFirstDayWeekday + dayOffsetValue;
			//check if the calendar day value is valid.
			if (calendarIndex >= 0 && calendarIndex < 42)
			{
				bool isValid = true;
				//handle the filter options.
				if (displayOption == CalendarDisplayOptions.Reserved)
				{
					//check if the tournament is reserved.
					if (!tournamentMenuManager.tournamentDirectory.tournamentList[i].IsReserved)
					{
						//the tournament is not reserved.
						isValid = false;
					}
				}
				else if (displayOption == CalendarDisplayOptions.Favorites)
				{
					//check if the tournament is from a organization added to the favorites.
					var isFavorite = false;
					var favoriteOrgList = SYNETORGlobals.GetFavoriteOrganizations();
					
					for (var b = (favoriteOrgList.Count-1); b >= 0; b--)
					{
						if (tournamentMenuManager.tournamentDirectory.tournamentList[i].OrganizationName.Equals(favoriteOrgList[b].Alias))
						{
							isFavorite = true;
						}
					}
					
					if (!isFavorite)
					{
						isValid = false;
					}
				}
				
				if (isValid)
				{
					//check if the tournament list has been initialized.
					if (calendarDays[calendarIndex].tournamentData != null && calendarDays[calendarIndex].tournamentData.tournamentList == null)
					{
						calendarDays[calendarIndex].tournamentData.tournamentList = new List<TournamentDTO>();
					}
					//add the tournament to the list.
					calendarDays[calendarIndex].tournamentData.tournamentList.Add( tournamentMenuManager.tournamentDirectory.tournamentList[i] );
					//check if the tournament is reserved.
					if (tournamentMenuManager.tournamentDirectory.tournamentList[i].IsReserved)
					{
						//set the reserved status for the day (used to scroll reserved days).
						calendarDays[calendarIndex].playerHasReversation = true;
						//set the day to be displaying a reserved tournament icon.
						calendarDays[calendarIndex].icon.sprite = tournamentReservedIcon;
					}
					//check if the day's icon object is enabled.
					if (calendarDays[calendarIndex].icon.gameObject.activeSelf == false)
					{
						//activate the day's icon object.
						calendarDays[calendarIndex].icon.gameObject.SetActive(true);
					}
				}
			}
		}
		//reset the display if no tournaments are associated with a day.
		for (int a = 0; a < calendarDays.Length; a++)
		{
			if (calendarDays[a].tournamentData == null || (calendarDays[a].tournamentData != null && calendarDays[a].tournamentData.tournamentList.Count <= 0))
			{
				//disable the icon.
				calendarDays[a].icon.gameObject.SetActive(false);
			}
			if (calendarDays[a].playerHasReversation == false) 
			{
				//set the day to be have the normal tournament icon.
				calendarDays[a].icon.sprite = tournamentIcon;
			}
		}
	}
	
	public void FindTournaments()
	{
		FindTournaments(true);
	}
	
	public void FindTournaments(bool displayList)
	{
		if (searchResults == null)
		{
			searchResults = new List<TournamentDTO>();
		}
		
		searchResults.Clear();
		
		//iterate through the current listing of tournaments.
		for (int i = 0; i < tournamentMenuManager.tournamentDirectory.tournamentList.Count; i++)
		{
			int attributeCount = 0;
			/*
			 attributeCount values
			 -1: the data does not meet the criteria for the tournament.
			  0: no data entered.
			  1: valid data for the tournament.
			*/
			
			//test if the organization name textfield has entered data.
			if (organizationSearchToggle.isOn && !organizationSearchField.text.Equals(string.Empty) && attributeCount >= 0)
			{
				//test if the tournament contains the value from the organization name.
				if (tournamentMenuManager.tournamentDirectory.tournamentList[i].OrganizationName.ToLower().Contains(organizationSearchField.text.ToLower()))
				{
					//if the organization is named how the search is, then add it.
					attributeCount = 1;
				}
				else
				{
					attributeCount = -1;
				}
			}
			
			//test if the tournament name textfield has entered data.
			if (tournamentSearchToggle.isOn && !tournamentSearchField.text.Equals(string.Empty) && attributeCount >= 0)
			{
				//test if the tournament contains the value from the tournament name.
				if (tournamentMenuManager.tournamentDirectory.tournamentList[i].TournamentName.ToLower().Contains(tournamentSearchField.text.ToLower()))
				{
					//if the tournament is named how the search is, then add it.
					attributeCount = 1;
				}
				else
				{
					attributeCount = -1;
				}
			}
			
			//test if the start date has a search token.
			if (dateStartToggle.isOn && attributeCount >= 0)
			{
				//check if the tournament start date is greater than or equal to the search parameter.
				if (tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime() >= dateStartField.date)
				{
					attributeCount = 1;
				}
				else
				{
					attributeCount = -1;
				}
			}
			
			//test if the end date has a search token.
			if (dateEndToggle.isOn && attributeCount >= 0)
			{
				//check if the tournament start date is less than or equal to the to the search parameter.
				if (tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime() <= dateEndField.date)
				{
					attributeCount = 1;
				}
				else
				{
					attributeCount = -1;
				}
			}
			
			//test if the start time has a search token.
			if (timeStartToggle.isOn && attributeCount >= 0)
			{
				//convert the start time and date time to compare simply the time of day, then check if it healds the rule.
				DateTime begin = new DateTime(1, 1, 1, tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime().Hour, tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime().Minute, 0);
				DateTime specified = new DateTime(1, 1, 1, timeStartField.date.Hour, timeStartField.date.Minute, 0);
				//check if the tournament start time is greater than or equal to the search parameter.
				if (begin >= specified)
				{
					attributeCount = 1;
				}
				else
				{
					attributeCount = -1;
				}
			}
			
			//test if the end time has a search token.
			if (timeEndToggle.isOn && attributeCount >= 0)
			{
				//convert the start time and date time to compare simply the time of day, then check if it healds the rule.
				DateTime begin = new DateTime(1, 1, 1, tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime().Hour, tournamentMenuManager.tournamentDirectory.tournamentList[i].StartTime.ToLocalTime().Minute, 0);
				DateTime specified = new DateTime(1, 1, 1, timeEndField.date.Hour, timeEndField.date.Minute, 0);
				//check if the tournament start time is less than or equal to the to the search parameter.
				if (begin <= specified)
				{
					attributeCount = 1;
				}
				else
				{
					attributeCount = -1;
				}
			}	
			
			//if the search is for reserved and the tournament is not reserved, eliminate it.
			if (reservedToggle.isOn && attributeCount >= 0)
			{
				if (tournamentMenuManager.tournamentDirectory.tournamentList[i].IsReserved)
				{
					attributeCount = 1;
				}
				else
				{
					attributeCount = -1;
				}
			}

			//check if the search item has all the applied parts.
			if (attributeCount > 0)
			{
				searchResults.Add( tournamentMenuManager.tournamentDirectory.tournamentList[i] );
			}
		}
		
		tournamentMenuManager.searchResults.SetTournamentList(searchResults);
		
		//set the subheading data for search results.
		if (searchResults.Count == 1)
		{
			tournamentMenuManager.searchResults.headerSubtitleObj.SetTokenKey(searchResultSingularKey);
		}
		else
		{
			tournamentMenuManager.searchResults.headerSubtitleObj.SetTokenKey(searchResultPluralKey);
		}
		
		tournamentMenuManager.searchResults.headerSubtitleTokens[0].value = 	searchResults.Count.ToString();
		tournamentMenuManager.searchResults.headerSubtitleObj.SetTokenList(tournamentMenuManager.searchResults.headerSubtitleTokens, true);
		
		//reset the search score field.
		tournamentMenuManager.searchResults.searchField.text = string.Empty;
		
		if (displayList)
		{
			//display the search menu.
            tournamentMenuManager.tournamentDirectory.mainMenu.ShowSearchResults();
		}
	}
	
	public void SetSearchOrganization(string inString)
	{
		//set the value of the organization search field.
		organizationSearchField.text = inString;
	}
	
	public void SetSelectedDay(CalendarDayManager inDay)
	{
		//check if there is currently a selected day.
		if (currentSelectedDay != null)
		{
			//set the selected day's bg color to be no longer selected.
			currentSelectedDay.SetBGColor(currentSelectedDay.bgColor);
		}
		
		//check if the selected day is different from the current selected day.
		if (inDay != currentSelectedDay)
		{
			//the newly selected day is different from the days stored.
			//check if the passed value is valid.
			if (inDay != null)
			{
				//set the selected day's bg to be selected.
				inDay.SetBGColor(dateFieldBGSelectedColor);
				//display the tournament list.
				DisplayTournamentsForDate(inDay.tournamentData);
			}
		}
		else
		{
			inDay = null;
			
			
			//close the tournament list menu.
			HideTournamentList();
		}
		currentSelectedDay = inDay;
	}
	
	public void DeselectedDay()
	{
		SetSelectedDay(null);
	}
	
	public void HideTournamentList()
	{
		tournamentMenuManager.tournamentDirectory.mainMenu.ShowMain();
	}
	
	public void HideSearchResults()
	{
		//check to see if the search results are being displayed.
		if (tournamentMenuManager.menuGroupList[0].menuList[tournamentMenuManager.menuGroupList[0].currentMenuIndex].name.Equals("SearchResults"))
		{
			tournamentMenuManager.Display("SearchResults", false);
            tournamentMenuManager.tournamentDirectory.mainMenu.ShowMain();
		}
	}
}
