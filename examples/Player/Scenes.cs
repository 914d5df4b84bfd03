/*
 * The scenes, built in place of the Unity scenes from what their scripts look up: components by
 * type, objects by name, inspector fields, and the menus, groups and prefabs that the menu scripts
 * display. Fields left unwired get the engine's blank objects, named after the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Examples.Player
{
    /// <summary>
    /// Builds each named scene as a tree of new objects and wires the fields between them. The
    /// static theme field is the only state shared between methods. Splash assigns it before
    /// Settings and Calendar read it through Theme. The other scenes never touch it.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The twelve names feed the month list of the menu manager and the month dropdowns of the
        /// date pickers. In the dropdowns a blank option comes first, so January sits at index 1
        /// and December at index 12.
        /// </summary>
        private static readonly string[] Months =
        {
            "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December",
        };

        /// <summary>
        /// Registers the row prefabs once, then builds the scene with that name. Any other name
        /// throws ArgumentException before an object is made.
        /// </summary>
        public static void Build(string name)
        {
            // Prefabs always registers MenuListEntry, so that key marks that every row factory is
            // already in place. A second Build skips registering them again.
            if (!Resources.Assets.ContainsKey("DynamicLoad/MenuListEntry"))
                Prefabs();
            switch (name)
            {
                case "Splash": Splash(); break;
                case "MainGame": MainGame(); break;
                // These two scenes are each a single root object holding the init component;
                // nothing is parented or wired.
                case "WinScreen": Add<WinScreenInit>("WinScreen", null); break;
                // Add returns the LoseScreenInit, and its spectateButton object gets a new Text
                // that reads "Spectate".
                case "LoseScreen": Add<LoseScreenInit>("LoseScreen", null).spectateButton.AddComponent<Text>().text = "Spectate"; break;
                case "AssetExplorer": AssetExplorer(); break;
                default: throw new ArgumentException("No scene " + name);
            }
        }

        /// <summary>
        /// Creates the object with Obj and returns the component added to it, so callers can set
        /// its fields at once.
        /// </summary>
        private static T Add<T>(string name, Transform parent, bool active = true) where T : Component
        {
            return Obj(name, parent, active).AddComponent<T>();
        }

        private static GameObject Obj(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            // Passing false keeps the new object's local position, rotation and scale instead of
            // recomputing them. A null parent leaves the object at the scene root.
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Moves each child under the parent's transform, keeping local values as Obj does. Any
        /// Component works as either side, so Transforms, Texts and managers can be mixed in one
        /// call.
        /// </summary>
        private static void Under(Component parent, params Component[] children)
        {
            foreach (var child in children)
                child.transform.SetParent(parent.transform, false);
        }

        private static Text Label(GameObject go, string text)
        {
            // If the object already has a Text, it is reused, so labelling the same object twice
            // only changes the text.
            var label = go.GetComponent<Text>() ?? go.AddComponent<Text>();
            label.text = text;
            return label;
        }

        private static TournamentMenuList Group(TournamentMenuManager manager, string name)
        {
            // Each group starts with empty menu and default-stack lists and uses its default menu.
            // Splash calls Group in the order RightMenus, MainMenus, Info, Lists, and that is
            // their order in menuGroupList.
            var group = new TournamentMenuList { name = name, menuList = new List<TournamentMenuListEntry>(), defaultMenuStack = new List<int>(), useDefaultMenu = true };
            manager.menuGroupList.Add(group);
            return group;
        }

        /// <summary>
        /// Makes the object a menu of the group, hidden until the menu manager displays it.
        /// </summary>
        private static MenuManager Menu(TournamentMenuList group, string name, GameObject panel)
        {
            // A MenuManager already on the panel is reused. The entry's name is the key the group
            // lists it by, and the manager is returned so callers can keep it in their own
            // menuManager field.
            var menu = panel.GetComponent<MenuManager>() ?? panel.AddComponent<MenuManager>();
            group.menuList.Add(new TournamentMenuListEntry { name = name, menuManager = menu });
            // The panel is switched off after registration, so nothing built here is visible until
            // the manager shows it.
            panel.SetActive(false);
            return menu;
        }

        /// <summary>
        /// Adds one VariableColor child per id and returns the same group, so Splash can keep it as
        /// the theme. The grey rises by 0.2 per id, and blue is always 0.2 higher. The first three
        /// ids get (0.2, 0.2, 0.4), (0.4, 0.4, 0.6) and (0.6, 0.6, 0.8).
        /// </summary>
        private static VariableColorGroup Colors(VariableColorGroup group, params string[] ids)
        {
            var shade = 0.2f;
            foreach (var id in ids)
            {
                var color = Add<VariableColor>(id, group.transform);
                color.id = id;
                color.value = new Color(shade, shade, shade + 0.2f);
                shade += 0.2f;
                group.colorList.Add(color);
            }
            return group;
        }

        /// <summary>
        /// A cell of a row prefab: a text field that shows its text on its own object.
        /// </summary>
        private static GUI2TextFieldManager Cell(Transform row, string name)
        {
            var cell = Add<GUI2TextFieldManager>(name, row);
            // The text field's own Text object is destroyed, and the field is pointed at a Text on
            // the cell itself. The row's text then shows on the cell object.
            UnityEngine.Object.Destroy(cell.textField.gameObject);
            cell.textField = cell.gameObject.AddComponent<Text>();
            return cell;
        }

        /// <summary>
        /// The rows that the lists make from Resources/DynamicLoad.
        /// </summary>
        private static void Prefabs()
        {
            // Runs twice and registers "DynamicLoad/TournamentListEntry" and
            // "DynamicLoad/TournamentListEntryExtended". Each lambda captures its own copy of the
            // foreach variable, so each factory keeps its own flag.
            foreach (var extended in new[] { false, true })
                Resources.Assets["DynamicLoad/TournamentListEntry" + (extended ? "Extended" : "")] = Engine.Asset(() =>
                {
                    var row = new GameObject("TournamentListEntry").AddComponent<TournamentListEntryManager>();
                    // Cell order sets the textFields index. tournamentName is at index 1 in the
                    // plain row and at index 2 in the extended one, which is the column
                    // TournamentList filters on.
                    foreach (var cell in extended ? new[] { "date", "time", "tournamentName", "organization" } : new[] { "time", "tournamentName", "organization" })
                        row.textFields.Add(Cell(row.transform, cell));
                    return row.gameObject;
                });
            Resources.Assets["DynamicLoad/MenuListEntry"] = Engine.Asset(() =>
            {
                var row = new GameObject("MenuListEntry").AddComponent<MenuListEntryManager>();
                // The three cells land at indexes 0, 1 and 2. MenuList sorts on columns 2 and then
                // 0, that is favorite and then name.
                foreach (var cell in new[] { "name", "index", "favorite" })
                    row.textFields.Add(Cell(row.transform, cell));
                return row.gameObject;
            });
            Resources.Assets["DynamicLoad/AssetExplorerTreeEntry"] = Engine.Asset(() =>
            {
                var row = new GameObject("AssetExplorerTreeEntry").AddComponent<AssetExplorerTreeEntryManager>();
                row.textFields.Add(Cell(row.transform, "name"));
                // The sub-table makes its rows from this same AssetExplorerTreeEntry factory, so
                // each folder row can hold nested rows of the same shape, parented inside the
                // sub-table.
                row.subTable = Add<GUI2TableManager>("subTable", row.transform);
                row.subTable.rowPrefabName = "AssetExplorerTreeEntry";
                row.subTable.rowParent = row.subTable.transform;
                // The transition manager sits on the sub-table's object, while the row's
                // transition is aimed at the row's own object.
                row.transitionManager = row.subTable.gameObject.AddComponent<GUI2TransitionManager>();
                row.transition.target = row.gameObject;
                return row.gameObject;
            });
            // Both names get the same factory shape: a thumbnail manager with one name cell. Only
            // the object name differs, taken from the captured loop variable.
            foreach (var thumbnail in new[] { "AssetExplorerThumbnail", "AssetExplorerListEntry" })
                Resources.Assets["DynamicLoad/" + thumbnail] = Engine.Asset(() =>
                {
                    var row = new GameObject(thumbnail).AddComponent<AssetExplorerThumbnailManager>();
                    row.textFields.Add(Cell(row.transform, "name"));
                    return row.gameObject;
                });
            Resources.Assets["DynamicLoad/OrganizationListEntry"] = Engine.Asset(() =>
            {
                var row = new GameObject("OrganizationListEntry").AddComponent<OrganizationListEntryManager>();
                row.textFields.Add(Cell(row.transform, "organization"));
                // Each organization row has one text cell and one toggle named "selected" for
                // picking it.
                row.toggleFields.Add(Add<GUI2ToggleManager>("selected", row.transform));
                return row.gameObject;
            });
        }

        /// <summary>
        /// Assigned only by Splash and kept until the next Splash. Theme called before any Splash
        /// would dereference null.
        /// </summary>
        private static VariableColorGroup theme;

        private static VariableColor Theme(string id)
        {
            // First throws InvalidOperationException if no colour has that id. Only the five ids
            // given in Splash exist.
            return theme.colorList.First(c => c.id == id);
        }

        private static void Splash()
        {
            var canvas = new GameObject("Canvas").transform;
            // Built before anything that calls Theme, which happens in Settings and Calendar
            // below. The ids map to greys: Normal 0.2, Highlighted 0.4, Selection 0.6, Selected
            // 0.8 and Unselected 1.0.
            theme = Colors(Add<VariableColorGroup>("Theme", canvas), "Normal", "Highlighted", "Selection", "Selected", "Unselected");
            var menus = Add<TournamentMenuManager>("TournamentMenuManager", canvas);
            menus.monthList.AddRange(Months);
            var right = Group(menus, "RightMenus");
            var left = Group(menus, "MainMenus");
            var info = Group(menus, "Info");
            var lists = Group(menus, "Lists");

            var main = Add<ETPGMainMenu2>("MainMenu", canvas);
            main.tournamentMenuManager = menus;
            // The confirmation popup starts hidden and is not registered in any group.
            main.confirmationPopup.gameObject.SetActive(false);
            Label(main.graphicsDemoButton, "Graphics demo");

            // The popup is created inactive. Its status text and button row are moved into its
            // pane, with the OK text inside the row.
            var popup = Add<ServerStatusPopup>("ServerStatusPopup", canvas, false);
            Under(popup.popupPane.transform, popup.statusText, popup.buttonRow.transform);
            Under(popup.buttonRow.transform, popup.okText);
            // The wait circle is also inactive, under the popup. It becomes the popup's transition
            // named "WaitCircle" with its object as the target.
            var waitCircle = Add<WaitCircleManager>("WaitCircle", popup.transform, false);
            popup.waitCircle.transitionList.Add(new GUI2Transition { name = "WaitCircle", target = waitCircle.gameObject });
            main.serverStatusPopup = popup;

            // The left menus: log in, reset, register, main, profile, join and settings.
            Under(main.logInPanel.transform, main.versionText, main.logInUsernameField, main.logInPasswordField, main.logInTournamentRow.transform,
                main.logInRememberToggle, main.graphicsDemoButton.transform, main.logInQuitRow.transform);
            Under(main.logInTournamentRow.transform, main.logInTournamentField);
            // Each end-edit handler drops the submitted text and calls the menu method with no
            // argument.
            main.logInUsernameField.onEndEdit.AddListener(text => main.LogInUsernameEdit());
            main.logInPasswordField.onEndEdit.AddListener(text => main.LogInPasswordEdit());
            main.logInTournamentField.onEndEdit.AddListener(text => main.LogInTournamentEdit());
            // ToggleRememberPassword flips the saved choice; the start sets the toggle to it without a click.
            main.logInRememberToggle.onValueChanged.AddListener(on => { if (on != SYNETORGlobals.GetRememberPassword()) main.ToggleRememberPassword(); });
            // Panels are registered in this order in the MainMenus group, and each is hidden by
            // Menu.
            Menu(left, "LoginPanel", main.logInPanel);
            Under(main.resetPanel.transform, main.resetUsernameField);
            Menu(left, "ResetPanel", main.resetPanel);
            Under(main.registerPanel.transform, main.registerUsernameField, main.registerPasswordField, main.registerConfirmPasswordField,
                main.registerFirstNameField, main.registerLastNameField, main.registerEmailField, main.registerPhoneNumberField);
            Menu(left, "RegisterPanel", main.registerPanel);
            Under(main.mainPanel.transform, main.greetingText);
            Menu(left, "MainPanel", main.mainPanel);
            Under(main.editProfilePanel.transform, main.editFirstNameField, main.editLastNameField, main.editEmailField, main.editPhoneNumberField,
                main.editPasswordField, main.editConfirmPasswordField);
            Menu(left, "EditProfilePanel", main.editProfilePanel);
            Under(main.joinTournamentPanel.transform, main.spectatorNoUnderline.transform, main.spectatorYesUnderline.transform,
                main.joinOrganizationButtonText, main.joinTournamentRow.transform, main.joinTableRow.transform);
            Label(main.spectatorNoUnderline, "Player");
            Label(main.spectatorYesUnderline, "Spectator");
            Under(main.joinTournamentRow.transform, main.joinTournamentButtonText);
            Under(main.joinTableRow.transform, main.joinTableButtonText);
            // These two rows get their own MenuManagers kept on the main menu. They are not
            // registered in a group, so Menu never hides them.
            main.joinTournamentRowMenu = main.joinTournamentRow.AddComponent<MenuManager>();
            main.joinTableRowMenu = main.joinTableRow.AddComponent<MenuManager>();
            // These are text keys, not shown text. The line added next reuses the organization
            // key.
            main.joinOrganizationButtonText.defaultKey = "GUI_MainMenu_SelectOrganization";
            main.joinTournamentButtonText.defaultKey = "GUI_MainMenu_SelectTournament";
            main.joinTableButtonText.defaultKey = "GUI_MainMenu_SelectTable";
            var organizationLine = Add<Text>("joinOrganizationLine", main.joinTournamentPanel.transform).gameObject.AddComponent<GUI2LineSetter>();
            organizationLine.key = main.joinOrganizationButtonText.defaultKey;
            Menu(left, "JoinTournamentPanel", main.joinTournamentPanel);
            // Settings registers its panel in the same MainMenus group, after JoinTournamentPanel.
            main.settingsPanel = Settings(canvas, menus, left);

            // The lists of the join and favourite screens.
            main.joinOrganizationMenuList = MenuList(canvas, menus, lists, main, "PanelOrganizations", "Organization", "GUI_MainMenu_OrganizationsHeader");
            main.joinTournamentMenuList = MenuList(canvas, menus, lists, main, "PanelTournaments", "Tournament", "GUI_MainMenu_SelectTournament");
            main.joinTableMenuList = MenuList(canvas, menus, lists, main, "PanelTables", "Table", "GUI_MainMenu_SelectTable");
            main.searchOrganizationMenuList = MenuList(canvas, menus, lists, main, "PanelSearchOrganizations", "Organization", "GUI_MainMenu_OrganizationsHeader");

            // The right menus: calendar, tournament lists, search results and favourites.
            var directory = Add<TournamentDirectory>("TournamentDirectory", canvas);
            directory.tournamentMenuManager = menus;
            directory.mainMenu = main;
            // The chained assignment makes the directory both the manager's tournamentDirectory
            // and the main menu's reserveTournamentPanel.
            main.reserveTournamentPanel = menus.tournamentDirectory = directory;
            // The right group's order follows these calls: Calendar, TournamentList,
            // MyTournamentList, SearchResults and MyFavoriteOrganizationsList.
            menus.calendarManager = Calendar(canvas, menus, right);
            menus.tournamentListManager = TournamentList(canvas, menus, right, "TournamentList", "GUI_MainMenu_TournamentListHeader", "GUI_MainMenu_TournamentListSubtitle");
            // The list header gets three tokens, {MONTH}, {DAY} and {YEAR}, each with only its
            // token name set.
            menus.tournamentListManager.headerTokens.AddRange(new[] { "{MONTH}", "{DAY}", "{YEAR}" }.Select(t => new GUI2TokenSetterTokenData { token = t }));
            menus.myTournaments = TournamentList(canvas, menus, right, "MyTournamentList", "GUI_MainMenu_MyTournamentsHeader", "GUI_MainMenu_MyTournamentsSubtitle");
            menus.myTournaments.isReservationList = true;
            // Search results use the plural key as their subtitle with a {COUNT} token. They show
            // the four-cell extended row, so the search box filters column 2.
            menus.searchResults = TournamentList(canvas, menus, right, "SearchResults", "GUI_MainMenu_SearchResultsHeader", "GUI_MainMenu_SearchResultPlural");
            menus.searchResults.isSearchList = true;
            menus.searchResults.useExtendedEntry = true;
            menus.searchResults.headerSubtitleTokens.Add(new GUI2TokenSetterTokenData { token = "{COUNT}" });
            menus.favoriteOrganizations = Favorites(canvas, menus, right, main);
            // Must come after the two tournament lists are set on the manager, because
            // TournamentInfo copies those references when it is built.
            menus.tournamentInfoManager = TournamentInfo(canvas, menus, info);

            // Added after every field above is wired.
            Add<SplashInit>("SplashInit", canvas);
        }

        private static ETPGSettingsMenu Settings(Transform canvas, TournamentMenuManager menus, TournamentMenuList group)
        {
            var settings = Add<ETPGSettingsMenu>("SettingsPanel", canvas);
            settings.tournamentMenuManager = menus;
            var names = new[] { "General", "Audio", "Display", "QA" };
            // Tab indexes follow this array: 0 General, 1 Audio, 2 Display, 3 QA. The tab
            // dictionary below uses those numbers.
            settings.allTabs = names.Select(n => Obj(n + "Tab", settings.transform)).ToArray();
            settings.allTabTexts = names.Select(n => Label(Obj(n + "TabText", settings.transform), n)).ToArray();
            // One line per language key is placed under the General tab, and each is named and
            // labelled with its key.
            settings.languageLines = PosTranslator.GetLanguageKeys().Select(k => Obj(k, settings.allTabs[0].transform)).ToArray();
            foreach (var line in settings.languageLines)
                Label(line, line.name);
            Label(settings.qaButton, "QA");
            // Each setting's lines show which value is chosen.
            var tab = new Dictionary<string, int>
            {
                { "avatar", 0 }, { "red", 0 }, { "green", 0 }, { "blue", 0 }, { "autoLogin", 0 }, { "autoHide", 0 }, { "confirmations", 0 }, { "showCards", 0 },
                { "master", 1 }, { "music", 1 }, { "sfx", 1 }, { "speech", 1 }, { "vibration", 1 },
                { "aa", 2 }, { "cardFront", 2 }, { "customCardSkin", 2 }, { "fps", 2 },
                { "autoJoin", 3 }, { "autoTournament", 3 }, { "autoPlay", 3 }, { "deviceID", 3 },
            };
            // Reflection visits the menu's public fields whose type is a Component or a
            // GameObject. A component field is resolved to its object.
            foreach (var field in typeof(ETPGSettingsMenu).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)))
            {
                var value = field.GetValue(settings);
                var go = value as GameObject ?? (value as Component == null ? null : ((Component)value).gameObject);
                var key = tab.Keys.FirstOrDefault(k => field.Name.StartsWith(k));
                // Null fields and names that match no key stay where they are.
                if (go == null || key == null)
                    continue;
                go.transform.SetParent(settings.allTabs[tab[key]].transform, false);
                // Fields whose names end in "Line", plus vibrationRow, get a Text showing the
                // field name.
                if (field.Name.EndsWith("Line") || field.Name == "vibrationRow")
                    Label(go, field.Name);
            }
            // The avatar's colour buttons repeat while held.
            foreach (var channel in new[] { "Red", "Green", "Blue" })
                foreach (var step in new[] { "Minus", "Plus" })
                {
                    // Six buttons are made, redMinusButton through bluePlusButton. Each click
                    // invokes the matching public method, such as RedPlusButton, on the settings
                    // menu with no arguments.
                    var handler = typeof(ETPGSettingsMenu).GetMethod(channel + step + "Button");
                    var button = Add<ColorButton>(channel.ToLower() + step + "Button", settings.allTabs[0].transform);
                    Label(button.gameObject, step == "Plus" ? "+" : "-");
                    button.onClick.AddListener(() => handler.Invoke(settings, null));
                }
            // The tab titles take the theme's colour of the selected tab or of the others.
            var tabs = Add<GUI2ButtonHighlightManager>("TabHighlight", settings.transform);
            // Tab titles change their text colour, not their background. Selected uses the 0.8
            // grey and unselected the 1.0 grey.
            tabs.useTextColor = true;
            tabs.selectedTextColor = Theme("Selected");
            tabs.unselectedTextColor = Theme("Unselected");
            foreach (var title in settings.allTabTexts)
            {
                // Each title carries a properties manager that follows the shared highlight
                // manager's global settings and colours its own Text.
                var tabButton = title.gameObject.AddComponent<GUI2ButtonHighlightPropertiesManager>();
                tabButton.useGlobalSettings = true;
                tabButton.highlightManager = tabs;
                tabButton.textObj = title;
                tabs.buttonList.Add(tabButton);
            }
            // Slider and field handlers drop the new value and call the edit method with no
            // argument.
            settings.masterSlider.onValueChanged.AddListener(v => settings.EditMasterVolume());
            settings.musicSlider.onValueChanged.AddListener(v => settings.EditMusicVolume());
            settings.sfxSlider.onValueChanged.AddListener(v => settings.EditSFXVolume());
            settings.speechSlider.onValueChanged.AddListener(v => settings.EditSpeechVolume());
            settings.autoTournamentField.onEndEdit.AddListener(text => settings.EditAutoTournament());
            settings.deviceIDField.onEndEdit.AddListener(text => settings.EditDeviceID());
            Menu(group, "SettingsPanel", settings.gameObject);
            return settings;
        }

        private static MenuListManager MenuList(Transform canvas, TournamentMenuManager menus, TournamentMenuList group, ETPGMainMenu2 main,
            string name, string entryType, string header)
        {
            // The object name doubles as menuName and as the entry name in the group.
            var list = Add<MenuListManager>(name, canvas);
            list.menuName = name;
            list.entryType = entryType;
            list.header = header;
            list.mainMenu = main;
            list.tournamentMenuManager = menus;
            list.table.menuListManager = list;
            // Rows come from the MenuListEntry factory and are parented to the list object itself.
            list.table.rowPrefabName = "MenuListEntry";
            list.table.rowParent = list.transform;
            list.table.sortColumns.AddRange(new[] { 2, 0 });
            // Both colour groups hold three colours with the same ids but are separate objects, so
            // one can change without the other.
            Colors(list.organizationsColors, "OrganizationBG", "OrganizationBGHover", "OrganizationBGHighlight");
            Colors(list.favoriteOrganizationsColors, "OrganizationBG", "OrganizationBGHover", "OrganizationBGHighlight");
            // FilterList is attached directly, so it receives the search text on every change.
            list.searchField.onValueChanged.AddListener(list.FilterList);
            list.menuManager = Menu(group, name, list.gameObject);
            return list;
        }

        private static CalendarManager Calendar(Transform canvas, TournamentMenuManager menus, TournamentMenuList group)
        {
            var calendar = Add<CalendarManager>("Calendar", canvas);
            calendar.tournamentMenuManager = menus;
            calendar.currentSelectedDay = null;
            calendar.header = "GUI_MainMenu_CalendarHeader";
            calendar.headerSubtitle = "GUI_MainMenu_CalendarSubtitle";
            calendar.searchResultSingularKey = "GUI_MainMenu_SearchResultSingular";
            calendar.searchResultPluralKey = "GUI_MainMenu_SearchResultPlural";
            // Weekday keys run from Sunday to Saturday, and seven header fields are added to
            // match.
            calendar.weekdayList.AddRange(new[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" }.Select(d => "GUI_MainMenu_" + d));
            for (var i = 0; i < 7; i++)
                Add<GUI2TextFieldManager>("Weekday" + i, calendar.weekdayHeaderParentObj);
            // 42 cells give six rows of seven days. A 31-day month starting on the last weekday
            // spans six rows. The two-digit names run from Day00 to Day41.
            for (var i = 0; i < 42; i++)
                Add<CalendarDayManager>("Day" + i.ToString("00"), calendar.calendarDayParentObj).calendarManager = calendar;
            Under(calendar.calendarPanelObj, calendar.weekdayHeaderParentObj, calendar.calendarDayParentObj);
            Under(calendar.searchPanelObj, calendar.organizationSearchToggle, calendar.organizationSearchField, calendar.tournamentSearchToggle,
                calendar.tournamentSearchField, calendar.dateStartToggle, calendar.dateStartField, calendar.dateEndToggle, calendar.dateEndField,
                calendar.timeStartToggle, calendar.timeStartField, calendar.timeEndToggle, calendar.timeEndField, calendar.reservedToggle);
            // The search panel starts hidden, both by its own flag and by switching its object
            // off.
            calendar.searchPanelObj.isVisible = false;
            calendar.searchPanelObj.gameObject.SetActive(false);
            foreach (var field in new[] { calendar.organizationSearchField, calendar.tournamentSearchField })
            {
                var colours = field.gameObject.AddComponent<GUI2InputFieldPropertiesManager>();
                colours.inputFieldObj = field;
                colours.normalColor = Theme("Normal");
                colours.highlightedColor = Theme("Highlighted");
                colours.selectionColor = Theme("Selection");
            }
            // Date pickers lose their time dropdowns and show month names. Their 13 options start
            // with a blank, and the key list below has the same 13 entries, so option i shows key
            // i.
            foreach (var picker in new[] { calendar.dateStartField, calendar.dateEndField })
            {
                picker.hourDropdown = picker.minuteDropdown = picker.secondDropdown = null;
                picker.isMonthName = true;
                picker.monthDropdown.AddOptions(new[] { "" }.Concat(Months).ToList());
                var monthNames = picker.monthDropdown.gameObject.AddComponent<GUI2DropdownTextSetter>();
                monthNames.dropdownUI = picker.monthDropdown;
                monthNames.keys = new[] { "" }.Concat(Months.Select(m => "GUI_MainMenu_" + m)).ToList();
                picker.monthDropdown.onValueChanged.AddListener(v => picker.UpdateMonth());
                picker.dayDropdown.onValueChanged.AddListener(v => picker.UpdateDay());
                picker.yearDropdown.onValueChanged.AddListener(v => picker.UpdateYear());
            }
            foreach (var picker in new[] { calendar.timeStartField, calendar.timeEndField })
            {
                // Time pickers keep only the hour and minute dropdowns; the other four are
                // cleared.
                picker.monthDropdown = picker.dayDropdown = picker.yearDropdown = picker.secondDropdown = null;
                picker.hourDropdown.onValueChanged.AddListener(v => picker.UpdateHour());
                picker.minuteDropdown.onValueChanged.AddListener(v => picker.UpdateMinute());
                // The keys work the hour and the minute; Tab goes from one to the other.
                var hour = picker.hourDropdown.gameObject.AddComponent<TabberDropdown>();
                var minute = picker.minuteDropdown.gameObject.AddComponent<TabberDropdown>();
                // Each dropdown names the other as both next and previous, so moving either way
                // switches between them.
                hour.nextSelectable = hour.previousSelectable = picker.minuteDropdown;
                minute.nextSelectable = minute.previousSelectable = picker.hourDropdown;
                hour.dropdownObj = picker.hourDropdown;
                minute.dropdownObj = picker.minuteDropdown;
            }
            // Passing true includes inactive children. This is needed because the search panel was
            // switched off above, and without it no dropdown would get colours.
            foreach (var dropdown in calendar.searchPanelObj.GetComponentsInChildren<Dropdown>(true))
            {
                var colours = dropdown.gameObject.AddComponent<GUI2DropdownPropertiesManager>();
                colours.dropdownObj = dropdown;
                colours.normalColor = Theme("Normal");
                colours.highlightedColor = Theme("Highlighted");
            }
            calendar.menuManager = Menu(group, "Calendar", calendar.gameObject);
            return calendar;
        }

        private static TournamentListManager TournamentList(Transform canvas, TournamentMenuManager menus, TournamentMenuList group,
            string name, string header, string subtitle)
        {
            var list = Add<TournamentListManager>(name, canvas);
            list.menuName = name;
            list.tournamentMenuManager = menus;
            list.header = header;
            list.headerSubtitle = subtitle;
            // Tables sort on column 0 and then column 1, which are time and then tournamentName in
            // the plain row.
            list.table.sortColumns.AddRange(new[] { 0, 1 });
            Colors(list.tournamentColors, "TournamentBG", "TournamentBGHover", "TournamentBGHighlight");
            Colors(list.reservedTournamentColors, "TournamentBG", "TournamentBGHover", "TournamentBGHighlight");
            // useExtendedEntry is read on every change, not when this is built. Setting it later,
            // as Splash does for search results, still moves the filter to column 2.
            list.searchField.onValueChanged.AddListener(text => list.table.FilterList(list.useExtendedEntry ? 2 : 1, text));
            list.menuManager = Menu(group, name, list.gameObject);
            return list;
        }

        private static OrganizationListManager Favorites(Transform canvas, TournamentMenuManager menus, TournamentMenuList group, ETPGMainMenu2 main)
        {
            var favorites = Add<OrganizationListManager>("MyFavoriteOrganizationsList", canvas);
            favorites.menuName = "MyFavoriteOrganizationsList";
            favorites.tournamentMenuManager = menus;
            favorites.mainMenu = main;
            favorites.header = "GUI_MainMenu_FavoritesHeader";
            favorites.headerSubtitle = "GUI_MainMenu_FavoritesSubtitle";
            // Favourite rows come from the OrganizationListEntry factory, each with a text cell
            // and a toggle.
            favorites.organizationList.rowPrefabName = "OrganizationListEntry";
            favorites.organizationList.rowParent = favorites.transform;
            Label(favorites.removeButton.gameObject, "Remove");
            favorites.searchField.onValueChanged.AddListener(favorites.FilterList);
            favorites.menuManager = Menu(group, "MyFavoriteOrganizationsList", favorites.gameObject);
            return favorites;
        }

        private static TournamentInfoManager TournamentInfo(Transform canvas, TournamentMenuManager menus, TournamentMenuList group)
        {
            var info = Add<TournamentInfoManager>("TournamentInfo", canvas);
            info.tournamentMenuManager = menus;
            info.currentSelectedTournament = null;
            // These references are copied now, so the manager's lists must already exist.
            info.tournamentListManager = menus.tournamentListManager;
            info.myTournamentListManager = menus.myTournaments;
            info.reserveSeatKey = "GUI_MainMenu_ReserveSeat";
            info.reservationCancelKey = "GUI_MainMenu_CancelReservation";
            // Each contact value is moved into its own group object, and the reserve text into the
            // reserve button.
            Under(info.locationGroup.transform, info.location);
            Under(info.phoneNumberGroup.transform, info.phoneNumber);
            Under(info.emailGroup.transform, info.email);
            Under(info.reserveButtonObj, info.reserveButtonText);
            info.menuManager = Menu(group, "TournamentInfo", info.gameObject);
            return info;
        }

        /// <summary>
        /// The texture picker, open on the CustomSkins listings of Resources; what it answers is
        /// printed.
        /// </summary>
        private static void AssetExplorer()
        {
            var canvas = new GameObject("Canvas").transform;
            // The root category is the top of the folder tree that the explorer walks.
            var root = Add<DatabaseCategoryManager>("CustomSkins", canvas);
            root.rootCategory = true;
            var explorer = Add<AssetExplorerManager>("AssetExplorer", canvas);
            explorer.treeRootDirectory = root;
            explorer.currentAsset = null;
            explorer.currentThumbnail = null;
            explorer.currentDirectory = null;
            // The folder and file templates are built through Engine.Asset, as the row prefabs
            // are. The explorer gets the component on the returned object.
            explorer.templateFolder = Engine.Asset(() => new GameObject("Folder").AddComponent<DatabaseCategoryManager>().gameObject).GetComponent<DatabaseCategoryManager>();
            explorer.templateFile = Engine.Asset(() => new GameObject("File").AddComponent<DatabaseTextureEntryManager>().gameObject).GetComponent<DatabaseTextureEntryManager>();
            // The window holds the three panels, the search field and both buttons. The directory
            // panel holds the table and both view parents.
            Under(explorer.windowPanel, explorer.treePanel, explorer.directoryPanel, explorer.infoPanel, explorer.searchField, explorer.selectButton, explorer.cancelButton);
            Under(explorer.treePanel, explorer.treeTable);
            Under(explorer.directoryPanel, explorer.directoryTable, explorer.directoryGridParent, explorer.directoryListParent);
            Under(explorer.infoPanel, explorer.infoPanelImage, explorer.infoPanelDetails);
            // Tree rows use the recursive tree-entry factory and are parented to the tree table
            // itself.
            explorer.treeTable.rowPrefabName = "AssetExplorerTreeEntry";
            explorer.treeTable.rowParent = explorer.treeTable.transform;
            explorer.treeTable.gameObject.AddComponent<GUI2TransitionManager>();
            explorer.directoryGridPrefabName = "AssetExplorerThumbnail";
            explorer.directoryListPrefabName = "AssetExplorerListEntry";
            // The grid parent lays out thumbnails with a GridLayoutGroup. The list parent has no
            // layout added.
            explorer.directoryGridParent.gameObject.AddComponent<GridLayoutGroup>();
            explorer.directoryPanel.sizeDelta = new Vector2(600, 400);
            explorer.highlightedBGColor = new Color(0.2f, 0.4f, 0.8f);
            explorer.highlightedTextColor = Color.white;
            // The window starts hidden before Show is called.
            explorer.windowPanel.gameObject.SetActive(false);
            // The first callback receives the picked entry and prints its texture path, or
            // "Nothing picked" when the entry is null. The second runs on cancel.
            explorer.Show(entry => Console.WriteLine(entry == null ? "Nothing picked" : "Picked " + entry.textureImagePath),
                () => Console.WriteLine("Cancelled"));
        }

        private static void MainGame()
        {
            var table = new GameObject("Table").transform;
            var animations = Add<ETPGAnimations>("Animations", table);
            // Slides and flips take 0.5, and the finger, sticker and timer-chip effects take 1.
            // Stickers fade from alpha 0 to 1 at a constant scale of one.
            animations.cardFlipTime = animations.stackSlideTime = animations.potSlideTime = 0.5f;
            animations.fingerTime = animations.stickerTime = animations.timerChipTime = 1f;
            animations.timerChipScaleChange = 0.2f;
            animations.stickerAlphaRange = new Vector2(0f, 1f);
            animations.stickerStartScale = animations.stickerEndScale = Vector2.one;
            var sounds = Add<ETPGSounds>("Sounds", table);
            // All six sound volumes are set to full.
            sounds.alertVolume = sounds.allInVolume = sounds.cardFlipVolume = sounds.moveChipsVolume = sounds.betChipsVolume = sounds.foldVolume = 1f;
            var skins = Add<ETPGSkins>("Skins", table);
            // Five cards, Card1 to Card5, are made under the table, and each gets a MeshRenderer
            // as its card renderer.
            skins.cardInits = Enumerable.Range(1, 5).Select(i => Add<CardFrontInit>("Card" + i, table)).ToArray();
            foreach (var card in skins.cardInits)
                card.cardRenderer = card.gameObject.AddComponent<MeshRenderer>();
            var rig = Obj("CameraRig", null);
            var camera = Add<Camera>("Main Camera", rig.transform);
            // The pan camera drives the main camera and is aimed at the table object.
            var pan = camera.gameObject.AddComponent<PanCamera>();
            pan.cam = camera;
            pan.target = table.gameObject;
            // The FPS display object also gets a Text and an outline on the same object.
            Add<FPSDisplayerUI>("FPS", null).gameObject.AddComponent<Text>().gameObject.AddComponent<BetterOutline>();
            // The game's init component is added last, at the root, after the table, camera and
            // display exist.
            Add<MainGameInit>("MainGameInit", null);
        }
    }
}
