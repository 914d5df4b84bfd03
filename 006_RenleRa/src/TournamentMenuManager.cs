/*
 * Groups named menus into sets that slide in and out through their MenuManager, showing at most
 * one menu per group. Display finds a menu by name, stops every menu in its group and starts the
 * chosen one. It also keeps a stack of default menus per group, so hiding a menu slides the
 * previous default back in. List and info components call Display and SetDefaultMenu by name, so
 * each menu name must exist in menuGroupList.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;


[System.Serializable]
public class TournamentMenuListEntry
{
	public string name;
	public MenuManager menuManager;
}

/// <summary>
/// currentMenuIndex is -1 when the group shows nothing; defaultMenuStack holds menu indices, with
/// the last one being the menu to return to.
/// </summary>
[System.Serializable]
public class TournamentMenuList
{
	public string name;
	public bool isActive;
	public List<TournamentMenuListEntry> menuList;
	
	public int currentMenuIndex;
	
	public bool useDefaultMenu;
	
	public int defaultMenuIndex;
	public List<int> defaultMenuStack;
}

public class TournamentMenuManager : MonoBehaviour
{
	public CalendarManager calendarManager;
	public TournamentDirectory tournamentDirectory;
	public TournamentInfoManager tournamentInfoManager;
	public TournamentListManager tournamentListManager;
	public TournamentListManager myTournaments;
	public TournamentListManager searchResults;
	public OrganizationListManager favoriteOrganizations;
	
	
	public List<TournamentMenuList> menuGroupList;
	
	public AnimationCurve slideCurve;
	public float slideTime = 1.0f;
	
	public List<string> monthList;
	// Use this for initialization
	
	void Start()
	{
		// Gives every menu the same slide time and starts each group on the top of its default
		// stack, or on -1.
		for(int i=0;i<menuGroupList.Count;i++)
		{
			for(int j=0;j <menuGroupList[i].menuList.Count;j++)
			{
			
				menuGroupList[i].menuList[j].menuManager.totalMoveTime=slideTime;
			}
			
			if(menuGroupList[i].useDefaultMenu && menuGroupList[i].defaultMenuStack.Count>0)
			{
				menuGroupList[i].currentMenuIndex=menuGroupList[i].defaultMenuStack[menuGroupList[i].defaultMenuStack.Count-1];
			}
			else
			{
				menuGroupList[i].currentMenuIndex=-1;
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	
	//-----------
	//Menu commands
	//-----------
	
	//called by button
	public void DeselectUIObject()
	{
		EventSystem.current.SetSelectedGameObject(null);
	}
	
	//display by menu name
	public void Display(string inName, bool inState)
	{
		Display(inName, inState, true);
	}
	/// <summary>
	/// The first menu with a matching name wins; a name that matches no menu leaves groupIndex at
	/// -1 and cannot be displayed or hidden.
	/// </summary>
	public void Display(string inName, bool inState, bool inStoreIndex)
	{
		int groupIndex = -1;
		
		int menuIndex = -1;
					
		for(int i=0;i<menuGroupList.Count;i++)
		{
			for(int j=0;j <menuGroupList[i].menuList.Count;j++)
			{
				if(menuIndex <0 && menuGroupList[i].menuList[j].name.Equals(inName))
				{
					groupIndex = i;
					menuIndex = j;
				}
			}
		}
		
		if(groupIndex >= 0)
		{
			if(inStoreIndex && inState)//if we change the group to false it should still store active menus as it will transition to this menu
				menuGroupList[groupIndex].isActive = inState;
			
			for(int j=0;j <menuGroupList[groupIndex].menuList.Count;j++)
			{
				// Every menu in the group is told to stop, so only the one started below stays
				// shown.
				menuGroupList[groupIndex].menuList[j].menuManager.SetMove(false);
			}
		}
		
		//Display the Menu
		if(inState)
		{
			//store what the current menu is
			if(inStoreIndex)
			{
				// Stack example: with [0, 2], showing menu 1 gives [0, 2, 1] and default 1; then
				// showing menu 2 cuts the stack back to [0, 2] with default 2.
				menuGroupList[groupIndex].currentMenuIndex=menuIndex;
				
				bool inList=false;
				int listIndex=-1;
				//search the defaultMenuStack to see if the current index is already there
				for(int i=0;i<menuGroupList[groupIndex].defaultMenuStack.Count;i++)
				{
					if(menuGroupList[groupIndex].defaultMenuStack[i]==menuIndex)
					{
						inList=true;
						listIndex=i;
					}
				}
				//if he currentIndex is not there... add it anyway
					//if it IS there, then remove all indexes until this point
				
				if(!inList)
				{
					menuGroupList[groupIndex].defaultMenuStack.Add(menuIndex);
					menuGroupList[groupIndex].defaultMenuIndex=menuGroupList[groupIndex].defaultMenuStack[menuGroupList[groupIndex].defaultMenuStack.Count-1];
				}
				else
				{
					for(int i=menuGroupList[groupIndex].defaultMenuStack.Count-1;i>listIndex;i--)
					{
						menuGroupList[groupIndex].defaultMenuStack.RemoveAt(i);
					}
					menuGroupList[groupIndex].defaultMenuIndex=menuIndex;
				}
			}
			
			
			
			menuGroupList[groupIndex].menuList[menuIndex].menuManager.SetMove(true);
		}
		//if exit the menu, go back to the previous default menu
		else
		{
			// Hiding only returns to a default when the group uses defaults and is active;
			// otherwise the group is marked as showing nothing.
			if(menuGroupList[groupIndex].useDefaultMenu && menuGroupList[groupIndex].isActive)
			{
				if(menuGroupList[groupIndex].defaultMenuIndex>=0)
				{
					// If the hidden menu is the current default, it is popped: [0, 2] hiding menu
					// 2 gives [0], default 0, and menu 0 slides back in.
					if(menuGroupList[groupIndex].menuList[menuGroupList[groupIndex].defaultMenuIndex].name.Equals(inName))
					{
						menuGroupList[groupIndex].defaultMenuStack.RemoveAt(menuGroupList[groupIndex].defaultMenuStack.Count-1);
						if(menuGroupList[groupIndex].defaultMenuStack.Count>=1)
						{
							menuGroupList[groupIndex].defaultMenuIndex=menuGroupList[groupIndex].defaultMenuStack[menuGroupList[groupIndex].defaultMenuStack.Count-1];
						}
						else
						{
							menuGroupList[groupIndex].defaultMenuIndex=-1;
						}
					}
					
					if(menuGroupList[groupIndex].defaultMenuIndex>=0)
					{
						menuGroupList[groupIndex].menuList[menuGroupList[groupIndex].defaultMenuIndex].menuManager.SetMove(true);
					}
				}
			}
			//otherwise just store that nothing is active
			else
			{
				menuGroupList[groupIndex].currentMenuIndex=-1;
			}
		}
	}
	
	//display menu by group name
	public void DisplayMenuGroup(string inName, bool inState)
	{
		// Marks the group active or inactive and shows or hides its current menu; groups with no
		// current menu only change the flag.
		for(int i=0;i<menuGroupList.Count;i++)
		{
			if(menuGroupList[i].name.Equals(inName))
			{
				menuGroupList[i].isActive = inState;
				
				if(menuGroupList[i].currentMenuIndex != -1)
				{
					this.Display(menuGroupList[i].menuList[menuGroupList[i].currentMenuIndex].name, inState);
				}
			}
		}
	}
	
	public void SetDefaultMenu(string inName, bool inState)
	{
		int groupIndex = -1;
		int menuIndex = -1;
		for(int i=0;i<menuGroupList.Count;i++)
		{
			for(int j=0;j <menuGroupList[i].menuList.Count;j++)
			{
				if(menuIndex <0 && menuGroupList[i].menuList[j].name.Equals(inName))
				{
					groupIndex = i;
					menuIndex = j;
				}
			}
		}
		
		//if the menu is possible...
		if(groupIndex>=0)
		{
			// Turning a menu on makes it the default; turning it off disables defaults for the
			// group only if it is the current default.
			if(inState || menuGroupList[groupIndex].defaultMenuIndex==menuIndex)
			{
				if(inState)
				{
					menuGroupList[groupIndex].useDefaultMenu = true;
					menuGroupList[groupIndex].defaultMenuIndex = menuIndex;
				}
			
				else
				{
					menuGroupList[groupIndex].useDefaultMenu = false;
				}
			}
		}
	}

}
