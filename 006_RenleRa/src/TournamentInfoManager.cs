/*
 * Fills the tournament detail panel from currentTournament and keeps it in step with
 * TournamentDirectory. Update redraws whenever the directory's updateCounter differs from the
 * stored copy; this works because the directory updates its DTO objects in place. List managers
 * choose the tournament through SetTournament and the currentSelected fields. The reserve button
 * forwards to TournamentDirectory.TournamentReserveSelf with the inverted reserved state.
 */
using UnityEngine;
using UnityEngine.UI;

using SYNETOR.Client;
using SYNETOR.Client2;
using SYNETOR.Unity.DB.MasterRepository;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.DTO;


public class TournamentInfoManager : MonoBehaviour
{
	public string menuName="TournamentInfo";
	
	public TournamentDTO currentTournament;
	
	public TournamentListEntryManager currentSelectedTournament;
	public string currentSelectedTournamentID;
	
	//the UI text object
	[Space(10)]
	public GUI2TextFieldManager tournamentName;
	public GUI2TextFieldManager organization;
	public GUI2TextFieldManager date;
	public GUI2TextFieldManager time;
	public GUI2TextFieldManager duration;
	
	public GameObject locationGroup;
	public GUI2TextFieldManager location;
	
	public GameObject phoneNumberGroup;
	public GUI2TextFieldManager phoneNumber;

	public GameObject emailGroup;
	public GUI2TextFieldManager email;
	
	[Space(10)]
	public RectTransform reserveButtonObj;
	public GUI2TextFieldManager reserveButtonText;
	[Space(10)]
	public string reserveSeatKey;
	public string reservationCancelKey;
	
	[Space(10)]
	public TournamentMenuManager tournamentMenuManager;
	public TournamentListManager tournamentListManager;
	public TournamentListManager myTournamentListManager;
	public MenuManager menuManager;
	
	[Space(10)]
	public int tournamentInfoUpdateCount;
	
	// Use this for initialization
	void Awake()
	{
		// Falls back to finding the scene object named TournamentMenuManager when the reference is
		// not assigned.
		if(tournamentMenuManager == null)
		{
			tournamentMenuManager = GameObject.Find("TournamentMenuManager").GetComponent<TournamentMenuManager>();
		}
		if(menuManager == null)
		{
			menuManager = this.GetComponent<MenuManager>();
		}
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// Nothing is redrawn while no tournament is selected; the counter copy is updated just
		// before RefreshTournament.
		if(currentTournament != null && tournamentMenuManager.tournamentDirectory.updateCounter != tournamentInfoUpdateCount)
		{
			tournamentInfoUpdateCount = tournamentMenuManager.tournamentDirectory.updateCounter;
			RefreshTournament();
		}
	}
	
	//deselect the currently selected tournament
	public void DelectEntry()
	{
		// Removes the highlight from the old row and clears both the DTO and the stored ID, so a
		// later list rebuild highlights no row.
		if(currentSelectedTournament != null)
		{
			currentSelectedTournament.SetHighlightState(false);
		}
		
		currentTournament = null;
		currentSelectedTournamentID = null;
	}
	
	//set the visibilty of the TournamentInfo Display
	public void Display(bool inState)
	{
		tournamentMenuManager.Display(menuName, inState);
	}
	/// <summary>
	/// Needs currentTournament to be set; all text fields are written each time.
	/// </summary>
	public void RefreshTournament()
	{
		tournamentName.textField.text = currentTournament.TournamentName;
		organization.textField.text = currentTournament.OrganizationName;
		
		// StartTime is shown in local time with month first, for example 03-14-2024 and 18:30.
		date.textField.text = currentTournament.StartTime.ToLocalTime().ToString("MM-dd-yyyy");
		time.textField.text = currentTournament.StartTime.ToLocalTime().ToString("HH:mm");
		
		string durationString = string.Empty;
		// Only the Hours and Minutes parts of Length are used, so any whole days are not shown.
		// Examples: 1:30 gives "1 h 30 min", 0:45 gives "45 min", 2:00 gives "2 h ", and under a
		// minute gives an empty string.
		if(currentTournament.Length.Hours>0)
		{
			durationString += currentTournament.Length.Hours.ToString()+" h ";
		}
		if(currentTournament.Length.Minutes>0)
		{
			durationString += currentTournament.Length.Minutes.ToString()+" min";
		}

		duration.textField.text = durationString;
		
		location.textField.text = currentTournament.Location;
		phoneNumber.textField.text = currentTournament.ContactNumber;
		email.textField.text = currentTournament.ContactEmail;
		
		// Each optional group is hidden when its value is null or empty.
		if(currentTournament.Location == null || currentTournament.Location.Equals(string.Empty))
		{
			locationGroup.SetActive(false);
		}
		else
		{
			locationGroup.SetActive(true);
		}
		
		if(currentTournament.ContactNumber == null || currentTournament.ContactNumber.Equals(string.Empty))
		{
			phoneNumberGroup.SetActive(false);
		}
		else
		{
			phoneNumberGroup.SetActive(true);
		}
		
		if(currentTournament.ContactEmail == null || currentTournament.ContactEmail.Equals(string.Empty))
		{
			emailGroup.SetActive(false);
		}
		else
		{
			emailGroup.SetActive(true);
		}
		
		// The button is shown only for tournaments that allow self-reservation; its label key
		// switches between cancel and reserve.
		if(currentTournament.CanReserveSelf)
		{
			reserveButtonObj.gameObject.SetActive(true);
			//set the text for the reservation button depending on the state of the tournament
			if(currentTournament.IsReserved)
			{
				reserveButtonText.SetKey(this.reservationCancelKey);
			}
			else
			{
				reserveButtonText.SetKey(this.reserveSeatKey);
			}
		}
		else
		{
			reserveButtonObj.gameObject.SetActive(false);
		}
	}
	
	//outside function to set and refresh the current tournament
	public void SetTournament(TournamentDTO inTournament)
	{
		currentTournament = inTournament;
		RefreshTournament();
	}

	//function called by the button
	public void ToggleReservation()
	{
		if(SYNETORGlobals.Debugging)
			Debug.Log ("Inside TournamentInfoManager and setting toggle to "+ (!currentTournament.IsReserved));
		// The panel refreshes later, once the directory's update raises updateCounter.
		tournamentMenuManager.tournamentDirectory.TournamentReserveSelf(currentTournament, !currentTournament.IsReserved);
	}
}
