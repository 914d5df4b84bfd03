using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using RenleRa.Json.Examples;
using SYNETOR.Online2.DTO;
using UnityEngine;
using UnityEngine.UI;
using WebServices;
using Xunit;
using Object = UnityEngine.Object;

namespace SYNETOR.Tests
{
    /// <summary>
    /// The bug report and the skins, with the bug tracker and the skin host stand-ins where the
    /// client's URLs lead (the hosts entry and certificate of the README's setup).
    /// </summary>
    public class WebTests : ClientTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes to its own fresh folder
        /// and the Single checks see only its own reports.
        /// </summary>
        private readonly string reports = Path.Combine(Path.GetTempPath(), "bugreports-" + Guid.NewGuid());
        private readonly BugTracker bugTracker;
        private readonly SkinHost skinHost;

        public WebTests() : base("game-world.json")
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            // The ports are fixed at 80 and 443, so two instances could not run at once; the
            // disabled test parallelization keeps them apart.
            bugTracker = new BugTracker(80, reports);
            skinHost = new SkinHost(443, Path.Combine(here, "skins"), new X509Certificate2(Path.Combine(here, "skinhost.pfx"), ""));
        }

        public override void Dispose()
        {
            base.Dispose();
            bugTracker.Dispose();
            skinHost.Dispose();
        }

        /// <summary>
        /// Finds the drawn label, then clicks the first drawn rectangle with the same x and a
        /// larger y whose text starts with "{". It waits two frames for focus, types the text into
        /// the IMGUI field, then waits three more frames.
        /// </summary>
        private static void Field(string label, string text)
        {
            var under = Engine.Drawn.First(d => d.Value == label).Key;
            Engine.Click(Engine.Drawn.First(d => d.Value.StartsWith("{") && d.Key.x == under.x && d.Key.y > under.y).Key.center);
            Frames(2);
            Examples.Player.Program.Run("type imgui " + text);
            Frames(3);
        }

        [Fact]
        public void ABugReportReachesTheTrackerOnlyWithAValidEmail()
        {
            var errors = new List<string>();
            // The form's validation message and the send confirmation both come through Unity's
            // log, so they are gathered here.
            Application.LogCallback log = (text, stack, type) => errors.Add(text);
            Application.logMessageReceived += log;
            Join("Table Play");
            Do("click Menu\nwait 10\nclick Report a bug\nwait 10");
            Assert.True(Shows("Bug Report"));
            Field("Title:", "Chips vanish");
            // Neither an empty address nor "dana.example", which has no @, gets through: each logs
            // the warning and leaves the form open with [SUBMIT] still shown.
            foreach (var email in new[] { "", "dana.example" })
            {
                Field("Email (REQUIRED):", email);
                Do("click [SUBMIT]\nwait 1s");
                Assert.Contains("Please enter a valid email!", errors);
                Assert.True(Shows("[SUBMIT]"));
                errors.Clear();
            }
            Field("Email (REQUIRED):", "dana@example.com");
            Field("Description:", "The pot showed 0 after a split.");
            // Ticks Urgent and the screenshot box. The tracker's report must then carry "Priority:
            // Urgent" and come with exactly one png next to the txt.
            Do("click [ ] Urgent\nclick [ ] Send Screenshot? (Recommended)\nwait 3\nclick [SUBMIT]");
            // The send finishes some frames after the click, so the test polls for the
            // confirmation instead of checking once.
            Assert.True(WaitUntil(() => errors.Contains("Sent bug report!")));
            var report = File.ReadAllText(Directory.GetFiles(reports, "*.txt").Single());
            // The client prefixes the typed title with "RR - " before sending it.
            Assert.Contains("Title: RR - Chips vanish", report);
            Assert.Contains("Watcher: dana@example.com", report);
            Assert.Contains("Priority: Urgent", report);
            Assert.Single(Directory.GetFiles(reports, "*.png"));

            // Reopening the form and cancelling must leave no "Bug Report Thread" object behind
            // and close the window.
            Do("wait 10\nclick Menu\nwait 10\nclick Report a bug\nwait 10\nclick [CANCEL]\nwait 3");
            Assert.Null(GameObject.Find("Bug Report Thread"));
            Assert.False(Shows("Bug Report"));
            Application.logMessageReceived -= log;
        }

        [Fact]
        public void TheTournamentSkinsComeFromTheSkinHost()
        {
            // Requests the logo texture by checksum before the scene needs it. The "(harbor-logo)"
            // and "(harbor-cardback)" marks in the shown tree mean those images were fetched from
            // the skin host.
            SYNETORGlobals.GetTexture(new ImageDTO { CheckSum = "harbor-logo-1" });
            Join("Table Play");
            Assert.True(WaitFor("(harbor-logo)", 15));
            Assert.True(WaitFor("(harbor-cardback)"));
        }
    }

    /// <summary>
    /// The alert sounds, the asset explorer and the small components, in the scenes of the example.
    /// </summary>
    public class ExtrasTests : ClientTests
    {
        [Fact]
        public void AlertSoundsStepPlayAndStay()
        {
            Start();
            LogIn();
            Do("press ETPGMainMenu2.SettingsButton\nwait 3\npress ETPGSettingsMenu.ShowAudioTab\nwait 3\npress ETPGSettingsMenu.NotificationLeftButton\nwait 3");
            // One step left from the default setting lands on Knock: it is stored as
            // "internal:Knock" and played once.
            Assert.Equal("internal:Knock", PlayerPrefs.GetString("PokerAlert"));
            Assert.Contains("(played Knock at 1)", Do("show Globals"));
            // Two steps right from Knock reach Bell; PlayerPrefs.Reload then shows the choice was
            // saved, not just held in memory.
            Do("press ETPGSettingsMenu.NotificationRightButton\nwait 3\npress ETPGSettingsMenu.NotificationRightButton\nwait 3\npress ETPGSettingsMenu.NotificationPlayButton\nwait 3");
            Assert.Contains("(played Bell at 1)", Do("show Globals"));
            PlayerPrefs.Reload();
            Assert.Equal("internal:Bell", PlayerPrefs.GetString("PokerAlert"));
        }

        [Fact]
        public void TheAssetExplorerBrowsesTheCustomSkinsAndAnswers()
        {
            // Registers a file list for the Tables folder in the shared Resources.Assets map and
            // removes it in finally. Felt.png has an image; Missing.png has none, so its info
            // panel shows "?" for the size.
            Resources.Assets["CustomSkins/Tables/files"] = new TextAsset(Encoding.UTF8.GetBytes("Felt.png\nMissing.png\n"));
            try
            {
                var tree = Start("AssetExplorer") + Do("show");
                Assert.Contains("Floors: name \"Floors\"", tree);
                Assert.Contains("Boards: thumbnailImage (Boards), name \"Boards\"", tree);
                Do("press @Tables AssetExplorerTreeEntryManager.SetDirectory\nwait 3\npress @Missing AssetExplorerThumbnailManager.SelectAsset\nwait 3");
                Assert.Contains("infoPanelDetails \"Missing / ?\"", Do("show infoPanel"));
                // After Felt is selected, switching to layout 1 shows the folder as a list with
                // Felt's thumbnail.
                Do("press @Felt AssetExplorerThumbnailManager.SelectAsset\nwait 3\npress AssetExplorerManager.SetDirectoryLayout 1\nwait 3");
                Assert.Contains("infoPanelDetails \"Felt / 512 x 512 / Tileable\"", Do("show infoPanel"));
                Assert.Contains("Felt: thumbnailImage (Felt)", Do("show directoryListParent"));
                Assert.Contains("Picked CustomSkins/Tables/Felt", Do("press AssetExplorerManager.Open\nwait 3"));
                // Open reports the picked asset path and closes the explorer window.
                Assert.DoesNotContain("windowPanel", Do("show"));
            }
            finally
            {
                Resources.Assets.Remove("CustomSkins/Tables/files");
            }
        }

        [Fact]
        public void AHighlightedRowGetsBackEachFieldsOwnColour()
        {
            // Two fields, red and green, go into one row. SetDefaultColors has to run before
            // highlighting so the row remembers each field's own colour. Highlighting turns the
            // text white, the second colour given, and unhighlighting restores red and green
            // separately.
            var row = new GameObject("row").AddComponent<AssetExplorerThumbnailManager>();
            foreach (var color in new[] { Color.red, Color.green })
            {
                var field = new GameObject("field").AddComponent<GUI2TextFieldManager>();
                field.textField.color = color;
                row.textFields.Add(field);
            }
            row.SetDefaultColors();
            row.SetHighlightColors(Color.blue, Color.white);
            row.SetHighlightState(true);
            Assert.Equal(Color.white, row.textFields[1].textField.color);
            row.SetHighlightState(false);
            Assert.Equal(Color.red, row.textFields[0].textField.color);
            Assert.Equal(Color.green, row.textFields[1].textField.color);
        }

        [Fact]
        public void DatabaseEntriesAreFoundByNameAndPath()
        {
            // Builds Library > Music > Jazz > "Blue in Green", with Cover directly under Library.
            // Marking the root and calling InitializeDatabaseEntries must come before any lookup.
            var root = new GameObject("Library").AddComponent<DatabaseCategoryManager>();
            var music = new GameObject("Music").AddComponent<DatabaseCategoryManager>();
            var jazz = new GameObject("Jazz").AddComponent<DatabaseCategoryManager>();
            var song = new GameObject("Blue in Green").AddComponent<DatabaseEntryManager>();
            var cover = new GameObject("Cover").AddComponent<DatabaseTextureEntryManager>();
            music.transform.SetParent(root.transform, false);
            jazz.transform.SetParent(music.transform, false);
            song.transform.SetParent(jazz.transform, false);
            cover.transform.SetParent(root.transform, false);
            song.id = "Blue in Green";
            cover.id = "Cover";
            root.rootCategory = true;
            root.InitializeDatabaseEntries(string.Empty);

            // Category paths are relative to the root and leave out its name ("Music/Jazz"), while
            // an entry's path includes it ("Library/Music/Jazz"). An entry is found only under its
            // own category, so "Music" misses the song that sits in Jazz.
            Assert.Same(jazz, root.GetDatabaseCategory("Music/Jazz"));
            Assert.Null(root.GetDatabaseCategory("Music/Rock"));
            Assert.Same(song, root.GetDatabaseEntry("Blue in Green", "Music/Jazz"));
            Assert.Null(root.GetDatabaseEntry("Blue in Green", "Music"));
            Assert.Equal("Music/Jazz", jazz.GetCategoryPath());
            Assert.Equal("Library/Music/Jazz", song.path);
            // Only the direct child categories of the named path come back: Jazz, not the song
            // inside it.
            Assert.Equal(new[] { jazz }, root.GetAllCategoriesInPath("Music"));
            Assert.Equal(new[] { jazz.transform }, root.GetDatabaseCategoryContents("Music"));
            Assert.Same(cover, root.GetDatabaseEntry("Cover", root));
        }

        [Fact]
        public void TheJsonSamplesRoundTrip()
        {
            var logs = new List<string>();
            Application.LogCallback log = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += log;
            try
            {
                new JNSimpleObjectSample().Sample();
                new JNBsonSample().Sample();
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            // The samples log in a fixed order: a count, a Base64 string that must decode to some
            // bytes, then the object's name.
            Assert.Equal("4", logs[0]);
            Assert.NotEmpty(Convert.FromBase64String(logs[1]));
            Assert.Equal("Simple Object", logs[2]);
        }

        [Fact]
        public void AHeldColourButtonRepeatsAtItsInterval()
        {
            Start();
            LogIn();
            Do("press ETPGMainMenu2.SettingsButton\nwait 3");
            // The button is held for 11 frames of 1/30 s, about 0.37 s, then released for one more
            // frame. Its repeat timing must give exactly 2 clicks in that span.
            var button = GameObject.Find("bluePlusButton").GetComponent<ColorButton>();
            var clicks = 0;
            button.onClick.AddListener(() => clicks++);
            button.Press();
            for (var i = 0; i < 11; i++)
                Engine.Frame(1f / 30f);
            button.Release();
            Engine.Frame(1f / 30f);
            Assert.Equal(2, clicks);
        }

        [Fact]
        public void TheSearchPickersFollowTheKeysAndFilterByTime()
        {
            Start();
            LogIn();
            Do("press CalendarManager.DisplaySubMenu Search\nwait 3");
            // Key presses on the selected hour dropdown: three DownArrows and Return pick "01" and
            // close the list. More moves ended by Escape keep "01", and Tab moves the selection on
            // to the minute dropdown.
            var hour = GameObject.Find("timeStartField").GetComponent<GUI2DropdownDateManager>().hourDropdown;
            hour.Select();
            Do("key DownArrow\nwait 5\nkey DownArrow\nwait 5\nkey DownArrow\nwait 5\nkey Return\nwait 5");
            Assert.Equal("01", hour.options[hour.value].text);
            Assert.Null(hour.transform.Find("Dropdown List"));
            Do("key DownArrow\nwait 5\nkey DownArrow\nwait 5\nkey Escape\nwait 5");
            Assert.Equal("01", hour.options[hour.value].text);
            Do("key Tab\nwait 5");
            Assert.Equal("minuteDropdown", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);

            // A day picked before the year stays picked.
            var dateStart = GameObject.Find("dateStartField").GetComponent<GUI2DropdownDateManager>();
            // Month, then day, then year: setting the year last must not reset day 19 to something
            // else.
            Do("pick dateStartField/monthDropdown December\npick dateStartField/dayDropdown 19\npick dateStartField/yearDropdown " + DateTime.Now.Year);
            Assert.Equal(new DateTime(DateTime.Now.Year, 12, 19), dateStart.date);

            // Friday Live started a minute ago: an hour after now leaves it out, unless it is late.
            var later = DateTime.Now.AddHours(1);
            Do("toggle tournamentSearchToggle on\ntype tournamentSearchField live\ntoggle timeStartToggle on\n" +
                "pick timeStartField/hourDropdown " + later.Hour.ToString("00") + "\npress CalendarManager.FindTournaments\nwait 1s");
            Assert.Contains(later.Day == DateTime.Now.Day ? "\"0 tournaments found\"" : "\"1 tournament found\"", Do("show SearchResults"));

            // A picker with only a month dropdown: UpdateMonth takes month 1 from option "01".
            // Once isDefaultEmpty is off and a day dropdown exists, the same call also sets day to
            // 1.
            var monthOnly = new GameObject("picker").AddComponent<GUI2DropdownDateManager>();
            monthOnly.dayDropdown = monthOnly.yearDropdown = null;
            monthOnly.monthDropdown = new GameObject("month").AddComponent<Dropdown>();
            monthOnly.monthDropdown.AddOptions(new List<string> { "01", "02" });
            monthOnly.UpdateMonth();
            Assert.Equal(1, monthOnly.month);
            monthOnly.isDefaultEmpty = false;
            monthOnly.dayDropdown = new GameObject("day").AddComponent<Dropdown>();
            monthOnly.UpdateMonth();
            Assert.Equal(1, monthOnly.day);
        }

        [Fact]
        public void ThemeColoursAndTranslatedTexts()
        {
            Start();
            LogIn();
            // Highlighting the Audio tab gives its text the theme's "Selected" colour and leaves
            // General "Unselected". A colour name the theme lacks gives black.
            Do("press ETPGMainMenu2.SettingsButton\nwait 3\npress @AudioTabText GUI2ButtonHighlightPropertiesManager.HighlightButton\nwait 3");
            var theme = GameObject.Find("Theme").GetComponent<VariableColorGroup>();
            Assert.Equal(theme.GetColor("Selected"), GameObject.Find("AudioTabText").GetComponent<Text>().color);
            Assert.Equal(theme.GetColor("Unselected"), GameObject.Find("GeneralTabText").GetComponent<Text>().color);
            Assert.Equal(Color.black, theme.GetColor("NoSuchColour"));

            Do("press CalendarManager.DisplaySubMenu Search\nwait 3");
            var field = GameObject.Find("tournamentSearchField").GetComponent<InputField>();
            Assert.Equal(theme.GetColor("Selection"), field.selectionColor);
            Assert.Equal(theme.GetColor("Highlighted"), GameObject.Find("hourDropdown").GetComponent<Dropdown>().colors.highlightedColor);

            // After switching to Spanish, the month dropdown's option 1 reads "Enero". The join
            // screen's line holds as many underscores as the translated label has characters.
            Do("press ETPGMainMenu2.SettingsButton\nwait 3\npress ETPGSettingsMenu.SetLanguage Español\nwait 3\npress CalendarManager.DisplaySubMenu Search\nwait 3");
            var month = GameObject.Find("dateStartField").GetComponent<GUI2DropdownDateManager>().monthDropdown;
            Assert.Equal("Enero", month.options[1].text);
            Do("press ETPGMainMenu2.JoinTournamentButton\nwait 3");
            Assert.Equal(new string('_', PosTranslator.GetValue("GUI_MainMenu_SelectOrganization").Length), GameObject.Find("joinOrganizationLine").GetComponent<Text>().text);
        }

        [Fact]
        public void TheWaitCircleTurnsWhileConnecting()
        {
            Start();
            // The popup is found through Engine.GameObjects, not GameObject.Find, and made to show
            // its connecting state.
            Engine.GameObjects.First(g => g.name == "ServerStatusPopup").GetComponent<ServerStatusPopup>().InitConnecting();
            Frames(2);
            var dots = GameObject.Find("WaitCircle").GetComponent<WaitCircleManager>().dotParent;
            // The dot parent's z rotation must change between two frames while connecting.
            var before = dots.localRotation.eulerAngles.z;
            Frames(1);
            Assert.NotEqual(before, dots.localRotation.eulerAngles.z);
        }

        [Fact]
        public void TheGameSceneShowsTheFrameRateFollowsItsTargetAndOutlines()
        {
            SYNETORGlobals.SetUsingServer(false);
            // Offline, with FPS display on, the counter must read "30.00" after 20 frames and be
            // hidden one frame after the setting is turned off.
            PosPrefsManager.SetDisplayFPS(true);
            Start("MainGame");
            Frames(20);
            var fps = GameObject.Find("FPS").GetComponent<Text>();
            Assert.True(fps.enabled);
            Assert.Equal("30.00", fps.text);
            PosPrefsManager.SetDisplayFPS(false);
            Frames(1);
            Assert.False(fps.enabled);

            // The camera moves toward its target at the same pace whatever input comes.
            var pan = Object.FindObjectOfType<PanCamera>();
            pan.target.transform.position = new Vector3(5f, 0f, 0f);
            var offset = pan.currentXOffset;
            // The first 0.1 s frame measures one step toward the target. After a click, the next
            // 0.1 s frame must move the same amount to 4 decimals, so input does not change the
            // pace.
            Engine.Frame(0.1f);
            var step = pan.currentXOffset - offset;
            Engine.Click(new Vector2(1f, 1f));
            Engine.Frame(0.1f);
            Assert.Equal(step, pan.currentXOffset - offset - step, 4);

            var outline = fps.GetComponent<BetterOutline>();
            var mesh = new VertexHelper();
            // Six empty vertices go in. The outline must return 54, nine times as many.
            mesh.AddUIVertexTriangleStream(Enumerable.Repeat(new UIVertex(), 6).ToList());
            outline.ModifyMesh(mesh);
            var vertices = new List<UIVertex>();
            mesh.GetUIVertexStream(vertices);
            Assert.Equal(54, vertices.Count);
        }
    }
}
