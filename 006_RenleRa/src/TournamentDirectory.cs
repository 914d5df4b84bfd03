/*
 * Keeps local lists of viewable and reserved tournaments fetched through SYNETORGlobals callbacks,
 * and tells UI components about changes by raising counters instead of calling them. While a
 * player exists, Update asks for both lists every refreshTime seconds. Each callback rebuilds its
 * list but reuses the existing DTO object for any tournament ID already held, so references kept
 * by other components stay current. The callbacks only set flags, and a later Update frame turns
 * each flag into a counter increment that listeners compare with their own stored copy.
 * Reservation changes go to the server, and both lists are requested again afterwards.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using Lanlavel;
using Lanlavel.Net;
using Lanlavel.Base.Errors;
using SYNETOR.Client2;
using SYNETOR.Unity;
using SYNETOR.Unity.DB.MasterRepository;

using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.DTO;

public class TournamentDirectory : MonoBehaviour
{
	/// <summary>
	/// Seconds between polls; currentRefreshTime adds up frame time until it passes this value.
	/// </summary>
	public float refreshTime=2;
	public float currentRefreshTime;
	
	//my list of tournaments
	
	public List<TournamentDTO> tournamentList;
	public List<TournamentDTO> reservedTournamentList;
	
	public IList<InstanceID<IOrganization>> favoriteOrganizationsList;
	
	
	//the tournament lists are only created during the update loop
	public bool createList;
	/// <summary>
	/// Raised once per handled createList flag; TournamentInfoManager and the list managers redraw
	/// when their stored copy differs.
	/// </summary>
	public int updateCounter=0;
	
	/// <summary>
	/// Set by the reserved-list callback; Update pushes the list to myTournaments and raises
	/// updateReservedCounter.
	/// </summary>
	public bool createReservedList;
	/// <summary>
	/// When true at the moment the reserved list is handled, Update also opens the myTournaments
	/// menu and then clears this flag.
	/// </summary>
	public bool displayReservedList;
	public int updateReservedCounter=0;
	
	//there is a separate list for the favorite organizations list
	public bool createFavoriteOrganizationsList;
	public int updateFavoriteOrganizationsCounter=0;
	
	/// <summary>
	/// UTC month and year passed to GetViewableTournaments to choose which month is fetched.
	/// </summary>
	public int currentDateMonth;
	public int currentDateYear;
	
	public TournamentMenuManager tournamentMenuManager;
	public ETPGMainMenu2 mainMenu;
	
	// Use this for initialization
	void Start ()
	{		
		UpdateMonth();
	}
	//called when the TOurnament Menus become visible
	//this triggers the database pull of the tournaments
	public void Init()
	{
		UpdateMonth();
		GetViewableTournaments();
		GetReservedTournaments();

	}
	
	private void UpdateMonth()
	{
		currentDateMonth = DateTime.UtcNow.Month;
		currentDateYear = DateTime.UtcNow.Year;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// With no player, nothing is polled and pending flags wait.
		if(SYNETORGlobals.HasPlayer())
		{
			currentRefreshTime+=Time.deltaTime;
			// A frame that starts a refresh skips flag handling, so flags set by callbacks are
			// handled on a later frame, never on the same one.
			if(currentRefreshTime>refreshTime)
			{
				currentRefreshTime=0;
				
				GetReservedTournaments();
				GetViewableTournaments();
				
			}
			else
			{
				if(createList)
				{
					createList=false;
					updateCounter++;
				}
				
				if(createReservedList)
				{
					createReservedList = false;
					updateReservedCounter++;
					// The reserved list is pushed directly as well as signalled through
					// updateReservedCounter.
					tournamentMenuManager.myTournaments.SetTournamentList(reservedTournamentList);
					
					if(displayReservedList)
					{
						displayReservedList = false;
						tournamentMenuManager.Display(tournamentMenuManager.myTournaments.menuName, true);
					}
					
				}
				if(createFavoriteOrganizationsList)
				{
					createFavoriteOrganizationsList=false;
					updateFavoriteOrganizationsCounter++;
				}
			}
		}
	}
	
	public void AddFavoriteOrganization(InstanceID<IOrganization> inOrganization)
	{
		SYNETORGlobals.AddFavoriteOrganization(inOrganization, AddFavoriteOrganizationsDelegate);
	}
	
	/// <summary>
	/// On success, flags the lists again and asks the main menu to rebuild its organization list;
	/// on error it only logs.
	/// </summary>
	private void AddFavoriteOrganizationsDelegate(bool a,IError e)
	{
		if(e!=null)
		{
			Debug.LogError(e);
		}
		else
		{
			GetFavoriteOrganizations();
			mainMenu.refreshOrganizationList = true;
		}
	}
	/// <summary>
	/// Fetches nothing; it only sets flags. createList is set only once tournamentList exists, so
	/// listeners do not redraw before the first viewable result arrives.
	/// </summary>
	public void GetFavoriteOrganizations()
	{
		if(tournamentList != null)
			createList=true;
		createFavoriteOrganizationsList=true;
	}
	public void GetReservedTournaments()
	{
		SYNETORGlobals.GetReservedTournaments(GetReservedTournamentsDelegate);
	}
	
	
	/// <summary>
	/// For each incoming tournament, looks for an old entry with the same ID and, if found, copies
	/// the new fields into the old object and keeps that object. Old entries missing from the
	/// result are dropped and the order follows the server result. Example: old [A, B], incoming
	/// [B', C] gives [B updated from B', C].
	/// </summary>
	private void GetReservedTournamentsDelegate(IList<TournamentDTO> tournaments, IError e)
	{
		if(e!=null)
		{
			Debug.LogError(e);
		}
		else
		{
			// On the first call there is no old list, so the inner search is skipped and every
			// incoming object is kept as is.
			List<TournamentDTO> oldList = new List<TournamentDTO>();
			if(reservedTournamentList != null)
				oldList = reservedTournamentList;
			
			
			reservedTournamentList = new List<TournamentDTO>();
			
			foreach(TournamentDTO tournament in tournaments)
			{
	            bool found = false;
	            
	            for(int i=0;i<oldList.Count&&!found;i++)
	            {
	            	if(oldList[i].TournamentID.Equals(tournament.TournamentID))
	            	{
	            		found=true;
	            		CopyTournament(tournament,oldList[i]);
	            		
	            		reservedTournamentList.Add(oldList[i]);
	            	}
	            }
	            
	            if(!found)
	            {
	            	reservedTournamentList.Add(tournament);
	            }
			}
			createReservedList=true;//recreate the list even when nothing has changed as sometimes the cancel button will be clicked and the next update will show the reserve button
		}
	}
	
	/// <summary>
	/// Linear search by TournamentID that returns the last match, or null when none matches;
	/// tournamentList must already be filled by a viewable result.
	/// </summary>
	public TournamentDTO GetTournament(TournamentDTO inTournament)
	{
		
		TournamentDTO tournament=null;
		for(int i=0;i<tournamentList.Count;i++)
		{
			if(tournamentList[i].TournamentID.Equals(inTournament.TournamentID))
			{
				tournament=tournamentList[i];
			}
		}
		
		return tournament;
	}
	public void GetViewableTournaments()
	{
		SYNETORGlobals.GetViewableTournaments(currentDateMonth, currentDateYear, GetViewableTournamentsDelegate);
		
	}
	/// <summary>
	/// Same merge as the reserved callback, applied to tournamentList.
	/// </summary>
	private void GetViewableTournamentsDelegate(IList<TournamentDTO> tournaments, IError e)
	{
		if(e!=null)
		{
			Debug.LogError(e);
		}
		else
		{
			List<TournamentDTO> oldList = new List<TournamentDTO>();
			if(tournamentList != null)
				oldList = tournamentList;
			
			
			tournamentList = new List<TournamentDTO>();
			
			foreach(TournamentDTO tournament in tournaments)
			{
	            bool found = false;
	            
	            for(int i=0;i<oldList.Count&&!found;i++)
	            {
	            	if(oldList[i].TournamentID.Equals(tournament.TournamentID))
	            	{
	            		found=true;
	            		CopyTournament(tournament,oldList[i]);
	            		
	            		tournamentList.Add(oldList[i]);
	            	}
	            }
	            
	            if(!found)
	            {
		            tournamentList.Add(tournament);
	            }
			}
			// Setting createList here is what makes updateCounter rise after each viewable result.
			GetFavoriteOrganizations();
		}
	}
	
	
	public void RemoveFavoriteOrganization(InstanceID<IOrganization> inOrganization)
	{
		if(SYNETORGlobals.Debugging)
			Debug.Log("About To Remove "+inOrganization.Alias);
		SYNETORGlobals.RemoveFavoriteOrganization(inOrganization, RemoveFavoriteOrganizationsDelegate);
	}
	
	/// <summary>
	/// On success, removes the selected rows from the favorite organizations menu and flags the
	/// main menu list for rebuilding, without fetching anything again.
	/// </summary>
	private void RemoveFavoriteOrganizationsDelegate(bool a,IError e)
	{
		if(e!=null)
		{
			Debug.LogError(e);
		}
		else
		{
			tournamentMenuManager.favoriteOrganizations.RemoveSelectedOrganizations();
			mainMenu.refreshOrganizationList = true;
			
		}
	}
	/// <summary>
	/// Sends a request only when the wanted state differs from the tournament's IsReserved;
	/// otherwise it just fetches both lists again so the UI resyncs.
	/// </summary>
	public void TournamentReserveSelf(TournamentDTO inTournament, bool inState)
	{
		if(inState&&!inTournament.IsReserved)
		{
			SYNETORGlobals.TournamentReserveSelf(inTournament.TournamentID, TournamentReserveSelfDelegate);
		}
		else if(!inState && inTournament.IsReserved)
		{
			SYNETORGlobals.TournamentReserveSelfRemove(inTournament.TournamentID, TournamentReserveSelfRemoveDelegate);
		}
		else
		{
			this.GetReservedTournaments();
			this.GetViewableTournaments();
		}
	}
	/// <summary>
	/// Both lists are fetched again whatever the result or error.
	/// </summary>
	public void TournamentReserveSelfDelegate(bool inState, IError e)
	{
		this.GetReservedTournaments();
		this.GetViewableTournaments();
	}
	
	public void TournamentReserveSelfRemove(InstanceID<ITournament> inTournament)
	{
	}
	
	public void TournamentReserveSelfRemoveDelegate(bool inState, IError e)
	{
		this.GetReservedTournaments();
		this.GetViewableTournaments();
	}
	
	/// <summary>
	/// Copies the fields one by one into the existing object, so anything holding targetTournament
	/// sees the new values.
	/// </summary>
	public void CopyTournament(TournamentDTO sourceTournament,TournamentDTO targetTournament)
	{
		targetTournament.CanReserveSelf = sourceTournament.CanReserveSelf;
		targetTournament.ContactEmail = sourceTournament.ContactEmail;
		targetTournament.ContactNumber = sourceTournament.ContactNumber;
		targetTournament.IsReserved = sourceTournament.IsReserved;
		targetTournament.Location = sourceTournament.Location;
		targetTournament.OrganizationName = sourceTournament.OrganizationName;
		targetTournament.ReservationURL = sourceTournament.ReservationURL;
		targetTournament.StartTime = sourceTournament.StartTime;
		targetTournament.Length = sourceTournament.Length;
		targetTournament.Status = sourceTournament.Status;
		targetTournament.TournamentID = sourceTournament.TournamentID;
		targetTournament.TournamentName = sourceTournament.TournamentName;
	}
}
