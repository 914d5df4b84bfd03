/*
 * Drives the main menu's login, registration, password reset, profile editing, tournament
 * browsing, join and settings screens. Button handlers switch panels through ClearPanels and
 * tournamentMenuManager.Display, and record the active screen in currentScreen. Server requests go
 * through SYNETORGlobals with callback delegates. Those delegates mostly do not change screens
 * themselves: they set flags (newScreen, shouldLoadLevel, redrawJoinData, triggerGetTables,
 * clearEditPasswords, autoJoinStep) that Update reads and clears on a later frame. Update also
 * runs the auto-join sequence, watches for a lost connection and rebuilds the join lists, while
 * LateUpdate maps the main-menu trigger to navigation for each screen. Login and registration
 * first pass through CheckVersion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SYNETOR.Online2;
using Lanlavel.Base.Errors;

/// <summary>
/// The inspector references below are dereferenced without null checks, so every one used by a
/// screen has to be assigned before that screen is shown.
/// </summary>
public class ETPGMainMenu2 : MonoBehaviour
{
    public GameObject[] mainMenuPanels = null;
    /// <summary>
    /// Activated before each fade-out and scene load or quit; while it is active in the hierarchy,
    /// LateUpdate ignores the main-menu trigger. Show and Dismiss deactivate it.
    /// </summary>
    public GameObject clickBlocker = null;
    public GameObject goldLinesObject = null;
    public MenuManager goldLinesMenu = null;
    public GameObject logoObject = null;
    public MenuManager logoMenu = null;
    public Text greetingText = null;
    public MenuManager greetingMenu = null;
    /// <summary>
    /// ClearPanels ties the language buttons to the logo's visibility, so they appear only on
    /// screens that show the logo.
    /// </summary>
    public MenuManager languageButtonsMenu = null;
    public MenuManager quitButtonMenu = null;
    public Text versionText = null;
    public ConfirmationPopup confirmationPopup = null;
    public ServerStatusPopup serverStatusPopup = null;

    /// <summary>
    /// Scene loaded by LoadNewLevel once the one-second fade has finished.
    /// </summary>
    private string startLevelName = "MainGame";
    private string splashLevelName = "Splash";

    /// <summary>
    /// Screen the menu considers open. It decides how SelectMenuEntry routes a click, what
    /// LateUpdate does with the trigger, whether Update checks the connection, and whether the join
    /// lists are maintained.
    /// </summary>
    private MenuScreen currentScreen = MenuScreen.NONE;
    /// <summary>
    /// Screen change requested by a delegate. Update acts on it once and resets it to NONE; only
    /// MAIN, LOGINAFTERCREATE and LOGINAFTERRESET are handled there.
    /// </summary>
    private MenuScreen newScreen = MenuScreen.NONE;

    /// <summary>
    /// LOGINAFTERCREATE and LOGINAFTERRESET are only ever used as newScreen requests; currentScreen
    /// never takes those values.
    /// </summary>
    enum MenuScreen
    {
		NONE,
        MAIN,
        LOGIN,
        LOGINAFTERCREATE,
        SETTINGS,
        RESERVETOURNAMENT,
        FAVORITEORGANIZATIONS,
        JOINTOURNAMENT,
        REGISTER,
        EDITPROFILE,
        RESET,
        LOGINAFTERRESET,
        SEARCHRESULTS,
        SEARCHORGANIZATIONS,
        TOURNAMENTLIST}
    /// <summary>
    /// One-shot request to fade out and load the game scene, consumed by the next Update.
    /// </summary>
    private bool shouldLoadLevel = false;
    /// <summary>
    /// Auto-join progress read by Update: 0 idle, 1 logged in and waiting for a player, 2 waiting
    /// for the joinable tournament list, 3 tournament chosen, 4 join in progress, 10 spectator
    /// table chosen. Logging out or exiting resets it to 0.
    /// </summary>
    private int autoJoinStep = 0;
    /// <summary>
    /// Three states: empty means no auto-join, null means join the first joinable tournament, and
    /// any other text means join the tournament with that alias. ConnectDelegate and
    /// AutoJoinableTournamentsDelegate both depend on this distinction.
    /// </summary>
    private string autoTournamentName = string.Empty;
    /// <summary>
    /// Each of these lists is replaced wholesale by its fetch delegate. Each menu row is added with
    /// its position in the matching list, and the Select methods index the list with the index they
    /// receive.
    /// </summary>
    private IList<InstanceID<IOrganization>> joinableOrganizations =
        new List<InstanceID<IOrganization>>();
    private IList<InstanceID<ITournament>> joinableTournaments =
        new List<InstanceID<ITournament>>();
    private IList<InstanceID<ITournamentTable>> joinableTables =
        new List<InstanceID<ITournamentTable>>();
    /// <summary>
    /// False until the first Update, which runs the one-time asset load.
    /// </summary>
    private bool isLoaded = false;

    /// <summary>
    /// Only toggles the shared chrome (gold lines, logo, greeting, language buttons) and always
    /// hides the quit button. The caller then activates its own panel.
    /// </summary>
    private void ClearPanels(bool showGoldLines, bool showLogo, bool showGreeting)
    {
        goldLinesMenu.SetVisibility(showGoldLines);
        logoMenu.SetVisibility(showLogo);
        greetingMenu.SetVisibility(showGreeting);
        languageButtonsMenu.SetVisibility(showLogo);
		quitButtonMenu.gameObject.SetActive(false);
    }

	/// <summary>
	/// Looks up a key prefixed with "GUI_MainMenu_" and passes the bare text as the second
	/// argument; for example, GetText("OldVersion") looks up GUI_MainMenu_OldVersion.
	/// </summary>
	private string GetText(string text)
	{
        return PosTranslator.GetValue("GUI_MainMenu_" + text, text);
	}

    #region Log In

    public GameObject logInPanel = null;
	public InputField logInUsernameField = null;
	public InputField logInPasswordField = null;
	public InputField logInTournamentField = null;
    public GameObject logInTournamentRow = null;
    public Toggle logInRememberToggle = null;
    public GameObject graphicsDemoButton = null;
    public GameObject logInQuitRow = null;

    /// <summary>
    /// Resets the login form from stored settings. The password is filled only when remembering is
    /// on, and the tournament row appears only when auto-join is enabled.
    /// </summary>
    public void ShowLogIn()
    {
        ClearPanels(true, true, false);
        currentScreen = MenuScreen.LOGIN;
        // The graphics demo button is hidden when connected to the live server.
        graphicsDemoButton.SetActive(!SYNETORGlobals.IsLiveServer);
        // A successful registration leaves the new alias here. It is saved once as the username,
        // together with an empty saved password, and then cleared so later visits fall back to the
        // stored preferences.
        if (registeredPlayer != null)
        {
            PlayerPrefs.SetString("Username", registeredPlayer);
            PlayerPrefs.SetString("Password", string.Empty);
            registeredPlayer = null;
        }
        logInUsernameField.text = PlayerPrefs.GetString("Username", string.Empty);
        logInPasswordField.text = SYNETORGlobals.GetRememberPassword() ? SYNETORGlobals.GetPassword() : string.Empty;
        bool autoJoinTournament = SYNETORGlobals.GetAutoJoin();
        logInTournamentRow.SetActive(autoJoinTournament);
        if (autoJoinTournament)
        {
            logInTournamentField.text = SYNETORGlobals.GetAutoTournament();
        }
        logInRememberToggle.isOn = SYNETORGlobals.GetRememberPassword();
		versionText.text = SYNETORVersionInfo.Version;
        logInPanel.SetActive(true);
        tournamentMenuManager.Display("LoginPanel", true);
    }

	/// <summary>
	/// Saves every edit immediately, so Show's auto-login and the next ShowLogIn read the latest
	/// username.
	/// </summary>
	public void LogInUsernameEdit()
	{
        PlayerPrefs.SetString("Username", logInUsernameField.text);
	}

	public void LogInPasswordEdit()
	{
	}

    public void LogInTournamentEdit()
    {
        SYNETORGlobals.SetAutoTournament(logInTournamentField.text);
    }

    /// <summary>
    /// Flips the stored setting instead of reading the toggle, then pushes the new value back into
    /// the toggle so the two stay in sync.
    /// </summary>
    public void ToggleRememberPassword()
    {
        bool rememberPassword = !SYNETORGlobals.GetRememberPassword();
        SYNETORGlobals.SetRememberPassword(rememberPassword);
        logInRememberToggle.isOn = rememberPassword;
    }

    /// <summary>
    /// Requires a non-empty username and password. It then fixes the auto-join target and, after
    /// the version check passes, logs in with ConnectDelegate handling the result.
    /// </summary>
    public void LogInButton()
    {
        string currentUsername = logInUsernameField.text;
        string currentPassword = logInPasswordField.text;
        if(currentUsername != string.Empty && currentPassword != string.Empty)
        {
            // With auto-join off the target is empty, meaning no auto-join. With auto-join on and
            // an empty tournament field it becomes null, which AutoJoinableTournamentsDelegate
            // treats as "take the first joinable tournament".
            autoTournamentName = SYNETORGlobals.GetAutoJoin() ? SYNETORGlobals.GetAutoTournament() : string.Empty;
            if (SYNETORGlobals.GetAutoJoin() && autoTournamentName == string.Empty)
            {
                autoTournamentName = null;
            }
            // The password is persisted only while remembering is on; otherwise the stored one is
            // left as it was.
            if (SYNETORGlobals.GetRememberPassword())
            {
                SYNETORGlobals.SetPassword(currentPassword);
            }
            StartCoroutine(CheckVersion(() =>
            {
                serverStatusPopup.InitConnecting();
            	SYNETORGlobals.Login(currentUsername,
            	                 currentPassword,
                                 ConnectDelegate);
			}));
        }
        else
        {
            serverStatusPopup.Init(GetText("PleaseCheckFieldsBlank"),true);
        }
    }
    public void ForgotPasswordButton()
    {
        ShowReset();
    }
    /// <summary>
    /// Switches to offline mode and loads the game scene. Invoke calls LoadNewLevel by name after
    /// the same one second the fade takes, so renaming that method breaks this call.
    /// </summary>
    public void ShowGraphicsDemo()
    {
        SYNETORGlobals.SetUsingServer(false);

        clickBlocker.SetActive(true);
        Invoke("LoadNewLevel", 1.0f);
        PosUiScreenFader.Create().FadeOut(Color.black, 1.0f);
    }
    /// <summary>
    /// Registration is also gated behind the version check; on an outdated live client the register
    /// screen never opens.
    /// </summary>
    public void RegisterButton()
    {
        StartCoroutine(CheckVersion(() =>
        {
            ShowRegister();
        }));
    }
    /// <summary>
    /// The cancel action is empty, so declining just closes the prompt.
    /// </summary>
    public void LogOutConfirmButton()
	{
        confirmationPopup.Init(GetText("LogOut_Prompt"), 
            ()=> {LogOutButton();},
            () => {}
        );
	}
	#endregion
    public void QuitButton()
    {
        confirmationPopup.Init(GetText("Exit_Prompt"),
            () => { Exit(); },
            () => { }
        );
    }

    /// <summary>
    /// Blocks clicks and fades to black, then DelayedExit runs after one second, once the fade has
    /// finished.
    /// </summary>
    private void Exit()
    {
        clickBlocker.SetActive(true);
        Invoke("DelayedExit", 1.0f);
        PosUiScreenFader.Create().FadeOut(Color.black, 1.0f);
    }

    /// <summary>
    /// Clears any pending auto-join and logs out before the application quits.
    /// </summary>
    private void DelayedExit()
    {
        autoJoinStep = 0;
        SYNETORGlobals.Logout();
        Application.Quit();
    }

    #region Reset
    public GameObject resetPanel = null;
    public InputField resetUsernameField = null;
    public void ShowReset()
    {
		ClearPanels(false, true, false);
        currentScreen = MenuScreen.RESET;
        ClearResetFields();
		resetPanel.SetActive(true);
        tournamentMenuManager.Display("ResetPanel", true, false);
    }
    private void ClearResetFields()
    {
		resetUsernameField.text = string.Empty;
	}
    /// <summary>
    /// The username is trimmed before the blank check, so input made only of spaces counts as
    /// blank. The result arrives in ResetPasswordDelegate.
    /// </summary>
    public void ResetConfirmButton()
    {
        string inUsername = resetUsernameField.text.Trim();
        if(inUsername == string.Empty)
        {
			serverStatusPopup.Init(GetText("PleaseCheckFieldsBlank"), true);
            return;
        }
        serverStatusPopup.InitConnecting();
        SYNETORGlobals.ResetPassword(inUsername,
                                 ResetPasswordDelegate);
    }
    public void ResetReturnButton()
    {
		ClearResetFields();
		ShowLogIn();
    }
    #endregion
    #region Register
    public GameObject registerPanel = null;
	public InputField registerUsernameField = null;
	public InputField registerPasswordField = null;
	public InputField registerConfirmPasswordField = null;
    public InputField registerFirstNameField = null;
    public InputField registerLastNameField = null;
    public InputField registerEmailField = null;
    public InputField registerPhoneNumberField = null;
    string registeredPlayer;

    /// <summary>
    /// Opens the registration form with every field emptied.
    /// </summary>
    public void ShowRegister()
    {
		ClearPanels(false, true, false);
        currentScreen = MenuScreen.REGISTER;
        ClearRegisterFields();
        registerPanel.SetActive(true);
        tournamentMenuManager.Display("RegisterPanel", true, false);
	}

	private void ClearRegisterFields()
	{
        registerUsernameField.text = string.Empty;
        registerPasswordField.text = string.Empty;
        registerConfirmPasswordField.text = string.Empty;
        registerFirstNameField.text = string.Empty;
        registerLastNameField.text = string.Empty;
        registerEmailField.text = string.Empty;
        registerPhoneNumberField.text = string.Empty;
	}

    /// <summary>
    /// Checks run in order (blanks, email format, password match), and only the first failure is
    /// reported. The phone number is optional, and only the username is trimmed.
    /// </summary>
    public void RegisterConfirmButton()
    {
        string inUsername = registerUsernameField.text.Trim();
        string inPassword = registerPasswordField.text;
        string inConfirmPassword = registerConfirmPasswordField.text;
        string inFirstName = registerFirstNameField.text;
        string inLastName = registerLastNameField.text;
        string inEmail = registerEmailField.text;
        string inPhoneNumber = registerPhoneNumberField.text;
		if(inUsername == string.Empty
		|| inPassword == string.Empty
		|| inConfirmPassword == string.Empty
		|| inFirstName == string.Empty
		|| inLastName == string.Empty
		|| inEmail == string.Empty)
		{
			serverStatusPopup.Init(GetText("PleaseCheckFieldsBlank"), true);
			return;
		}
        if(!SYNETORUtils.IsValidEmail(inEmail))
        {
			serverStatusPopup.Init(GetText("PleaseCheckFieldsEmail"), true);
            return;
		}
        if(!inPassword.Equals(inConfirmPassword))
        {
			serverStatusPopup.Init(GetText("PleaseCheckFieldsPassword"),true);
            return;
		}
        serverStatusPopup.InitConnecting();
        PlayerContactInfoDTO playerInfo = new PlayerContactInfoDTO(inFirstName,
                                                                   inLastName,
                                                                   inPhoneNumber,
                                                                   inEmail);
		SYNETORGlobals.CreateUser(inUsername,
                              inPassword,
		                      playerInfo,
                              CreatePlayerDelegate);
	}

	/// <summary>
	/// Empties the form and hides the registration panel through tournamentMenuManager.
	/// </summary>
	public void RegisterReturnButton()
	{
		ClearRegisterFields();
        tournamentMenuManager.Display("RegisterPanel", false);
	}
	#endregion

    #region Main
    public GameObject mainPanel = null;
	/// <summary>
	/// Builds the greeting by substituting the player alias into the translated text, for example
	/// "Welcome {Username}" with alias Player1 becomes "Welcome Player1". It then re-initialises
	/// the reservation directory before showing the calendar.
	/// </summary>
	public void ShowMain()
	{
        ClearPanels(true, false, true);
        currentScreen = MenuScreen.MAIN;
        string greetingString = PosTranslator.GetValue("GUI_MainMenu_Welcome");
		greetingString = greetingString.Replace("{Username}", SYNETORGlobals.GetPlayerAlias());
        greetingText.text = greetingString;
        mainPanel.SetActive(true);
        tournamentMenuManager.Display("MainPanel", true);
        reserveTournamentPanel.Init();
        tournamentMenuManager.Display("Calendar", true);
	}
    public void EditProfileButton()
    {
        ShowEditProfile();
    }
    public void ReserveTournamentButton()
    {
        ShowReserveTournament();
    }
    public void JoinTournamentButton()
    {
        ShowJoinTournament();
    }
    public void SettingsButton()
    {
        ShowSettings();
    }
    /// <summary>
    /// Logs out and hides the main panel and calendar without opening another screen. LogOutButton
    /// and the lost-connection popup each follow it with ShowLogIn.
    /// </summary>
    public void FullLogOut()
    {
        // Resetting the step stops Update from continuing an auto-join that was still in progress.
        autoJoinStep = 0;
        SYNETORGlobals.Logout();
        tournamentMenuManager.Display("MainPanel", false);
        tournamentMenuManager.Display("Calendar", false);
    }
    public void LogOutButton()
    {
        FullLogOut();
        ShowLogIn();
    }
    #endregion
    #region EditProfile
    public GameObject editProfilePanel = null;
    public InputField editFirstNameField = null;
    public InputField editLastNameField = null;
    public InputField editEmailField = null;
    public InputField editPhoneNumberField = null;
    public InputField editPasswordField = null;
    public InputField editConfirmPasswordField = null;

    /// <summary>
    /// Clears the form first, then prefills the contact fields from the current player. The
    /// password fields stay empty.
    /// </summary>
    private void ShowEditProfile()
    {
		ClearPanels(false, false, true);
        currentScreen = MenuScreen.EDITPROFILE;
        ClearEditFields();
        editFirstNameField.text = SYNETORGlobals.GetPlayerFirstName();
        editLastNameField.text = SYNETORGlobals.GetPlayerLastName();
        editEmailField.text = SYNETORGlobals.GetPlayerEmail();
        editPhoneNumberField.text = SYNETORGlobals.GetPlayerPhoneNumber();
        editProfilePanel.SetActive(true);
        tournamentMenuManager.Display("EditProfilePanel", true, false);
	}

    private void ClearEditFields()
    {
		editFirstNameField.text = string.Empty;
		editLastNameField.text = string.Empty;
		editEmailField.text = string.Empty;
		editPhoneNumberField.text = string.Empty;
        editPasswordField.text = string.Empty;
        editConfirmPasswordField.text = string.Empty;
	}

	/// <summary>
	/// First name, last name and a valid email are required, while the phone number may be empty.
	/// Success or failure is reported by EditProfileDelegate without a screen change.
	/// </summary>
	public void EditApplyChangesButton()
    {
        string inFirstName = editFirstNameField.text;
        string inLastName = editLastNameField.text;
        string inEmail = editEmailField.text;
        string inPhoneNumber = editPhoneNumberField.text;
		if(inFirstName == string.Empty
		|| inLastName == string.Empty
		|| inEmail == string.Empty)
		{
			serverStatusPopup.Init(GetText("PleaseCheckFieldsBlank"), true);
			return;
		}
		if(!SYNETORUtils.IsValidEmail(inEmail))
		{
			serverStatusPopup.Init(GetText("PleaseCheckFieldsEmail"), true);
			return;
		}
		serverStatusPopup.InitConnecting();
		PlayerContactInfoDTO playerInfo = new PlayerContactInfoDTO(inFirstName,
																   inLastName,
																   inPhoneNumber,
																   inEmail);
		SYNETORGlobals.EditUser(playerInfo, EditProfileDelegate);
	}

    /// <summary>
    /// On success ChangePasswordDelegate sets clearEditPasswords, and Update empties both password
    /// fields on the next frame.
    /// </summary>
    public void EditChangePasswordButton()
    {
        string inPassword = editPasswordField.text;
        string inConfirmPassword = editConfirmPasswordField.text;
        if(inPassword == string.Empty
        || inConfirmPassword == string.Empty)
        {
			serverStatusPopup.Init(GetText("PleaseCheckFieldsBlank"), true);
            return;
		}
        if(!inPassword.Equals(inConfirmPassword))
        {
			serverStatusPopup.Init(GetText("PleaseCheckFieldsPassword"),true);
            return;
		}
        serverStatusPopup.InitConnecting();
        SYNETORGlobals.ChangePassword(inPassword, ChangePasswordDelegate);
    }
	public void EditReturnButton()
	{
		ClearEditFields();
        tournamentMenuManager.Display("EditProfilePanel", false);
		ShowMain();
	}
    #endregion
    #region FavoriteOrganizations
    /// <summary>
    /// Recording this screen makes SelectMenuEntry turn any row click into AddFavoriteOrganization.
    /// </summary>
    public void ShowFavoriteOrganizations()
    {
        ClearPanels(true, false, true);
        currentScreen = MenuScreen.FAVORITEORGANIZATIONS;
        tournamentMenuManager.Display("MyFavoriteOrganizationsList", true, false);
    }
    #endregion
    #region ReserveTournament
    /// <summary>
    /// Initialised again on every ShowMain.
    /// </summary>
    public TournamentDirectory reserveTournamentPanel = null;
    public void ShowReserveTournament()
    {
        ClearPanels(true, false, true);
        currentScreen = MenuScreen.RESERVETOURNAMENT;
        tournamentMenuManager.Display("MyTournamentList", true, false);
    }

    /// <summary>
    /// Unlike most Show methods, this one leaves the shared chrome untouched.
    /// </summary>
    public void ShowSearchResults()
    {
        currentScreen = MenuScreen.SEARCHRESULTS;
        tournamentMenuManager.Display("SearchResults", true, true);
    }

    /// <summary>
    /// Only records the screen. LateUpdate's last branch then sends the trigger back to ShowMain.
    /// </summary>
    public void ShowTournamentList()
    {
        currentScreen = MenuScreen.TOURNAMENTLIST;
    }

    public void ShowTournamentListReturnButton()
    {
        ShowMain();
    }

	public void ReserveTournamentReturnButton()
	{
		ShowMain();
	}
    #endregion
    #region JoinTournament
    public GameObject joinTournamentPanel = null;
    public GameObject spectatorNoUnderline = null;
    public GameObject spectatorYesUnderline = null;
    public GameObject joinTournamentRow = null;
    public MenuManager joinTournamentRowMenu = null;
    public GameObject joinTableRow = null;
    public MenuManager joinTableRowMenu = null;

    public GUI2TextFieldManager joinOrganizationButtonText = null;
    public MenuListManager joinOrganizationMenuList = null;
    public GUI2TextFieldManager joinTournamentButtonText = null;
    public MenuListManager joinTournamentMenuList = null;
    public GUI2TextFieldManager joinTableButtonText = null;
    public MenuListManager joinTableMenuList = null;

    private bool refreshJoinData = false;
    private bool redrawJoinData = false;
    private bool triggerGetTables = false;

    /// <summary>
    /// Collapses the tournament and table rows, then reapplies the stored spectator choice through
    /// its button handler. Each handler starts JoinTournamentRefreshButton, so opening this screen
    /// always fetches fresh organization data.
    /// </summary>
    public void ShowJoinTournament()
    {
        ClearPanels(false, false, true);
        currentScreen = MenuScreen.JOINTOURNAMENT;
        joinTournamentRowMenu.SetOpenVisbility(false);
        joinTableRowMenu.SetOpenVisbility(false);
        if (SYNETORGlobals.IsTournamentSpectatorMode())
        {
            SpectatorYesButton();
        }
        else
        {
            SpectatorNoButton();
        }
        joinTournamentPanel.SetActive(true);
        tournamentMenuManager.Display("JoinTournamentPanel", true, false);
        tournamentMenuManager.DisplayMenuGroup("RightMenus", false);
	}

    public MenuListManager searchOrganizationMenuList = null;
    /// <summary>
    /// Set by GetPlayableOrganizationsDelegateFavorite. Update consumes it for whichever of the
    /// favorites, search or join screens is current.
    /// </summary>
    public bool refreshOrganizationList = false;

    public void ShowSearchOrganizations()
    {
        ClearPanels(true, false, true);
        currentScreen = MenuScreen.SEARCHORGANIZATIONS;
        tournamentMenuManager.Display("PanelSearchOrganizations", true, false);
    }

    /// <summary>
    /// Leaving spectator mode also drops any chosen table, because tables are only picked by
    /// spectators.
    /// </summary>
    public void SpectatorNoButton()
    {
        spectatorNoUnderline.SetActive(true);
        spectatorYesUnderline.SetActive(false);
        SYNETORGlobals.SetSpectatorTable(null);
        SYNETORGlobals.SetTournamentSpectatorMode(false);
        JoinTournamentRefreshButton();
    }

    public void SpectatorYesButton()
    {
        spectatorNoUnderline.SetActive(false);
        spectatorYesUnderline.SetActive(true);
        SYNETORGlobals.SetTournamentSpectatorMode(true);
        JoinTournamentRefreshButton();
    }

    /// <summary>
    /// The current screen is checked before the row type. On the favorites or search screens every
    /// click adds that organization whatever inType says; elsewhere inType chooses the
    /// organization, tournament or table handler.
    /// </summary>
    public void SelectMenuEntry(string inType, int inIndex)
    {
        if (currentScreen == MenuScreen.FAVORITEORGANIZATIONS)
        {
            AddFavoriteOrganization(inIndex);
        }
        else if (currentScreen == MenuScreen.SEARCHORGANIZATIONS)
        {
            AddSearchOrganization(inIndex);
        }
        else
        {
            switch (inType)
            {
                case "Organization":
                    SelectOrganization(inIndex);
                    break;
                case "Table":
                    SelectTable(inIndex);
                    break;
                case "Tournament":
                    SelectTournament(inIndex);
                    break;
                default:
                    Debug.LogError("Could not find matching entry type");
                    break;
            }
        }
    }

    /// <summary>
    /// Any change of organization clears the chosen tournament and table. A negative index clears
    /// the organization as well and only redraws. A valid index stores it and fetches its joinable
    /// tournaments.
    /// </summary>
    public void SelectOrganization(int inIndex)
    {
        tournamentMenuManager.Display("PanelOrganizations", false);
        SYNETORGlobals.SetSpectatorTable(null);
        SYNETORGlobals.SetTournament(null);
        if (inIndex < 0)
        {
            SYNETORGlobals.SetOrganization(null);
            redrawJoinData = true;
            joinOrganizationButtonText.ResetToDefaultKey();
        }
        else
        {
            // Compared before SetOrganization so that the tournament and table labels are reset
            // only when the organization actually changes.
            if (SYNETORGlobals.GetOrganizationName() != joinableOrganizations[inIndex].Alias)
            {
                joinTournamentButtonText.ResetToDefaultKey();
                joinTableButtonText.ResetToDefaultKey();
            }
            SYNETORGlobals.SetOrganization(joinableOrganizations[inIndex]);
            joinOrganizationButtonText.SetKey(joinableOrganizations[inIndex].Alias);
            serverStatusPopup.InitConnecting();
            // If no refresh is running, GetJoinableTournamentsDelegate takes its else branch: it
            // dismisses the popup, clears the table list and redraws.
            SYNETORGlobals.GetJoinableTournaments(true, GetJoinableTournamentsDelegate);
        }
    }

    public void ShowOrganizations()
    {
        tournamentMenuManager.Display("PanelOrganizations", true, false);
    }

    /// <summary>
    /// In spectator mode a valid choice sets triggerGetTables, which Update acts on while the join
    /// screen is open. Playing mode just redraws, because tables are not chosen there.
    /// </summary>
    public void SelectTournament(int inIndex)
    {
        tournamentMenuManager.Display("PanelTournaments", false, false);
        SYNETORGlobals.SetSpectatorTable(null);
        if (inIndex < 0)
        {
            SYNETORGlobals.SetTournament(null);
            redrawJoinData = true;
            joinTournamentButtonText.ResetToDefaultKey();
        }
        else
        {
            if (SYNETORGlobals.GetTournamentName() != joinableTournaments[inIndex].Alias)
            {
                joinTableButtonText.ResetToDefaultKey();
            }
            SYNETORGlobals.SetTournament(joinableTournaments[inIndex]);
            joinTournamentButtonText.SetKey(joinableTournaments[inIndex].Alias);
            if (SYNETORGlobals.IsTournamentSpectatorMode())
            {
                serverStatusPopup.InitConnecting();
                triggerGetTables = true;
			}
            else
            {
                redrawJoinData = true;
            }
        }
    }

    public void ShowTournaments()
    {
        tournamentMenuManager.Display("PanelTournaments", true, false);
    }

    /// <summary>
    /// A negative index clears the spectator table but leaves the button label unchanged.
    /// </summary>
    public void SelectTable(int inIndex)
    {
        tournamentMenuManager.Display("PanelTables", false);
        if (inIndex < 0)
        {
            SYNETORGlobals.SetSpectatorTable(null);
        }
        else
        {
            SYNETORGlobals.SetSpectatorTable(joinableTables[inIndex]);
            joinTableButtonText.SetKey(joinableTables[inIndex].Alias);
        }
    }

    public void ShowTables()
    {
        tournamentMenuManager.Display("PanelTables", true, false);
    }

	/// <summary>
	/// Does nothing without a tournament. A spectator with a table loads the game directly. A
	/// player joins through the server: JoinDelegate then calls UpdateKey, and UpdateKeyDelegate
	/// requests the level load.
	/// </summary>
	public void JoinTournamentJoinButton()
	{
        if (SYNETORGlobals.HasTournament())
        {
			if (SYNETORGlobals.IsTournamentSpectatorMode())
			{
	            if (SYNETORGlobals.HasSpectatorTable())
	            {
					//load game
	                shouldLoadLevel = true;
	            }
			}
            else
            {
				serverStatusPopup.InitConnecting();
				SYNETORGlobals.JoinTournament(JoinDelegate, UpdateKeyDelegate);
			}
        }
	}

    /// <summary>
    /// Starts a chain that stops at the first level with nothing selected: organizations, then
    /// tournaments if an organization is set, then tables through triggerGetTables if a tournament
    /// is set. The last stage reached clears refreshJoinData and requests a redraw.
    /// </summary>
    public void JoinTournamentRefreshButton()
    {
        refreshJoinData = true;
        serverStatusPopup.InitConnecting();
        SYNETORGlobals.GetPlayableOrganizations(GetPlayableOrganizationsDelegate);
	}

	/// <summary>
	/// Collapses both dependent rows so they start closed the next time the join screen opens.
	/// </summary>
	public void JoinTournamentReturnButton()
    {
        joinTournamentRowMenu.SetOpenVisbility(false);
        joinTableRowMenu.SetOpenVisbility(false);
        tournamentMenuManager.Display("JoinTournamentPanel", false);
		ShowMain();
	}
    #endregion
    #region Settings
    public ETPGSettingsMenu settingsPanel = null;
    /// <summary>
    /// Hands ChangeAvatar and ShowMain to the settings panel's Init as its callbacks.
    /// </summary>
    private void ShowSettings()
    {
        ClearPanels(false, false, true);
        currentScreen = MenuScreen.SETTINGS;
        settingsPanel.Init(ChangeAvatar, ShowMain);
	}
    #endregion
    #region Delegates
    /// <summary>
    /// Leaves other messages unchanged. For "Server Error" it appends the first line of Details,
    /// with everything up to and including the wrapper prefix removed. For example, "...Error
    /// Wrapper: Table full\n at ..." becomes "Server Error: Table full".
    /// </summary>
    private string GetErrorDetails(IError e)
    {
        string message = e.Message;
        if (message.Equals("Server Error"))
        {
            string firstLineOfDetails = e.Details.Split('\n')[0];
            string redundantText = "Lanlavel.Base.Errors.ErrorWrapperException: Error Wrapper: ";
            if (firstLineOfDetails.Contains(redundantText))
            {
                firstLineOfDetails = firstLineOfDetails.Substring(
                    firstLineOfDetails.IndexOf(redundantText) + redundantText.Length);
            }
            message = message + ": " + firstLineOfDetails;
        }
        return message;
    }

	/// <summary>
	/// On failure it clears the connection and shows the error. On success it records the player
	/// and server mode and always requests MAIN.
	/// </summary>
	private void ConnectDelegate(InstanceID<IPlayer> playerID, IError e)
	{
		if (e != null)
		{
			SYNETORGlobals.ClearConnection();
            Debug.LogError(e);
			serverStatusPopup.Change(GetErrorDetails(e),true);
            return;
		}
        SYNETORGlobals.SetCurrentPlayer(playerID);
        SYNETORGlobals.SetUsingServer(true);
        // When auto-join is off the connecting popup is dismissed here. Otherwise it stays open
        // while Update's auto-join steps run, and the later delegates change or dismiss it.
        if (autoTournamentName != null && autoTournamentName == string.Empty)
        {
            serverStatusPopup.Dismiss();
        }
        else
        {
            autoJoinStep = 1;
        }
        newScreen = MenuScreen.MAIN;
	}

	/// <summary>
	/// The connection is cleared on both outcomes. Success also returns to login through
	/// LOGINAFTERRESET, which empties the reset field first.
	/// </summary>
	private void ResetPasswordDelegate(bool result,IError e)
	{
		if (e != null)
		{
            Debug.LogError(e);
			serverStatusPopup.Change(GetText("ResetPasswordError"),true);
			SYNETORGlobals.ClearConnection();
			return;
		}
		serverStatusPopup.Change(GetText("ResetPasswordSuccess"),true);
		SYNETORGlobals.ClearConnection();
		newScreen = MenuScreen.LOGINAFTERRESET;
    }

	/// <summary>
	/// The new alias is stored for ShowLogIn to prefill, and LOGINAFTERCREATE empties the
	/// registration form before login is shown.
	/// </summary>
	private void CreatePlayerDelegate(InstanceID<IPlayer> playerID,IError e)
	{
		if (e != null)
		{
            Debug.LogError(e);
			serverStatusPopup.Change(GetErrorDetails(e), true);
			SYNETORGlobals.ClearConnection();
			return;
		}
        serverStatusPopup.Change(GetText("CreatePlayerSuccess"), true);
        registeredPlayer = playerID.Alias;
        SYNETORGlobals.ClearConnection();
        newScreen = MenuScreen.LOGINAFTERCREATE;
	}

	private void EditProfileDelegate(bool result, IError e)
	{
		if (e != null)
		{
            Debug.LogError(e);
			serverStatusPopup.Change(GetErrorDetails(e),true);
			return;
		}
		serverStatusPopup.Change(GetText("EditProfileSuccess"),true);
	}

	private void ChangePasswordDelegate(bool result, IError e)
	{
		if (e != null)
		{
            Debug.LogError(e);
			serverStatusPopup.Change(GetErrorDetails(e),true);
			return;
		}
        serverStatusPopup.Change(GetText("ChangePasswordSuccess"), true);
        // Deferred to Update, which clears the password fields.
        clearEditPasswords = true;
	}

	/// <summary>
	/// Picks the first tournament whose alias matches the target, or simply the first tournament
	/// when the target is null. If there is no match or an error occurs, autoJoinStep stays at 2.
	/// Update has no branch for 2, so the sequence stops there.
	/// </summary>
	private void AutoJoinableTournamentsDelegate(IList<InstanceID<ITournament>> tournaments,
												 IError e)
	{
		if (e != null)
		{
            Debug.LogError(e);
            serverStatusPopup.Change(GetErrorDetails(e), true);
			return;
		}
        InstanceID<ITournament> chosenTournament = null;
		foreach (InstanceID<ITournament> tournament in tournaments)
		{
			if (autoTournamentName == null ||
			    autoTournamentName.Equals(tournament.Alias))
			{
                chosenTournament = tournament;
                break;
			}
		}
        if (chosenTournament == null)
        {
            Debug.LogError("Could not find tournament to auto-join.");
		    serverStatusPopup.Dismiss();
            return;
        }
		SYNETORGlobals.SetTournament(chosenTournament);
		// Update sees step 3 on a later frame and continues the sequence.
		autoJoinStep = 3;
	}

	/// <summary>
	/// A successful join is followed by a key update whose result ends the auto-join sequence.
	/// </summary>
	private void AutoJoinTournamentDelegate(bool state, IError e)
	{
		if (e != null)
		{
            Debug.LogError(e);
			serverStatusPopup.Change(GetErrorDetails(e),true);
			return;
		}
        SYNETORGlobals.UpdateKey(AutoUpdateKeyDelegate);
	}

	/// <summary>
	/// The final auto-join stage: it returns the sequence to idle and requests the level load.
	/// </summary>
	private void AutoUpdateKeyDelegate(bool state, IError e)
	{
        Debug.Log("AutoUpdateKeyDelegate");
		if (e != null)
		{
            Debug.LogError(e);
			serverStatusPopup.Change(GetErrorDetails(e),true);
			return;
		}
		autoJoinStep = 0;
		shouldLoadLevel = true;
	}

    private void JoinDelegate(bool state, IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
            serverStatusPopup.Change(GetErrorDetails(e), true);
            return;
        }
		SYNETORGlobals.UpdateKey(UpdateKeyDelegate);
	}

	/// <summary>
	/// On failure the tournament is cleared, so the Join button does nothing until a tournament is
	/// chosen again.
	/// </summary>
	private void UpdateKeyDelegate(bool state, IError e)
	{
		if (e != null)
		{
            SYNETORGlobals.SetTournament(null);
            Debug.LogError(e);
			serverStatusPopup.Change(GetErrorDetails(e), true);
			return;
		}
        shouldLoadLevel = true;
	}

    /// <summary>
    /// During a refresh, the presence of a selected organization name decides whether to continue
    /// to tournaments. Otherwise it ends the chain: the dependent lists are cleared and a redraw is
    /// requested.
    /// </summary>
    private void GetPlayableOrganizationsDelegate(IList<InstanceID<IOrganization>> organizations,IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
            serverStatusPopup.Change(GetErrorDetails(e), true);
            return;
        }
        joinableOrganizations = organizations;
        if (refreshJoinData && SYNETORGlobals.GetOrganizationName() != string.Empty)
        {
            SYNETORGlobals.GetJoinableTournaments(true, GetJoinableTournamentsDelegate);
        }
        else
        {
            serverStatusPopup.Dismiss();
            joinableTournaments.Clear();
            joinableTables.Clear();
            refreshJoinData = false;
            redrawJoinData = true;
        }
    }

    /// <summary>
    /// This is the tournament stage of the refresh chain. With a tournament selected, tables are
    /// fetched later by Update through triggerGetTables; otherwise the chain ends here.
    /// </summary>
    private void GetJoinableTournamentsDelegate(IList<InstanceID<ITournament>> tournaments, IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
            serverStatusPopup.Change(GetErrorDetails(e), true);
            return;
        }
        joinableTournaments = tournaments;
        if (refreshJoinData && SYNETORGlobals.GetTournamentName() != string.Empty)
        {
            triggerGetTables = true;
		}
		else
		{
            serverStatusPopup.Dismiss();
		    joinableTables.Clear();
		    refreshJoinData = false;
		    redrawJoinData = true;
		}
    }

    /// <summary>
    /// Called directly from Update with the tables SYNETORGlobals returns. A null result becomes an
    /// empty list, and this always ends the refresh chain.
    /// </summary>
    private void GetWatchableTournamentTablesDelegate(IList<InstanceID<ITournamentTable>> tables)
    {
        if (tables == null)
        {
            joinableTables.Clear();
        }
        else
        {
            joinableTables = tables;
        }
        serverStatusPopup.Dismiss();
        refreshJoinData = false;
        redrawJoinData = true;
    }
    #endregion
    /// <summary>
    /// Runs through Invoke by name after a fade. It removes the click blocker before switching
    /// scenes.
    /// </summary>
    public void LoadNewLevel()
    {
        Dismiss();
        SceneManager.LoadScene(startLevelName);
    }
    public void LoadSplashLevel()
    {
        Dismiss();
        SceneManager.LoadScene(splashLevelName);
    }
    #region BuiltIn
    /// <summary>
    /// The order below matters. A load requested by auto-join step 10 in this same frame is picked
    /// up by the shouldLoadLevel block further down, and screen requests from delegates are applied
    /// before the join lists are maintained.
    /// </summary>
    public void Update()
    {
        if (!isLoaded)
        {
            isLoaded = true;
            // Runs once per scene instance. VSync is switched on if it was off.
            SYNETORGlobals.LoadAssets();
            if (!PosPrefsManager.GetDisplayVSync())
            {
                PosPrefsManager.SetDisplayVSync(true);
            }
        }
        // The check is skipped on the pre-login screens and while a loss is already flagged. The
        // flag is cleared only from the popup's LogOut action, so the popup is not raised again on
        // every frame.
        if (currentScreen != MenuScreen.LOGIN &&
            currentScreen != MenuScreen.RESET &&
            currentScreen != MenuScreen.REGISTER &&
            !SYNETORGlobals.GetLostConnection() &&
            SYNETORGlobals.CheckLostConnection())
		{
            Debug.LogError("Lost connection at " + DateTime.Now);
            SYNETORGlobals.SetLostConnection(true);
            FullLogOut();
            serverStatusPopup.Init(GetText("LostConnection"), true, GetText("LogOut"), () =>
            {
                SYNETORGlobals.SetLostConnection(false);
                ShowLogIn();
            });
		}
        // Step 1 waits until the player exists; step 2 then waits for
        // AutoJoinableTournamentsDelegate.
        if (autoJoinStep == 1)
        {
            if (SYNETORGlobals.HasPlayer())
            {
                autoJoinStep = 2;
                SYNETORGlobals.GetJoinableTournaments(false, AutoJoinableTournamentsDelegate);
            }
		}
		else if (autoJoinStep == 3)
        {
            if (SYNETORGlobals.HasTournament())
            {
                // Moving to 4 at once prevents later frames from starting a second join while this
                // one is in progress.
                autoJoinStep = 4;
                SYNETORGlobals.SetOrganizationFromTournament();
                if (SYNETORGlobals.IsTournamentSpectatorMode())
                {
                    IList<InstanceID<ITournamentTable>> tables =
                        SYNETORGlobals.GetWatchableTournamentTables();
                    // As a spectator it watches the first watchable table. If there is none,
                    // auto-join is abandoned and spectator mode is turned off.
                    if (tables.Count != 0)
                    {
                        SYNETORGlobals.SetSpectatorTable(tables[0]);
                        SYNETORGlobals.SetTournamentSpectatorMode(true);
                        autoJoinStep = 10;
					}
                    else
                    {
                        autoJoinStep = 0;
                        SYNETORGlobals.SetTournamentSpectatorMode(false);
                        serverStatusPopup.Dismiss();
                    }
                }
                else
                {
					SYNETORGlobals.JoinTournament(AutoJoinTournamentDelegate, 
				                          	  AutoUpdateKeyDelegate);
				}
            }
        }
		else if (autoJoinStep == 10)
        {
			// Step 10 runs on the next frame and loads the game once the chosen table is
			// confirmed.
			if (SYNETORGlobals.HasSpectatorTable())
			{
				SYNETORGlobals.SetUsingServer(true);
                SYNETORGlobals.SetSpectatorModeForTournament();
			    autoJoinStep = 0;
				shouldLoadLevel = true;
			}
        }
		// Cleared before use so the load starts only once. The fade and the Invoke delay are both
		// one second, so the scene switches just as the screen turns black.
		if (shouldLoadLevel)
		{
			shouldLoadLevel = false;
            SYNETORGlobals.SetUsingServer(true);
            SYNETORGlobals.SetSpectatorModeForTournament();
			clickBlocker.SetActive(true);
			Invoke("LoadNewLevel", 1.0f);
			PosUiScreenFader.Create().FadeOut(Color.black, 1.0f);
        }
        if(newScreen != MenuScreen.NONE)
        {
            if (newScreen == MenuScreen.MAIN)
            {
                ShowMain();
            }
            else if (newScreen == MenuScreen.LOGINAFTERCREATE)
			{
				ClearRegisterFields();
                ShowLogIn();
            }
            else if (newScreen == MenuScreen.LOGINAFTERRESET)
			{
				ClearResetFields();
                ShowLogIn();
            }
            newScreen = MenuScreen.NONE;
        }
        if (clearEditPasswords)
        {
            clearEditPasswords = false;
            editPasswordField.text = string.Empty;
            editConfirmPasswordField.text = string.Empty;
        }
        // Removes selections the server no longer allows before redrawing, so a stale tournament
        // or table cannot be joined.
        if (currentScreen == MenuScreen.JOINTOURNAMENT)
        {
            //Handle cases where our selected tournament/table is no longer allowed/visible
            if (SYNETORGlobals.HasTournament() && !SYNETORGlobals.IsTournamentJoinable())
            {
                SYNETORGlobals.SetSpectatorTable(null);
                SYNETORGlobals.SetTournament(null);
                redrawJoinData = true;
            }
            if (SYNETORGlobals.HasSpectatorTable() && !SYNETORGlobals.IsTournamentTableWatchable())
            {
                SYNETORGlobals.SetSpectatorTable(null);
                redrawJoinData = true;
            }
            // Waiting for HasTournament keeps the flag set until a tournament exists.
            if (triggerGetTables && SYNETORGlobals.HasTournament())
            {
                triggerGetTables = false;
                GetWatchableTournamentTablesDelegate(SYNETORGlobals.GetWatchableTournamentTables());
            }
            //Redraw menus
            if(redrawJoinData)
            {
                // The organization list is always rebuilt. The tournament list is rebuilt only
                // when an organization is selected, and the table list only when tournamentName
                // was filled and spectator mode is on. Since tournamentName stays empty without an
                // organization, the table row collapses in that case too.
                redrawJoinData = false;

                // count starts at 1, so count - 1 gives each row its zero-based position in the
                // source list.
                int count = 1;
                int index = 0;
                string organizationName = string.Empty;
                string tournamentName = string.Empty;
                string tableName = string.Empty;

                joinOrganizationMenuList.ClearList();
                organizationName = SYNETORGlobals.GetOrganizationName();
                foreach (InstanceID<IOrganization> organization in joinableOrganizations)
                {
                    joinOrganizationMenuList.AddRow(organization.Alias, (count - 1));
                    if (organization.Alias == organizationName)
                    {
                        index = count - 1;
                    }
                    count++;
                }
                joinOrganizationMenuList.table.SortTable();
                if (organizationName != string.Empty)
                {
                    count = 1;
                    index = 0;
                    joinTournamentMenuList.ClearList();
                    tournamentName = SYNETORGlobals.GetTournamentName();
                    foreach (InstanceID<ITournament> tournament in joinableTournaments)
                    {
                        joinTournamentMenuList.AddRow(tournament.Alias, (count - 1));
                        if (tournament.Alias == tournamentName)
                        {
                            index = count - 1;
                        }
                        count++;
                    }
                    joinTournamentMenuList.table.SortTable();
                    joinTournamentRow.SetActive(true);
                    joinTournamentRowMenu.SetOpenVisbility(true);
                }
                else
                {
                    joinTournamentRowMenu.SetOpenVisbility(false);
                }
                if (tournamentName != string.Empty &&
                    SYNETORGlobals.IsTournamentSpectatorMode())
                {
                    count = 1;
                    index = 0;
                    joinTableMenuList.ClearList();
                    tableName = SYNETORGlobals.GetSpectatorTableName();
                    foreach (InstanceID<ITournamentTable> table in joinableTables)
                    {
                        joinTableMenuList.AddRow(table.Alias, (count - 1));
                        if (table.Alias == tableName)
                        {
                            index = count - 1;
                        }
                        count++;
                    }
                    joinTableMenuList.table.SortTable();
                    joinTableRow.SetActive(true);
                    joinTableRowMenu.SetOpenVisbility(true);
                }
                else
                {
                    joinTableRowMenu.SetOpenVisbility(false);
                }
            }
        }
        // The favorites list is built with plain rows, while the search and join screens show
        // favorite markers.
        if (currentScreen == MenuScreen.FAVORITEORGANIZATIONS &&
            refreshOrganizationList == true)
        {
            refreshOrganizationList = false;
            RefreshOrganizationList(joinOrganizationMenuList, "PanelOrganizations", false);
        }

        if (currentScreen == MenuScreen.SEARCHORGANIZATIONS &&
            refreshOrganizationList == true)
        {
            refreshOrganizationList = false;
            RefreshOrganizationList(searchOrganizationMenuList, "PanelSearchOrganizations", true);
        }
        if(currentScreen == MenuScreen.JOINTOURNAMENT &&
           refreshOrganizationList == true)
        {
            refreshOrganizationList = false;
            RefreshOrganizationList(joinOrganizationMenuList, "PanelOrganizations", true);
        }


    }
    /// <summary>
    /// Handles at most one branch per frame. Nothing responds while the click blocker is up, and
    /// each branch ignores the trigger while a popup is open. Login asks to quit, reset and
    /// register go back to login, search goes to its results, main asks to log out, and any other
    /// screen returns to main.
    /// </summary>
    public void LateUpdate()
    {
        if(clickBlocker.activeInHierarchy)
        {
            //ignore
        }
		else if(currentScreen == MenuScreen.LOGIN && !IsOverlayVisible())
		{
            if (PosGuiLayers.CheckMainMenuTriggerOnUpdate(true))
            {
                QuitButton();
            }
		}
        else if((currentScreen == MenuScreen.RESET || currentScreen == MenuScreen.REGISTER)
            && !IsOverlayVisible())
		{
		    //return to login screen
            if (PosGuiLayers.CheckMainMenuTriggerOnUpdate(true))
            {
                ShowLogIn();
            }
        }
        else if (currentScreen == MenuScreen.SEARCHORGANIZATIONS &&
            !IsOverlayVisible())
        {
            if (PosGuiLayers.CheckMainMenuTriggerOnUpdate(true))
            { 
                ShowSearchResults();
            }
        }
		else if(currentScreen == MenuScreen.MAIN && !IsOverlayVisible())
		{
            if (PosGuiLayers.CheckMainMenuTriggerOnUpdate(true))
            { 
			    LogOutConfirmButton();
            }
		}
		else if(currentScreen != MenuScreen.LOGIN
             && !IsOverlayVisible())
		{
            if (PosGuiLayers.CheckMainMenuTriggerOnUpdate(true))
            { 
			    ShowMain();
            }
        }
    }
    private bool IsOverlayVisible()
    {
        return serverStatusPopup.gameObject.activeInHierarchy
            || confirmationPopup.gameObject.activeInHierarchy;
    }
    /// <summary>
    /// Entry point that clears tournament, table and spectator selections; spectator mode survives
    /// only when the last tournament is being reloaded. A logged-in player goes straight to main;
    /// otherwise login is shown and may log in automatically.
    /// </summary>
    public void Show()
    {
        if (!SYNETORGlobals.GetLoadLastTournament())
        {
            SYNETORGlobals.SetTournamentSpectatorMode(false);
        }
        SYNETORGlobals.SetTableSpectatorMode(false);
        SYNETORGlobals.SetSpectatorTable(null);
        SYNETORGlobals.SetTournament(null);
        SYNETORGlobals.SetTable(null);
		shouldLoadLevel = false;
        clickBlocker.SetActive(false);
        if (SYNETORGlobals.HasPlayerID())
        {
            ShowMain();
        }
        else
        {
            ShowLogIn();
            // Automatic login happens when auto-login is on or a last tournament is waiting, and
            // only when both a saved username and a saved password exist.
            if (SYNETORGlobals.GetAutoLogin() ||
                (SYNETORGlobals.GetLoadLastTournament() &&
                 SYNETORGlobals.GetLastTournamentName() != string.Empty))
            {
                string savedUsername = PlayerPrefs.GetString("Username", string.Empty);
                string savedPassword = SYNETORGlobals.GetPassword();
                if (savedUsername != string.Empty && savedPassword != string.Empty)
                {
                    // A pending last tournament takes priority over the auto-join settings.
                    // Otherwise the same empty, null or name rule as LogInButton applies.
                    if (SYNETORGlobals.GetLoadLastTournament() &&
                        SYNETORGlobals.GetLastTournamentName() != string.Empty)
                    {
                        autoTournamentName = SYNETORGlobals.GetLastTournamentName();
                        SYNETORGlobals.SetLoadLastTournament(false);
                    }
                    else
                    {
                        autoTournamentName = SYNETORGlobals.GetAutoJoin()
                            ? SYNETORGlobals.GetAutoTournament() : string.Empty;
                        if (SYNETORGlobals.GetAutoJoin() && autoTournamentName == string.Empty)
                        {
                            autoTournamentName = null;
                        }
                    }
                    StartCoroutine(CheckVersion(() =>
                    {
                        serverStatusPopup.InitConnecting();
                        SYNETORGlobals.Login(savedUsername,
                                 savedPassword,
                                 ConnectDelegate);
                    }));
                }
            }
        }
        // Both "reload last tournament" settings are cleared on every Show, whether or not they
        // were used.
        SYNETORGlobals.SetLoadLastTournament(false);
        SYNETORGlobals.ClearLastTournamentName();
    }
    public void Dismiss()
    {
        clickBlocker.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Only runs the commit when the avatar actually changed.
    /// </summary>
    private void ChangeAvatar()
    {
        if (AvatarManager.IsAvatarChanged())
        {
            serverStatusPopup.InitConnecting();
            StartCoroutine(ChangeAvatarCoroutine());
        }
    }

    private IEnumerator ChangeAvatarCoroutine()
    {
        AvatarManager.CommitAvatar(GenericSetDelegate);
        Debug.Log("Successfully changed avatar.");
        serverStatusPopup.Dismiss();
        yield return null;
    }
    /// <summary>
    /// Errors from the avatar commit are only logged.
    /// </summary>
    private void GenericSetDelegate(IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
            return;
        }
    }

    /// <summary>
    /// Set by ChangePasswordDelegate and consumed by Update.
    /// </summary>
    private bool clearEditPasswords = false;

    /// <summary>
    /// Off the live server the action runs at once. On live it posts the version and waits for the
    /// reply. The action runs only if the body parses as a bool equal to true. A network error or a
    /// body like "ok" leaves isCurrent false and shows the OldVersion popup instead.
    /// </summary>
    private IEnumerator CheckVersion(Action successAction)
    {
        if (!SYNETORGlobals.IsLiveServer)
        {
            successAction();
            yield break;
        }
        WWWForm postData = new WWWForm();
        postData.AddField("Version", SYNETORVersionInfo.Version);
        postData.AddField("Prefix", SYNETORGlobals.IsLiveServer ? "Live" : "Test");
        WWW tempURLWWW = new WWW("https://www.versioncheck.example/tools/checkversion.php",
                                 postData);
        yield return tempURLWWW;
        bool isCurrent = false;
        if (string.IsNullOrEmpty(tempURLWWW.error))
        {
            bool.TryParse(tempURLWWW.text, out isCurrent);
        }
        tempURLWWW.Dispose();
        if (!isCurrent)
        {
            serverStatusPopup.Init(GetText("OldVersion"), true);
        }
        else
        {
            successAction();
        }
    }
    public void FavoriteOrganizationsButton()
    {
        ShowFavoriteOrganizations();
    }

    public TournamentMenuManager tournamentMenuManager = null;

    /// <summary>
    /// The index comes from a row that RefreshOrganizationList numbered by its position in
    /// joinableOrganizations.
    /// </summary>
    public void AddFavoriteOrganization(int inIndex)
    {
        tournamentMenuManager.tournamentDirectory.AddFavoriteOrganization(joinableOrganizations[inIndex]);
    }

    /// <summary>
    /// Passes the chosen alias to the calendar search and closes the search panel.
    /// </summary>
    public void AddSearchOrganization(int inIndex)
    {
        tournamentMenuManager.calendarManager.SetSearchOrganization(joinableOrganizations[inIndex].Alias);
        tournamentMenuManager.Display("PanelSearchOrganizations", false);
    }

    /// <summary>
    /// Fetches organizations for the favorites and search panels. The delegate sets
    /// refreshOrganizationList, and Update then builds the list for the current screen.
    /// </summary>
    public void DisplayOrganiationList()
    {
        refreshJoinData = true;
        serverStatusPopup.InitConnecting();
        SYNETORGlobals.GetPlayableOrganizations(GetPlayableOrganizationsDelegateFavorite);
    }

    private void GetPlayableOrganizationsDelegateFavorite(IList<InstanceID<IOrganization>> organizations, IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
            serverStatusPopup.Change(GetErrorDetails(e), true);
            return;
        }
        joinableOrganizations = organizations;

        serverStatusPopup.Dismiss();
        refreshOrganizationList = true;
    }

    /// <summary>
    /// Rows are numbered by position in joinableOrganizations. The favorite flag is inverted: 0
    /// marks an organization already among the favorites, matched by alias, and 1 marks any other.
    /// For example, with favorites [A], organizations A and B get 0 and 1.
    /// </summary>
    void RefreshOrganizationList(MenuListManager inMenuList, string inMenuName, bool displayFavorites)
    {
        inMenuList.ClearList();
        int argCount = 0;
        foreach (InstanceID<IOrganization> organization in joinableOrganizations)
        {
            int argIsFavorite = 1;
            IList<InstanceID<IOrganization>> favoriteOrganizations = 
                SYNETORGlobals.GetFavoriteOrganizations();
            for (int i = 0; i < favoriteOrganizations.Count; i++)
            {
                if (organization.Alias.Equals(favoriteOrganizations[i].Alias))
                {
                    argIsFavorite = 0;
                }
            }
            if (displayFavorites)
            {
                inMenuList.AddOrganizationRow(organization.Alias, argCount, argIsFavorite);
            }
            else
            {
                inMenuList.AddRow(organization.Alias, argCount);
            }
            argCount++;
        }
        inMenuList.table.SortOrganizationTable();
        tournamentMenuManager.Display(inMenuName, true, false);
    }

    /// <summary>
    /// Matches by alias and returns the last match if several organizations share one. It returns
    /// null when there is no match or the list is null.
    /// </summary>
    public InstanceID<IOrganization> GetOrganization(string inOrganizationName)
    {
        int organizationIndex = -1;
        if (joinableOrganizations != null)
        {
            for (int i = 0; i < joinableOrganizations.Count; i++)
            {
                if (joinableOrganizations[i].Alias.Equals(inOrganizationName))
                {
                    organizationIndex = i;
                }
            }
        }
        if (organizationIndex >= 0)
        {
            return joinableOrganizations[organizationIndex];
        }
        return null;
    }

    /// <summary>
    /// Only stores the language preference through PosPrefsManager.
    /// </summary>
    public void SetLanguage(string languageKey)
    {
        PosPrefsManager.SetGameplayLanguage(languageKey);
    }
}
