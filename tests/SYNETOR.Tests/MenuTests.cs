/*
 * Drives the example player client through its menus from start to finish. Each test runs the
 * engine frame by frame, types command lines through the player's script runner, and inspects what
 * those commands print and what the engine drew. ClientTests holds the setup all tests share: it
 * starts a server, points the client at it through the ServerOverride resource, and resets the
 * static client globals a previous test may have changed. Dispose then logs out, runs two frames
 * and stops the server. Frames is the only place these helpers sleep, so each wait is counted in
 * frames of at least 33 ms. MenuTests builds its scenarios from Start, LogIn, Do and the polling
 * helpers, and checks results in the printed text or in SYNETORGlobals, PlayerPrefs and
 * PosPrefsManager.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using SYNETOR.Actors;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace SYNETOR.Tests
{
    /// <summary>
    /// Runs the client as the example player starts it, against a server stand-in of its own, and
    /// types the lines a user would.
    /// </summary>
    public abstract class ClientTests : ScriptTests, IDisposable
    {
        /// <summary>
        /// Created with port 0, with Port read back afterwards, so the address handed to the client
        /// is whatever port the server reports.
        /// </summary>
        protected Server Server;

        /// <summary>
        /// The world file name goes to LanlavelNetTests.Data, so derived fixtures can start the
        /// server on other data.
        /// </summary>
        protected ClientTests(string world = "menu-world.json")
        {
            Server = new Server(0, LanlavelNetTests.Data(world));
            Resources.Assets["ServerOverride"] = new TextAsset(Encoding.UTF8.GetBytes("localhost:" + Server.Port));
            // The client keeps its state in statics that outlive one test object. Before each
            // test, the private ServerURL field is blanked by reflection, and the login, the
            // lost-connection flag and the quit request are reset.
            typeof(SYNETORGlobals).GetField("ServerURL", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
            SYNETORGlobals.Logout();
            SYNETORGlobals.SetLostConnection(false);
            Engine.QuitRequested = false;
            // SceneBuilder decides what LoadScene builds; here it builds the example player's
            // scenes.
            Engine.SceneBuilder = Examples.Player.Scenes.Build;
        }

        /// <summary>
        /// Each frame advances the engine by the player's frame time and then sleeps 33 ms, so work
        /// on other threads, such as the server's replies, can catch up. About 30 frames make a
        /// second, which WaitUntil relies on.
        /// </summary>
        protected static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Engine.Frame(Examples.Player.Program.FrameTime);
                Thread.Sleep(33);
            }
        }

        /// <summary>
        /// Types the lines, one a frame, and answers what they printed.
        /// </summary>
        protected static string Do(string lines)
        {
            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try
            {
                // Run returns how many frames to run after the line, which is how "wait" commands
                // take effect. Lines are trimmed, so a trailing space is lost.
                foreach (var line in lines.Split('\n'))
                    Frames(Examples.Player.Program.Run(line.Trim()));
            }
            finally
            {
                // Restoring Console in finally keeps later output uncaptured even when a line
                // throws.
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        protected static string Start(string scene = "Splash")
        {
            Engine.LoadScene(scene);
            return Do("wait 5");
        }

        /// <summary>
        /// Logs in and waits until the server answered, with the player or with an error.
        /// </summary>
        protected static string LogIn(string user = "demo", string password = "demo")
        {
            var printed = Do("type logInUsernameField " + user + "\ntype logInPasswordField " + password + "\npress ETPGMainMenu2.LogInButton");
            // Runs up to 300 frames, about 10 s, until the client has a player or an error popup
            // is found. GameObject.Find gives null when nothing matches, and the condition reads
            // that as false.
            for (var i = 0; i < 300 && !SYNETORGlobals.HasPlayer() && !GameObject.Find("popupPane"); i++)
                Frames(1);
            return printed + Do("wait 10");
        }

        /// <summary>
        /// A spectator answers the spectator question right after opening the join menu and picks
        /// Table1 after the tournament. The organisation is always Button_TestClub. Button names
        /// drop spaces, so "Friday Live" becomes "Button_FridayLive".
        /// </summary>
        protected static void Join(string tournament, bool spectator = false)
        {
            Start();
            LogIn();
            Do("press ETPGMainMenu2.JoinTournamentButton\nwait 3\n" + (spectator ? "press ETPGMainMenu2.SpectatorYesButton\nwait 3\n" : "") +
                "press ETPGMainMenu2.ShowOrganizations\nwait 3\nrow Button_TestClub\nwait 1s\npress ETPGMainMenu2.ShowTournaments\nwait 3\n" +
                "row Button_" + tournament.Replace(" ", "") + "\nwait 1s\n" +
                (spectator ? "press ETPGMainMenu2.ShowTables\nwait 3\nrow Button_Table1\nwait 1s\n" : "") +
                "press ETPGMainMenu2.JoinTournamentJoinButton\nwait 2s");
        }

        /// <summary>
        /// True as soon as any drawn text contains the string.
        /// </summary>
        protected static bool Shows(string text)
        {
            return Engine.Drawn.Any(d => d.Value.Contains(text));
        }

        protected static bool WaitUntil(Func<bool> condition, int seconds = 10)
        {
            // Runs up to seconds*30 frames, so the default 10 allows 300. The condition is checked
            // once more after the loop, so a success on the last frame still counts.
            for (var i = 0; i < seconds * 30 && !condition(); i++)
                Frames(1);
            return condition();
        }

        protected static bool WaitFor(string text, int seconds = 10)
        {
            return WaitUntil(() => Shows(text), seconds);
        }

        /// <summary>
        /// Two frames run between the logout and stopping the server, giving the client a chance to
        /// act on the logout while the server is still up.
        /// </summary>
        public virtual void Dispose()
        {
            SYNETORGlobals.Logout();
            Frames(2);
            Server.Dispose();
        }
    }

    public class MenuTests : ClientTests
    {
        /// <summary>
        /// The calendar's object for a day of the current month.
        /// </summary>
        static string Day(DateTime date)
        {
            // Calendar cells are numbered from the weekday of the 1st, with Sunday as 0, so the
            // day of the month is shifted by that number. If the 1st is a Wednesday (3), the 10th
            // is 10 - 1 + 3 = 12, which gives "Day12".
            return "Day" + (date.Day - 1 + (int)new DateTime(date.Year, date.Month, 1).DayOfWeek).ToString("00");
        }

        [Fact]
        public void StartShowsTheLoginScreenWithTheVersionAndRememberedName()
        {
            // Set before Start, so the login screen finds the remembered name when it loads.
            PlayerPrefs.SetString("Username", "dana");
            var screen = Start() + Do("show logInPanel");
            // In "show" output, field contents appear in brackets and texts in quotes.
            Assert.Contains("versionText \"" + SYNETORVersionInfo.Version + "\"", screen);
            Assert.Contains("logInUsernameField [dana]", screen);
            Assert.Contains("graphicsDemoButton", screen);
        }

        [Fact]
        public void LoggingInGreetsThePlayerOrShowsWhyNot()
        {
            Start();
            Assert.Contains("Please fill in every field.", Do("press ETPGMainMenu2.LogInButton\nwait 3\nshow ServerStatusPopup"));
            LogIn("demo", "guess");
            Assert.Contains("Server Error: Invalid username or password", Do("show ServerStatusPopup"));
            // The error popup is dismissed before the next attempt. LogIn stops polling as soon as
            // it finds a popup, so one left open would end its wait at once.
            Do("press ServerStatusPopup.Dismiss\nwait 3");
            LogIn();
            var screen = Do("show MainMenu\nshow calendarDayParentObj");
            Assert.Contains("greetingText \"Welcome, demo!\"", screen);
            // Today's cell shows the day number and the tournament icon, since the world has
            // tournaments on today's date, which the calendar test also uses.
            Assert.Contains(Day(DateTime.Now) + ": dateText \"" + DateTime.Now.Day + "\", icon (tournamentIcon)", screen);
        }

        [Fact]
        public void CreatingAnAccountChecksItsFieldsAndFillsTheLogin()
        {
            Start();
            // The e-mail is invalid and the passwords differ, and the e-mail message comes first.
            // So the e-mail is checked before the passwords are compared.
            Do("press ETPGMainMenu2.RegisterButton\nwait 3\ntype registerUsernameField nina\ntype registerPasswordField pw1\n" +
                "type registerConfirmPasswordField pw2\ntype registerFirstNameField Nina\ntype registerLastNameField Berg\ntype registerEmailField nina.example");
            Assert.Contains("Please enter a valid e-mail address.", Do("press ETPGMainMenu2.RegisterConfirmButton\nwait 3\nshow statusText"));
            Assert.Contains("The passwords do not match.", Do("press ServerStatusPopup.Dismiss\ntype registerEmailField nina@example.com\n" +
                "press ETPGMainMenu2.RegisterConfirmButton\nwait 3\nshow statusText"));
            // After the account is made, the login name field already holds the new name.
            var screen = Do("press ServerStatusPopup.Dismiss\ntype registerConfirmPasswordField pw1\npress ETPGMainMenu2.RegisterConfirmButton\nwait 1s\nshow");
            Assert.Contains("Your account is ready. Please log in.", screen);
            Assert.Contains("logInUsernameField [nina]", screen);
            LogIn("nina", "pw1");
            Assert.Contains("Welcome, nina!", Do("show greetingText"));
        }

        [Fact]
        public void ResettingAPasswordSendsTheMail()
        {
            Start();
            var screen = Do("press ETPGMainMenu2.ForgotPasswordButton\nwait 3\ntype resetUsernameField demo\n" +
                "press ETPGMainMenu2.ResetConfirmButton\nwait 1s\nshow statusText");
            Assert.Contains("A mail to reset your password is on its way.", screen);
            // The mail line is found in the same captured text, since Do captures everything
            // written to Console while it runs.
            Assert.Contains("Mail to Dana <demo@example.com>", screen);
            // The reset field is emptied once the request has gone out.
            Assert.Equal("", Object.FindObjectOfType<ETPGMainMenu2>().resetUsernameField.text);
        }

        [Fact]
        public void TheProfileAndPasswordAreKept()
        {
            Start();
            LogIn();
            // Each confirmation opens a status popup, which is dismissed before the next field is
            // typed.
            Do("press ETPGMainMenu2.EditProfileButton\nwait 3\ntype editPhoneNumberField 555-7777\npress ETPGMainMenu2.EditApplyChangesButton\nwait 1s\n" +
                "press ServerStatusPopup.Dismiss\ntype editPasswordField secret\ntype editConfirmPasswordField secret\n" +
                "press ETPGMainMenu2.EditChangePasswordButton\nwait 1s");
            Assert.Contains("Your password is changed.", Do("show statusText"));
            Do("press ServerStatusPopup.Dismiss\npress ETPGMainMenu2.LogOutButton\nwait 1s");
            // After the change, the old password no longer works.
            LogIn();
            Assert.Contains("Invalid username or password", Do("show statusText"));
            Do("press ServerStatusPopup.Dismiss\nwait 3");
            LogIn("demo", "secret");
            Assert.Contains("editPhoneNumberField [555-7777]", Do("press ETPGMainMenu2.EditProfileButton\nwait 3\nshow editProfilePanel"));
        }

        [Fact]
        public void TheCalendarListsFiltersAndReservesTournaments()
        {
            Start();
            LogIn();
            var today = Day(DateTime.Now);
            // The "@" form names the object the press goes to, here today's cell as computed by
            // Day.
            var list = Do("press @" + today + " CalendarDayManager.SelectDay\nwait 1s\nshow TournamentList");
            Assert.Contains("tournamentName \"Friday Live\"", list);
            Assert.Contains("tournamentName \"Sunday Classic\"", list);
            var info = Do("row TournamentListEntry_Sunday Classic\nwait 1s\nshow TournamentInfo");
            Assert.Contains("organization: textField \"Summit Card Room\"", info);
            Assert.Contains("duration: textField \"1 h 30 min\"", info);
            // Toggling the reservation switches the button text, and the tournament then shows up
            // in the player's own list.
            Assert.Contains("Cancel the reservation", Do("press TournamentInfoManager.ToggleReservation\nwait 1s\nshow reserveButtonText"));
            Assert.Contains("tournamentName \"Sunday Classic\"", Do("press ETPGMainMenu2.ReserveTournamentButton\nwait 1s\nshow MyTournamentList"));
            Do("press ETPGMainMenu2.ShowMain\nwait 1s");
            Assert.Contains(today + ": dateText \"" + DateTime.Now.Day + "\", icon (tournamentReservedIcon)",
                Do("press CalendarManager.DisplaySubMenu CalendarReserved\nwait 3\nshow calendarDayParentObj"));
            Assert.DoesNotContain("icon", Do("press CalendarManager.DisplaySubMenu CalendarFavorites\nwait 3\nshow calendarDayParentObj"));
            // A second toggle takes the reservation back: the button returns to "Reserve a seat"
            // and the tournament leaves the list.
            Do("press CalendarManager.DisplaySubMenu CalendarAll\nwait 3\npress @" + today + " CalendarDayManager.SelectDay\nwait 1s\n" +
                "row TournamentListEntry_Sunday Classic\nwait 3\npress TournamentInfoManager.ToggleReservation\nwait 1s");
            Assert.Contains("Reserve a seat", Do("show reserveButtonText"));
            Assert.DoesNotContain("Sunday Classic", Do("press ETPGMainMenu2.ReserveTournamentButton\nwait 1s\nshow MyTournamentList"));
        }

        [Fact]
        public void SearchFindsTournamentsByOrganizationNameAndTime()
        {
            Start();
            LogIn();
            var found = Do("press CalendarManager.DisplaySubMenu Search\nwait 3\ntoggle organizationSearchToggle on\ntype organizationSearchField summit\n" +
                "press CalendarManager.FindTournaments\nwait 1s\nshow SearchResults");
            // "summit" matches by organisation, and here it finds two tournaments, one of them
            // Empty Hall.
            Assert.Contains("\"2 tournaments found\"", found);
            Assert.Contains("Empty Hall", found);
            // The hour is taken from the server's world in local time, so the hour picked matches
            // the test machine's time zone.
            var start = Server.World.Tournaments.First(t => t.Name == "Friday Live").StartTime.ToLocalTime();
            // The old results are closed first, and the organisation filter is switched off. Then
            // only the name "live" and the start hour apply, which leaves one match.
            found = Do("press @SearchResults TournamentListManager.Display False\nwait 1s\ntoggle organizationSearchToggle off\n" +
                "toggle tournamentSearchToggle on\ntype tournamentSearchField live\ntoggle timeStartToggle on\n" +
                "pick timeStartField/hourDropdown " + start.Hour.ToString("00") + "\npress CalendarManager.FindTournaments\nwait 1s\nshow SearchResults");
            Assert.Contains("\"1 tournament found\"", found);
            Assert.Contains("Friday Live", found);

            // Back to the calendar, then out: the search results stay closed.
            Do("press ETPGMainMenu2.ShowMain\nwait 1s\npress ETPGMainMenu2.FullLogOut\nwait 2s");
            // Looked up through Engine.GameObjects by name, since the object stays present and
            // only its activeSelf changes.
            Assert.False(Engine.GameObjects.First(g => g.name == "SearchResults").activeSelf);
        }

        [Fact]
        public void FavouriteOrganizationsAreAddedFilteredAndRemoved()
        {
            Start();
            LogIn();
            // The organisation list is opened again before each row, once for each favourite
            // added.
            Do("press ETPGMainMenu2.FavoriteOrganizationsButton\nwait 3\npress OrganizationListManager.DisplayOrganizationList\nwait 1s\n" +
                "row Button_SummitCardRoom\nwait 1s\npress OrganizationListManager.DisplayOrganizationList\nwait 1s\nrow Button_HarborPokerClub\nwait 1s");
            var both = Do("show MyFavoriteOrganizationsList");
            Assert.Contains("organization \"Harbor Poker Club\"", both);
            Assert.Contains("organization \"Summit Card Room\"", both);
            // The filter "harb" keeps Harbor Poker Club and hides Summit Card Room.
            var filtered = Do("type MyFavoriteOrganizationsList/searchField harb\nwait 3\nshow MyFavoriteOrganizationsList");
            Assert.DoesNotContain("Summit Card Room", filtered);
            // Do trims away the trailing space, leaving the type command with no text, which
            // empties the filter before Harbor Poker Club is selected and removed.
            Do("type MyFavoriteOrganizationsList/searchField \nrow Harbor Poker Club\npress OrganizationListManager.RemoveSelectedOrganizations");
            // The list follows the player's favourites as the server pushes them.
            Assert.True(WaitUntil(() => !Do("show MyFavoriteOrganizationsList").Contains("organization \"Harbor Poker Club\"")));
            Assert.Contains("organization \"Summit Card Room\"", Do("show MyFavoriteOrganizationsList"));
        }

        [Fact]
        public void JoiningATournamentOrWatchingATableLoadsTheGame()
        {
            Start();
            LogIn();
            var lists = Do("press ETPGMainMenu2.JoinTournamentButton\nwait 3\npress ETPGMainMenu2.ShowOrganizations\nwait 3\nshow PanelOrganizations");
            Assert.Contains("Button_HarborPokerClub", lists);
            Do("row Button_HarborPokerClub\nwait 1s\npress ETPGMainMenu2.ShowTournaments\nwait 3\nrow Button_FridayLive\nwait 1s\n" +
                "press ETPGMainMenu2.JoinTournamentJoinButton\nwait 2s");
            // Joining leaves the menu for MainGame, as a player rather than a spectator.
            Assert.Equal("MainGame", Engine.SceneName);
            Assert.False(SYNETORGlobals.IsSpectatorMode());

            // No LogIn this time: the session from the first half is still open, and Start only
            // reloads the splash scene.
            Start();
            Do("press ETPGMainMenu2.JoinTournamentButton\nwait 3\npress ETPGMainMenu2.SpectatorYesButton\nwait 1s\n" +
                "press ETPGMainMenu2.ShowOrganizations\nwait 3\nrow Button_HarborPokerClub\nwait 1s\npress ETPGMainMenu2.ShowTournaments\nwait 3\n" +
                "row Button_FridayLive\nwait 1s\npress ETPGMainMenu2.ShowTables\nwait 3\nrow Button_Table1\nwait 1s\n" +
                "press ETPGMainMenu2.JoinTournamentJoinButton\nwait 2s");
            Assert.Equal("MainGame", Engine.SceneName);
            Assert.True(SYNETORGlobals.IsSpectatorMode());
            // A spectator also picks a table, and its name is kept as the table being watched.
            Assert.Equal("Table 1", SYNETORGlobals.GetSpectatorTableName());
        }

        [Fact]
        public void SettingsAreKeptAndTheAvatarReachesTheServer()
        {
            Start();
            LogIn();
            // The language is switched last in this batch, so the general tab already shows the
            // avatar category in Spanish.
            var general = Do("press ETPGMainMenu2.SettingsButton\nwait 3\npress ETPGSettingsMenu.AutoHideOffButton\n" +
                "press ETPGSettingsMenu.TypeRightButton\npress ETPGSettingsMenu.BluePlusButton\npress ETPGSettingsMenu.SetLanguage Español\nwait 3\nshow GeneralTab");
            Assert.Contains("autoHideOffLine", general);
            Assert.Contains("avatarImage (Dog_1)", general);
            Assert.Contains("avatarCategoryText \"Animales\"", general);
            // The values are read back after Dismiss from PosPrefsManager, PlayerPrefs and
            // SYNETORGlobals.
            Do("press ETPGSettingsMenu.ShowAudioTab\nwait 3\nslide masterSlider 0.5\npress ETPGSettingsMenu.NotificationRightButton\n" +
                "press ETPGSettingsMenu.ShowDisplayTab\npress ETPGSettingsMenu.AAButton 4\npress ETPGSettingsMenu.FPSOnButton\n" +
                "press ETPGSettingsMenu.ShowQATab\npress ETPGSettingsMenu.AutoPlayOnButton\ntype deviceIDField box-7\npress ETPGSettingsMenu.Dismiss\nwait 1s");
            Assert.Equal(0.5f, PosPrefsManager.GetAudioMaster());
            // The notification choice after one right press is kept as "internal:Bell" in the
            // PokerAlert preference.
            Assert.Equal("internal:Bell", PlayerPrefs.GetString("PokerAlert"));
            Assert.Equal(4, PosPrefsManager.GetDisplayAA());
            Assert.True(PosPrefsManager.GetDisplayFPS());
            Assert.True(SYNETORGlobals.GetAutoPlay());
            Assert.Equal("box-7", SYNETORGlobals.GetDeviceID());
            Assert.False(SYNETORGlobals.GetAutoHideCardsEnabled());
            // The avatar is stored with its category folder. The colour is stored as three
            // comma-separated values after one press of the blue plus button.
            Assert.Equal("Animals/Dog_1", SYNETORGlobals.GetAvatar());
            Assert.Equal("128,128,143", SYNETORGlobals.GetAvatarColor());
            Assert.Contains("¡Bienvenido, demo!", Do("show greetingText"));
        }

        [Fact]
        public void RememberedPasswordLogsInAndJoinsOnTheNextStart()
        {
            Start();
            // Remember is switched on before logging in, so the password gets stored.
            Do("toggle logInRememberToggle on");
            LogIn();
            // The stored password is not the plain text that was typed.
            Assert.NotEqual("demo", PlayerPrefs.GetString("Password"));
            Do("press ETPGMainMenu2.SettingsButton\nwait 3\npress ETPGSettingsMenu.AutoLoginOnButton\npress ETPGSettingsMenu.ShowQATab\n" +
                "press ETPGSettingsMenu.AutoJoinOnButton\ntype autoTournamentField Friday Live\npress ETPGSettingsMenu.Dismiss\nwait 3\n" +
                "press ETPGMainMenu2.LogOutButton\nwait 3");
            // Logging out and reloading PlayerPrefs stands for a restart: the next Start has only
            // the saved preferences. Auto login and auto join then take the client into MainGame
            // for Friday Live.
            SYNETORGlobals.Logout();
            PlayerPrefs.Reload();
            Start();
            Do("wait 2s");
            Assert.Equal("MainGame", Engine.SceneName);
            Assert.Equal("Friday Live", SYNETORGlobals.GetTournamentName());
        }

        [Fact]
        public void AutoJoiningATournamentWithNoTableToWatchClosesTheConnectingPopup()
        {
            Start();
            LogIn();
            // Spectator mode is chosen before the full logout, so the later auto join runs as a
            // spectator into a tournament with no table to watch.
            Do("press ETPGMainMenu2.JoinTournamentButton\nwait 3\npress ETPGMainMenu2.SpectatorYesButton\nwait 3\npress ETPGMainMenu2.FullLogOut\nwait 3");
            SYNETORGlobals.SetAutoJoin(true);
            SYNETORGlobals.SetAutoTournament("Empty Hall");
            Do("press ETPGMainMenu2.ShowLogIn\nwait 3");
            LogIn();
            Do("wait 2s");
            Assert.Equal("Empty Hall", SYNETORGlobals.GetTournamentName());
            // FindObjectOfType gives null when no popup of that type exists, so the connecting
            // popup was closed.
            Assert.Null(Object.FindObjectOfType<ServerStatusPopup>());
        }

        [Fact]
        public void APopupOpenedRightAfterADismissStaysOpen()
        {
            Start();
            Do("press ETPGMainMenu2.LogInButton\nwait 3");
            // Run is called directly, without Frames, so the dismiss and the next press come with
            // no frame between them. The popup opened by the second press must survive the first
            // dismiss.
            Examples.Player.Program.Run("press ServerStatusPopup.Dismiss");
            Examples.Player.Program.Run("press ETPGMainMenu2.LogInButton");
            Assert.Contains("Please fill in every field.", Do("wait 3\nshow ServerStatusPopup"));
        }

        [Fact]
        public void LogOutAsksFirstAndEscapeOnTheLoginScreenQuits()
        {
            Start();
            LogIn();
            // Logging out asks for confirmation first. Confirming returns to the login panel and
            // clears the player ID.
            Assert.Contains("Do you want to log out?", Do("press ETPGMainMenu2.LogOutConfirmButton\nwait 3\nshow confirmationPopup"));
            Assert.Contains("logInPanel", Do("press ConfirmationPopup.Confirm\nwait 1s\nshow MainMenu"));
            Assert.False(SYNETORGlobals.HasPlayerID());
            // Escape on the login screen also asks first, and confirming sets QuitRequested, which
            // the constructor clears.
            Do("key escape\nwait 3\npress ConfirmationPopup.Confirm\nwait 2s");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ALostConnectionOffersToLogOut()
        {
            Start();
            LogIn();
            // Stopping the server while logged in is what the client sees as a lost connection.
            Server.Dispose();
            Assert.Contains("The connection to the server was lost.", Do("wait 1s\nshow ServerStatusPopup"));
            Assert.Contains("logInPanel", Do("press ServerStatusPopup.Dismiss\nwait 1s\nshow MainMenu"));
        }

        [Fact]
        public void TheGraphicsDemoNeedsNoServer()
        {
            Start();
            Do("press ETPGMainMenu2.ShowGraphicsDemo\nwait 2s");
            Assert.Equal("MainGame", Engine.SceneName);
            Assert.False(SYNETORGlobals.IsUsingServer());
            Assert.Contains("TestUser10", Do("show gui"));
            // Runs up to 150 frames, about 5 s, until the fourth card is face up. The fifth is
            // expected to be still face down at that point.
            for (var i = 0; i < 150 && !Do("show Table").Contains("Card3 (face up)"); i++)
                Frames(1);
            var board = Do("show Table");
            Assert.Contains("Card3 (face up)", board);
            Assert.Contains("Card4 (face down)", board);
        }
    }
}
