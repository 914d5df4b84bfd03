/*
 * Draws the in-game menu bar and its modal overlays with Unity's immediate-mode GUI. There is a
 * sit-out button, a menu button and, while an overlay is open, one of a choices list, an exit
 * confirmation, a blind schedule, a leaderboard, a last-hand summary or a settings panel, chosen
 * by overlayType. OnGUI loads textures lazily and handles a lost connection before anything else,
 * then draws the buttons and dispatches to the open overlay's draw method. Update ramps the
 * overlay's fade-in alpha and counts frames for the FPS readout. Every method opens or closes
 * windows through the shared overlayOpen/overlayType pair, and buttons react only through
 * InterpretButton. For spectators, the class also lists other tournament tables in a shared topic
 * window when the watched table closes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using SYNETOR.Client2;
using SYNETOR.Core;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;

public class ETPGMenuBar : MonoBehaviour
{
    //--- static public fields ---

    public static bool HoldingMouse = false;
    /// <summary>
    /// Singleton instance handed out by Create. It stays null until the first Create call and is
    /// never cleared in this class.
    /// </summary>
    private static ETPGMenuBar eTPGMenuBar = null;
    /// <summary>
    /// Prepended to every key that DisplayLabel and the table topics look up in PosTranslator. For
    /// example, DisplayLabel(..., "Menu", ...) asks for "GUI_MenuBar_Menu" and passes the raw
    /// "Menu" as the second argument.
    /// </summary>
    private static string translatorPrefix = "GUI_MenuBar_";

    //---- private instance fields  ----

    private enum OverlayType
    {
        NONE,
        CHOICES,
        MAINMENU,
        BLINDSCHEDULE,
        LEADERBOARD,
        SETTINGS,
        LASTHAND
    }

    /// <summary>
    /// Snapshot of the last finished hand, built by StoreLastHand and read by DrawLastHand.
    /// PlayerCards holds two entries per name: entries 2i and 2i+1 belong to PlayerNames[i], and
    /// DrawLastHand indexes it that way.
    /// </summary>
    private class LastHand
    {
        public List<int> TableCards = new List<int>();
        public List<string> PlayerNames = new List<string>();
        public List<int> PlayerCards = new List<int>();
        public List<LastPot> LastPots = new List<LastPot>();
    }

    /// <summary>
    /// One pot of the stored hand. Amount and HandType are set when the pot callback in
    /// StoreLastHand fires. The card and winner callbacks that follow append to WinningCards and
    /// Winners.
    /// </summary>
    private class LastPot
    {
        public int Amount;
        public SYNETOR.Cards2.Poker.HandType HandType;
        public List<int> WinningCards = new List<int>();
        public List<string> Winners = new List<string>();
    }

    /// <summary>
    /// Guards LoadTextures so it runs once, on the first OnGUI pass in which the game screen is
    /// open. Every draw method reads these textures' sizes, so none may run before that pass.
    /// </summary>
    private bool texturesLoaded = false;

    private UniversalFont interfaceFont;
    private UniversalFont normalFont;

    private Texture2D textBackground;

    private Texture2D buttonOff;
    private Texture2D buttonOn;

    private Texture2D confirmationWindow;
    private Texture2D scheduleWindow;
    private Texture2D choicesWindow;

    private Texture2D menuOff;
    private Texture2D menuOn;

    private Texture2D sitOutOff;
    private Texture2D sitOutOn;

    private Texture2D horizontalScrollbar;
    private Texture2D horizontalScrollbarThumb;
    private Texture2D verticalScrollbar;
    private Texture2D verticalScrollbarThumb;
    private Texture2D whiteLine;
    private Texture2D actualHorizontalScrollbar;

    /// <summary>
    /// 75% opaque black. It fills the 1x1 textBackground used both to dim the screen behind
    /// overlays and as a label background.
    /// </summary>
    private Color backgroundColor = new Color(0, 0, 0, 0.75f);

    /// <summary>
    /// Scroll offsets of the blind-schedule and leaderboard views. Both are reset to zero when
    /// their entry is clicked in the choices window, so each opening starts at the top.
    /// </summary>
    private Vector2 blindSchedulePosition = Vector2.zero;
    private Vector2 leaderboardPosition = Vector2.zero;

    private Vector2 mousePos;
    /// <summary>
    /// overlayOpen says whether any overlay is shown, and overlayType says which one. Closing
    /// always sets overlayOpen false; some paths also reset the type to NONE, and some leave it as
    /// it was.
    /// </summary>
    private bool overlayOpen = false;
    private OverlayType overlayType = OverlayType.NONE;

    private float scaleFactor;

    /// <summary>
    /// Fade-in alpha for overlay windows. Update raises it by 5 per second while an overlay is
    /// open, so it reaches 1 after 0.2 s. Update drops it straight back to 0 when no overlay is
    /// open, so every opening fades in afresh.
    /// </summary>
    private float overlayAlpha;
    /// <summary>
    /// True between StartFade and StopFade. While set, InterpretButton accepts no clicks, and the
    /// scroll views stop writing GUI scroll positions back into the stored offsets.
    /// </summary>
    private bool isFading = false;

    private LastHand lastHand;
    /// <summary>
    /// Height of the last-hand layout measured at the end of the previous DrawLastHand pass. A
    /// value of 0 means it has not been measured yet, so that pass lays out content without the
    /// background window or OK button.
    /// </summary>
    private float lastHandHeight = 0.0f;

    /// <summary>
    /// GUI.color saved by FadeOut and restored by FadeIn. It is only valid between a paired FadeOut
    /// and FadeIn call within one pass.
    /// </summary>
    private Color guiColor;

    /// <summary>
    /// Tables currently offered as topics in the topic window. It is rebuilt by SpawnTableTopics
    /// and pruned in OnGUI when tables stop being watchable.
    /// </summary>
    private List<InstanceID<ITournamentTable>> foundTables = new List<InstanceID<ITournamentTable>>();
    /// <summary>
    /// True while the table-selection topics are being offered. OnGUI keeps pruning stale topics
    /// only while it is set. The topic actions, StopFade and the finished-tournament path clear it.
    /// </summary>
    private bool triggeredTableSelection = false;

    /// <summary>
    /// Difference between the choices window's texture size and its measured content size from the
    /// previous pass. DrawChoicesWindow adds these to resize the window one frame after the content
    /// changes.
    /// </summary>
    private float additionalWidth;
    private float additionalHeight;

    /// <summary>
    /// Content heights measured in the previous pass, used as the scroll-view frame height. They
    /// are raised to at least the viewport height before use, so a short list never yields a frame
    /// smaller than the view.
    /// </summary>
    private float fullBlindScheduleHeight = 0.0f;
    private float fullLeaderboardHeight = 0.0f;

    //---- private instance fields  ----

    private int frameCount = 0;
    /// <summary>
    /// FPS counter state. dt accumulates elapsed time, and with updateRate 1 the reading is
    /// recomputed about once per second.
    /// </summary>
    private float dt = 0.0f;
    private float fps = 0.0f;
    private float updateRate = 1.0f;

    private string fpsString = string.Empty;

    /// <summary>
    /// Shared by every DisplayLabel call and reconfigured on each call. Any property DisplayLabel
    /// sets stays on these objects for later labels until it is set again.
    /// </summary>
    private GUIContent textContent = new GUIContent(string.Empty);
    private GUIStyle textStyle = new GUIStyle();

    /// <summary>
    /// Copies of GUI.skin styles taken by SetScrollbarStyle and put back by UnsetScrollbarStyle.
    /// The two calls must be paired within the same pass, or the skin keeps the custom scrollbar
    /// look.
    /// </summary>
    private GUIStyle oldHorizontalSliderStyle;
    private GUIStyle oldHorizontalSliderThumbStyle;
    private GUIStyle oldVerticalScrollStyle;
    private GUIStyle oldVerticalScrollThumbStyle;

    //---- public static methods  ----

    /// <summary>
    /// Creates the singleton manager object.
    /// </summary>
    /// <returns>The menu bar.</returns>
    public static ETPGMenuBar Create()
    {
        // Creates the layer only once. Later calls return the same component, so every caller
        // shares one set of overlay state.
        if (eTPGMenuBar == null)
        {
            eTPGMenuBar = PosGuiLayers.CreateGUILayer<ETPGMenuBar>("ETPG Menu Bar");
        }

        return eTPGMenuBar;
    }

    private void LoadTextures()
    {
        // Set before any asset is loaded, so OnGUI never calls LoadTextures a second time, even if
        // a load below fails.
        texturesLoaded = true;

        normalFont = new UniversalFont("Fonts/Aldrich-Regular");

        // Both font fields refer to the same UniversalFont, and DisplayLabel only uses
        // interfaceFont.
        interfaceFont = normalFont;

        // A 1x1 texture with Repeat wrap, stretched by GUI.DrawTexture over any rect, gives a
        // solid tint of backgroundColor.
        textBackground = new Texture2D(1, 1);
        textBackground.SetPixel(0, 0, backgroundColor);
        textBackground.Apply();
        textBackground.wrapMode = TextureWrapMode.Repeat;

        // Paths are relative to a Resources folder. Button, window and scrollbar sizes throughout
        // the class are these textures' pixel sizes multiplied by scaleFactor.
        buttonOff = Resources.Load("Interfaces/GameScreen/ButtonOff", typeof(Texture2D)) as Texture2D;
        buttonOn = Resources.Load("Interfaces/GameScreen/ButtonOn", typeof(Texture2D)) as Texture2D;

        confirmationWindow = Resources.Load("Interfaces/GameScreen/ConfirmationWindow", typeof(Texture2D)) as Texture2D;
        scheduleWindow = Resources.Load("Interfaces/GameScreen/ScheduleWindow", typeof(Texture2D)) as Texture2D;
        choicesWindow = Resources.Load("Interfaces/GameScreen/ChoicesWindow", typeof(Texture2D)) as Texture2D;

        menuOff = Resources.Load("Interfaces/GameScreen/MenuOff", typeof(Texture2D)) as Texture2D;
        menuOn = Resources.Load("Interfaces/GameScreen/MenuOn", typeof(Texture2D)) as Texture2D;

        sitOutOff = Resources.Load("Interfaces/GameScreen/MiniOff", typeof(Texture2D)) as Texture2D;
        sitOutOn = Resources.Load("Interfaces/GameScreen/MiniOn", typeof(Texture2D)) as Texture2D;

        horizontalScrollbar = Resources.Load("Interfaces/MainMenu/HorizontalScrollbar", typeof(Texture2D)) as Texture2D;
        horizontalScrollbarThumb = Resources.Load("Interfaces/MainMenu/HorizontalScrollbarThumb", typeof(Texture2D)) as Texture2D;
        verticalScrollbar = Resources.Load("Interfaces/MainMenu/VScrollBar", typeof(Texture2D)) as Texture2D;
        verticalScrollbarThumb = Resources.Load("Interfaces/MainMenu/VScrollThumb", typeof(Texture2D)) as Texture2D;
        actualHorizontalScrollbar = Resources.Load("Interfaces/MainMenu/ActualHorizontalScrollbar", typeof(Texture2D)) as Texture2D;

        // ideally, we'd use some color other than pure white here, especially in a poker context.

        whiteLine = new Texture2D(1, 1);
        // Drawn stretched by DrawUnderline to mark the selected On/Off option in the settings
        // panel.
        whiteLine.wrapMode = TextureWrapMode.Repeat;
        whiteLine.SetPixel(0, 0, Color.white);
        whiteLine.Apply();
    }

    public void OnGUI()
    {
        // Unity draws GUI with lower depth values on top, so depth 1 places this layer beneath any
        // GUI drawn at depth 0 or below.
        GUI.depth = 1;

        // Records whether the pointer is over one of the bar's buttons or any overlay this pass.
        // It decides HoldingMouse at the end of the method.
        bool pointerOverButton = false;
        
        Event currentEvent = Event.current;

        // Cached for every draw method and for InterpretButton, which all compare rects against
        // this one position.
        mousePos = currentEvent.mousePosition;

        // Returns before any texture is loaded or HoldingMouse is updated, so nothing here draws
        // or reacts while the game screen is closed.
        if (!ETPGGameScreen.IsOpen())
        {
            return;
        }

        if (!texturesLoaded)
        {
            LoadTextures();
        }

        // Layout is recomputed every pass from the fitted GUI rect and horizontal scale factor, so
        // positions follow resolution changes.
        Rect fitGUIRect = PosUiFitter.GetGUIRect();

        scaleFactor = PosUiFitter.GetXScaleFactor();

        // Once the connection is marked lost, this branch takes over every pass and nothing else
        // is drawn. The inner block runs only on the pass that first detects the loss: it logs the
        // time, sets the flag and logs out.
        if (SYNETORGlobals.GetLostConnection() || SYNETORGlobals.CheckLostConnection())
        {
            if (!SYNETORGlobals.GetLostConnection())
            {
                Debug.LogError("Lost connection at " + DateTime.Now);
                SYNETORGlobals.SetLostConnection(true);
                SYNETORGlobals.Logout();
            }
            
            int reconnectResult = DrawLostConnectionWindow("LostConnection");

            // Reconnect (1) sets the flag to reload the last tournament before leaving, and log
            // out (2) leaves without it. Either way the main menu load clears the lost-connection
            // flag.
            if (reconnectResult == 1)
            {
                SYNETORGlobals.SetLoadLastTournament(true);
                LoadMainMenu();
            } else if (reconnectResult == 2)
            {
                LoadMainMenu();
            }

            return;
        }

        // The corner offset scales with the screen. prettyMargin is passed as DisplayLabel's
        // fontSize argument, which DisplayLabel scales itself.
        float prettyDistanceFromCorners = 20.0f * scaleFactor;
        float prettyMargin = 18.0f;

        // allow players to sit out

        if (!SYNETORGlobals.IsSpectatorMode() && SYNETORGlobals.HasPlayer() && SYNETORGlobals.HasPokerTable())
        {
            float sitOutWidth = sitOutOn.width * scaleFactor;
            float sitOutHeight = sitOutOn.height * scaleFactor;

            Rect sitOutRect = new Rect(
                fitGUIRect.x + prettyDistanceFromCorners,
                fitGUIRect.y + prettyDistanceFromCorners,
                sitOutWidth,
                sitOutHeight
            );

            // The hover image shows only when no overlay is open, matching the rule that the
            // button ignores clicks while an overlay is up.
            if (!overlayOpen && sitOutRect.Contains(mousePos))
            {
                GUI.DrawTexture(sitOutRect, sitOutOn);
            }
            else
            {
                GUI.DrawTexture(sitOutRect, sitOutOff);
            }

            DisplayLabel(sitOutRect.center.x, sitOutRect.center.y, "SitOut", Color.white, prettyMargin, 
                TextAnchor.MiddleCenter, true, true, false, 0.0f, false, false, 5.0f);

            if (!overlayOpen)
            {
                if (sitOutRect.Contains(mousePos))
                {
                    pointerOverButton = true;
                }

                // Called without isOverlay, so InterpretButton would also refuse the click while
                // an overlay is open; the outer check makes that explicit.
                if (InterpretButton(sitOutRect))
                {
                    // The request completes through GenericSetDelegate, which only logs a non-null
                    // error. Overlay state is reset right away, without waiting for that result.
                    SYNETORGlobals.SetSitOut(true, GenericSetDelegate);
                    
                    overlayType = OverlayType.NONE;
                    overlayOpen = false;
                }
            }
        }
        
        // Mirrors the sit-out button at the top-right corner. Its label sits 15 scaled pixels
        // below the top edge instead of being vertically centred.
        float menuWidth = menuOn.width * scaleFactor;
        float menuHeight = menuOn.height * scaleFactor;

        Rect menuRect = new Rect(
            fitGUIRect.xMax - menuWidth - prettyDistanceFromCorners,
            fitGUIRect.y + prettyDistanceFromCorners,
            menuWidth,
            menuHeight
            );

        if (!overlayOpen && menuRect.Contains(mousePos))
        {
            GUI.DrawTexture(menuRect, menuOn);
        }
        else
        {
            GUI.DrawTexture(menuRect, menuOff);
        }

        DisplayLabel(menuRect.center.x, menuRect.y + 15.0f * scaleFactor, "Menu", Color.white, prettyMargin, 
            TextAnchor.UpperCenter, true, false, false, 0.0f, false, false, 5.0f);

        if (!overlayOpen)
        {
            if (menuRect.Contains(mousePos))
            {
                pointerOverButton = true;
            }

            // Clicking the menu opens the choices list. From there, each entry switches
            // overlayType to its own window.
            if (InterpretButton(menuRect))
            {
                overlayOpen = true;
                overlayType = OverlayType.CHOICES;
            }
        }

        if (overlayOpen)
        {
            pointerOverButton = true;
            
            // The dim layer is drawn before FadeOut lowers GUI.color's alpha, so the screen
            // darkens at once while the window on top fades in.
            GUI.DrawTexture(fitGUIRect, textBackground);
            
            FadeOut(overlayAlpha);

            if (overlayType == OverlayType.CHOICES)
            {
                DrawChoicesWindow();
            }
            else if (overlayType == OverlayType.MAINMENU)
            {
                if (DrawConfirmationWindow("ConfirmMainMenu"))
                {
                    LoadMainMenu();
                }
            }
            else if (overlayType == OverlayType.BLINDSCHEDULE)
            {
                // If the tournament disappears while its blind schedule or leaderboard is open,
                // the overlay closes instead of drawing empty data.
                if (!SYNETORGlobals.HasTournament())
                {
                    overlayOpen = false;
                    overlayType = OverlayType.NONE;
                }
                else
                {
                    DrawScheduleWindow();
                }
            }
            else if (overlayType == OverlayType.LEADERBOARD)
            {
                if (!SYNETORGlobals.HasTournament())
                {
                    overlayOpen = false;
                    overlayType = OverlayType.NONE;
                }
                else
                {
                    DrawLeaderboard(false);
                }
            }
            else if (overlayType == OverlayType.LASTHAND)
            {
                if (lastHand == null)
                {
                    overlayOpen = false;
                    overlayType = OverlayType.NONE;
                }
                else
                {
                    DrawLastHand();
                }
            }
            else if (overlayType == OverlayType.SETTINGS)
            {
                DrawSettings();
            }
            else
            {
                // An open overlay with type NONE cannot draw anything, so it is closed.
                overlayOpen = false;
            }

            FadeIn();

            // While an overlay is up, left mouse down and up are consumed with Event.Use, so GUI
            // code handling the event after this layer does not see the click.
            if (PosGuiLayers.IsLeftMouseUp(true) || PosGuiLayers.IsLeftMouseDown(true))
            {
                currentEvent.Use();
            }
        }

        // The FPS text sits below the menu button at font size 32 and refreshes only when Update
        // recomputes fpsString.
        if (PosPrefsManager.GetDisplayFPS())
        {
            DisplayLabel(menuRect.x, menuRect.yMax + 20.0f * scaleFactor, fpsString, Color.white, 32, TextAnchor.UpperLeft,
                false, false, false, 0.0f, false, false, 5.0f);
        }

        if (SYNETORGlobals.HasTournament() && SYNETORGlobals.IsSpectatorMode()
            && SYNETORGlobals.HasSpectatorTable())
        {
            // A finished tournament seen as a spectator ends table selection, closes any overlay
            // and draws the final leaderboard every pass. That leaderboard's button leads back to
            // the main menu.
            if (SYNETORGlobals.IsTournamentFinished())
            {

                if (triggeredTableSelection)
                {
                    // triggered
                    triggeredTableSelection = false;

                    GlobalInit.GetTopicWindow().Dismiss();
                }

                if (overlayType != OverlayType.NONE)
                {
                    // close
                    overlayOpen = false;
                    overlayType = OverlayType.NONE;
                }

                DrawLeaderboard(true);

                if (PosGuiLayers.IsLeftMouseUp(true) || PosGuiLayers.IsLeftMouseDown(true))
                {
                    currentEvent.Use();
                }
            }
            else
            {

                // The first pass after the watched table closes offers the other watchable tables.
                // Later passes go to the pruning branch below instead.
                if (!triggeredTableSelection && SYNETORGlobals.IsSpectatorTableClosed())
                {

                    // triggered
                    triggeredTableSelection = true;

                    // initial table lookup for if the player needs to select a new table
                    // this is only triggered if the player ends up watching a table that is closed
                    AutoSpawnTableTopics(SYNETORGlobals.GetWatchableTournamentTables());
                }
                else if (triggeredTableSelection)
                {


                    // if the tables no longer exist, remove the topics

                    IList<InstanceID<ITournamentTable>> watchableTournamentTables = SYNETORGlobals.GetWatchableTournamentTables();

                    // Stale tables are gathered in a separate list first, because removing them
                    // from foundTables inside its own foreach would throw.
                    IList<InstanceID<ITournamentTable>> tablesToRemove = new List<InstanceID<ITournamentTable>>();

                    foreach (InstanceID<ITournamentTable> existingTable in foundTables)
                    {
                        if (!watchableTournamentTables.Contains(existingTable))
                        {
                            tablesToRemove.Add(existingTable);
                        }
                    }

                    PosUiTopicWindow topicWindow = GlobalInit.GetTopicWindow();

                    foreach (InstanceID<ITournamentTable> oldTable in tablesToRemove)
                    {
                        foundTables.Remove(oldTable);
                        topicWindow.RemoveTopic(oldTable.Alias);
                    }

                    // When every offered table has gone, selection ends and the topic window is
                    // dismissed.
                    if (foundTables.Count == 0)
                    {
                        triggeredTableSelection = false;

                        topicWindow.Dismiss();
                    }
                }
            }
        }

        // still holding down mouse button from clicking on a menu
        if (!pointerOverButton)
        {
            HoldingMouse = false;
        }
        else
        {
            HoldingMouse = PosGuiLayers.IsLeftMouseHeldDown(true);
        }
    }

    /// <summary>
    /// Does nothing while a selection is already on offer. A manual request also adds a cancel
    /// topic, unlike the automatic one in OnGUI.
    /// </summary>
    public void TriggerSwitchTables()
    {
        // called from game screen
        if (!triggeredTableSelection)
        {
            // triggered
            triggeredTableSelection = true;

            // initial table lookup for if the player needs to select a new table
            // triggered only by players themselves
            ManualSpawnTableTopics(SYNETORGlobals.GetWatchableTournamentTables());
        }
    }

    /// <summary>
    /// Lays out the choices as a vertical list of labels that act as buttons. The window size comes
    /// from the content measured on the previous pass. For example, with a 400 px texture at scale
    /// 1 and a widest label of 300 px, maxWidth is 300 + 50 = 350 and additionalWidth becomes -50,
    /// so the next pass draws the window 350 px wide.
    /// </summary>
    private void DrawChoicesWindow()
    {
        Rect fitGUIRect = PosUiFitter.GetGUIRect();

        float width = choicesWindow.width * scaleFactor + additionalWidth;
        float height = choicesWindow.height * scaleFactor + additionalHeight;

        Rect choicesRect = new Rect(fitGUIRect.center.x - width / 2.0f, fitGUIRect.center.y - height / 2.0f,
            width, height);

        GUI.DrawTexture(choicesRect, choicesWindow);

        float prettyMargin = 30.0f;
        float bubbleMargin = 25.0f * scaleFactor;
        float verticalMargin = 35.0f * scaleFactor;

        // currentY walks down the window. Each entry starts at the previous label's bottom plus
        // verticalMargin.
        float currentY = choicesRect.y + bubbleMargin;

        // SitOut
        Rect sitOutRect = DisplayLabel(choicesRect.center.x, currentY, "SitOut",
            (SYNETORGlobals.IsSpectatorMode() || !SYNETORGlobals.HasPlayer()) ? Color.grey : Color.white, prettyMargin, TextAnchor.MiddleCenter, 
            true, false, false, 0.0f, false, false, 5.0f);

        // Greyed entries are drawn but their InterpretButton call is short-circuited, so they
        // never react.
        if (!SYNETORGlobals.IsSpectatorMode() && SYNETORGlobals.HasPlayer() && 
            (InterpretButton(sitOutRect, true)))
        {
            SYNETORGlobals.SetSitOut(true, GenericSetDelegate);

            overlayType = OverlayType.NONE;
            overlayOpen = false;
        }

        currentY = sitOutRect.yMax + verticalMargin;

        // Blind Schedule

        Rect bindingRect = DisplayLabel(choicesRect.center.x, currentY, "BlindSchedule",
            SYNETORGlobals.HasTournament() ? Color.white : Color.grey, prettyMargin, TextAnchor.MiddleCenter, true, 
            false, false, 0.0f, false, false, 5.0f);

        if (SYNETORGlobals.HasTournament() && InterpretButton(bindingRect, true))
        {
            blindSchedulePosition = Vector2.zero;
            overlayType = OverlayType.BLINDSCHEDULE;
        }

        currentY = bindingRect.yMax + verticalMargin;

        // Leaderboard

        Rect leaderboard = DisplayLabel(choicesRect.center.x, currentY, "Leaderboard",
            SYNETORGlobals.HasTournament() ? Color.white : Color.grey, prettyMargin, TextAnchor.MiddleCenter, true, 
            false, false, 0.0f, false, false, 5.0f);

        if (SYNETORGlobals.HasTournament() && InterpretButton(leaderboard, true))
        {
            leaderboardPosition = Vector2.zero;
            overlayType = OverlayType.LEADERBOARD;
        }

        currentY = leaderboard.yMax + verticalMargin;


        // Last Hand

        Rect lastHandRect = DisplayLabel(choicesRect.center.x, currentY, "LastHand",
            lastHand == null ? Color.grey : Color.white, prettyMargin, TextAnchor.MiddleCenter, true, false, 
            false, 0.0f, false, false, 5.0f);

        if (lastHand != null && InterpretButton(lastHandRect, true))
        {
            lastHandHeight = 0;
            overlayType = OverlayType.LASTHAND;
        }

        currentY = lastHandRect.yMax + verticalMargin;

        // The bug-report entry appears only when not connected to the live server.
        if (!SYNETORGlobals.IsLiveServer)
        {
            Rect bugRect = DisplayLabel(choicesRect.center.x, currentY, "ReportABug",
                Color.white, prettyMargin, TextAnchor.MiddleCenter, true, false, false, 0.0f, false, false, 5.0f);

            if (InterpretButton(bugRect, true))
            {
                // The overlay is closed before the coroutine starts. The frames it waits through
                // therefore no longer draw the menu, and the screenshot shows the game. The
                // isSendingBugReport flag stops a second report from starting meanwhile.
                overlayOpen = false;

                if (PosBugReporter.isSendingBugReport)
                {
                    Debug.LogError("Currently sending a bug report; please wait.");
                }
                else
                {
                    PosBugReporter.isSendingBugReport = true;

                    StartCoroutine(ReportBug());
                }
            }

            currentY = bugRect.yMax + verticalMargin;
        }

        // The label reflects the current preference, and a click flips it and closes the overlay.
        Rect displayFPSRect = DisplayLabel(choicesRect.center.x, currentY, 
            (PosPrefsManager.GetDisplayFPS()) ? "HideFPS" : "ShowFPS",
            Color.white, prettyMargin, TextAnchor.MiddleCenter, true, false, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(displayFPSRect, true))
        {
            overlayOpen = false;

            PosPrefsManager.SetDisplayFPS(!PosPrefsManager.GetDisplayFPS());
        }

        currentY = displayFPSRect.yMax + verticalMargin;

        // Settings

        Rect settingsRect = DisplayLabel(choicesRect.center.x, currentY, "Settings",
            Color.white, prettyMargin, TextAnchor.MiddleCenter, true, false, false, 0.0f, false, false, 5.0f);

        // Avatar properties are cleared before the settings panel opens, the same step
        // ShowSettings takes.
        if (InterpretButton(settingsRect, true))
        {
            overlayType = OverlayType.SETTINGS;
            AvatarManager.ClearAvatarProperties();
        }

        currentY = settingsRect.yMax + verticalMargin;

        Rect returnRect = DisplayLabel(choicesRect.center.x, currentY, "ReturnToGame",
            Color.white, prettyMargin, TextAnchor.MiddleCenter, true, false, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(returnRect, true))
        {
            overlayOpen = false;
            overlayType = OverlayType.NONE;
        }

        // Exit sits twice the usual gap below Return to Game.
        currentY = returnRect.yMax + verticalMargin * 2.0f;

        Rect exitRect = DisplayLabel(choicesRect.center.x, currentY, "ExitToMainMenu",
            Color.white, prettyMargin, TextAnchor.MiddleCenter, true, false, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(exitRect, true))
        {
            overlayType = OverlayType.MAINMENU;
        }

        currentY = exitRect.yMax + bubbleMargin;

        // Only these four labels are measured for the window width. The total height is everything
        // from the window top to the last label plus one bubbleMargin.
        float maxWidth = Mathf.Max(new float[] { exitRect.width, bindingRect.width, leaderboard.width, returnRect.width }) + 2.0f * bubbleMargin;
        float totalHeight = currentY - choicesRect.y;

        additionalWidth = maxWidth - choicesWindow.width * scaleFactor;
        additionalHeight = totalHeight - choicesWindow.height * scaleFactor;
    }

    /// <summary>
    /// Captures the device ID and log text before waiting, then waits two end-of-frame points so
    /// the frames drawn after the overlay closed are rendered before the screenshot.
    /// </summary>
    private IEnumerator ReportBug()
    {
        string consoleLog = "Device ID: " + SYNETORGlobals.GetDeviceID() + "\n" + GlobalInit.GetLog();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Texture2D texture = PosGuiLayers.TakeThumbnailedScreenshot(0.5f);

        if (SYNETORGlobals.Debugging)
        {
            Debug.Log("Took screenshot for bug report.");
        }

        PosBugReporter.ReportBug(texture, consoleLog);
    }
    
    /// <summary>
    /// Returns true only on the pass where Confirm is clicked, and closes the overlay itself in
    /// that case. Cancel closes the overlay and returns false. The two buttons sit either side of
    /// the window's centre, straddling its bottom edge.
    /// </summary>
    private bool DrawConfirmationWindow(string prompt)
    {
        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;

        float buttonMargin = 20.0f * scaleFactor;
        float prettyMargin = 18.0f;

        Rect fitGUIRect = PosUiFitter.GetGUIRect();

        float width = confirmationWindow.width * scaleFactor;
        float height = confirmationWindow.height * scaleFactor;

        Rect confirmationRect = new Rect(fitGUIRect.center.x - width / 2.0f, fitGUIRect.center.y - height / 2.0f,
            width, height);

        GUI.DrawTexture(confirmationRect, confirmationWindow);

        // The prompt is lifted by half a button height and wrapped to 80% of the window width, so
        // it stays clear of the buttons.
        DisplayLabel(confirmationRect.center.x, confirmationRect.center.y - buttonHeight / 2.0f, prompt,
            Color.white, prettyMargin, TextAnchor.MiddleCenter, true, true, true, width * 0.8f, false, false, 5.0f);


        Rect confirmRect = new Rect(confirmationRect.center.x - buttonWidth - buttonMargin / 2.0f, confirmationRect.yMax - buttonHeight / 2.0f,
            buttonWidth, buttonHeight);

        if (confirmRect.Contains(mousePos))
        {
            GUI.DrawTexture(confirmRect, buttonOn);
        }
        else
        {
            GUI.DrawTexture(confirmRect, buttonOff);
        }

        DisplayLabel(confirmRect.center.x, confirmRect.center.y, "Confirm", Color.green, prettyMargin, 
            TextAnchor.MiddleCenter, true, true, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(confirmRect, true))
        {
            overlayOpen = false;
            overlayType = OverlayType.NONE;

            // Returning here skips drawing Cancel on the click pass. The overlay is already
            // closed, so nothing is lost.
            return true;
        }

        Rect cancelRect = new Rect(confirmationRect.center.x + buttonMargin / 2.0f, confirmationRect.yMax - buttonHeight / 2.0f,
            buttonWidth, buttonHeight);

        if (cancelRect.Contains(mousePos))
        {
            GUI.DrawTexture(cancelRect, buttonOn);
        }
        else
        {
            GUI.DrawTexture(cancelRect, buttonOff);
        }

        DisplayLabel(cancelRect.center.x, cancelRect.center.y, "Cancel", Color.red, prettyMargin, 
            TextAnchor.MiddleCenter, true, true, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(cancelRect, true))
        {
            overlayOpen = false;
            overlayType = OverlayType.NONE;
        }

        return false;
    }

    /// <summary>
    /// The window is the schedule texture widened by 20 px before scaling. Its OK button is handled
    /// before the scroll view is drawn.
    /// </summary>
    private void DrawScheduleWindow()
    {
        Rect fitGUIRect = PosUiFitter.GetGUIRect();

        float width = (scheduleWindow.width+20) * scaleFactor;
        float height = scheduleWindow.height * scaleFactor;

        Rect scheduleRect = new Rect(fitGUIRect.center.x - width / 2.0f, fitGUIRect.center.y - height / 2.0f,
            width, height);

        GUI.DrawTexture(scheduleRect, scheduleWindow);

        float interfaceTextSize = 24.0f;

        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;

        // Placing the button at yMax minus half its height centres it on the window's bottom edge.
        Rect okRect = new Rect(scheduleRect.center.x - buttonWidth * 0.5f, scheduleRect.yMax - buttonHeight / 2.0f, buttonWidth, buttonHeight);



        if (okRect.Contains(mousePos))
        {
            GUI.DrawTexture(okRect, buttonOn);
        }
        else
        {
            GUI.DrawTexture(okRect, buttonOff);
        }

        DisplayLabel(okRect.center.x, okRect.center.y, "OK", Color.green, 18, TextAnchor.MiddleCenter, true, 
            true, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(okRect, true))
        {
            overlayOpen = false;
            overlayType = OverlayType.NONE;
        }

        // begin drawing in scrollview

        if (SYNETORGlobals.HasTournament())
        {

            float padding = 40.0f * scaleFactor;

            Vector2 topLeft = new Vector2(scheduleRect.x + padding, scheduleRect.y + padding);

            // Inside BeginScrollView, positions are relative to the content frame, so rows start
            // at (0, 0) rather than at screen coordinates.
            topLeft = new Vector2(0.0f, 0.0f);

            // The viewport is inset by padding on the left and top, and shortened by padding at
            // both top and bottom.
            Rect role = new Rect(scheduleRect.x + padding, scheduleRect.y + padding, 
                scheduleRect.width - padding, scheduleRect.height - padding*2.0f);

            if (fullBlindScheduleHeight < role.height)
            {
                fullBlindScheduleHeight = role.height;
            }

            SetScrollbarStyle(true);

            // The content frame is narrower than the viewport by the scrollbar thumb width plus 4
            // scaled pixels, so rows never sit under the scrollbar.
            float scrollBarWidth = GUI.skin.verticalScrollbarThumb.fixedWidth + 4.0f * scaleFactor;            

            Rect frame = new Rect(0.0f, 0.0f, role.width - scrollBarWidth, fullBlindScheduleHeight);

            // Input scrolling is applied first, using the previous pass's content height. The GUI
            // scroll view's own result is then kept unless a fade is in progress.
            blindSchedulePosition = PosGuiLayers.ScrollFromInput(role, blindSchedulePosition, fullBlindScheduleHeight);
            Vector2 outputPosition = GUI.BeginScrollView(role, blindSchedulePosition, frame);

            if (!blindSchedulePosition.Equals(outputPosition) && !isFading)
            {
                blindSchedulePosition = outputPosition;
            }

            float currentY = topLeft.y;

            Rect timeRect = DisplayLabel(topLeft.x, currentY, "Time", Color.white, interfaceTextSize, TextAnchor.MiddleCenter);
            DisplayLabel(topLeft.x+200.0f * scaleFactor, currentY, "SmallBlind", Color.white, interfaceTextSize, TextAnchor.MiddleCenter);
            DisplayLabel(topLeft.x+420.0f * scaleFactor, currentY, "BigBlind", Color.white, interfaceTextSize, TextAnchor.MiddleCenter);

            if (SYNETORGlobals.GetTournamentAnte())
            {
                DisplayLabel(topLeft.x+620.0f * scaleFactor, currentY, "Ante", Color.white, interfaceTextSize, TextAnchor.MiddleCenter);
            }

            currentY = timeRect.yMax + 20.0f * scaleFactor;

            // The callback runs once per blind level. The closure advances the captured currentY,
            // so each row lands below the previous one. The time is formatted via a DateTime built
            // from the span's ticks: for example, 1 h 30 min shows as "01:30".
            SYNETORGlobals.GetTournamentBlinds(
                delegate (TimeSpan timeSpan, int smallBlind, int bigBlind, int ante) {

                    Rect hourMinRect = DisplayLabel(topLeft.x, currentY,
                        new DateTime(timeSpan.Ticks).ToString("HH:mm"), Color.white, interfaceTextSize, TextAnchor.MiddleCenter);

                    DisplayLabel(topLeft.x+200.0f * scaleFactor, currentY, smallBlind+ string.Empty,
			                     Color.white, interfaceTextSize, TextAnchor.MiddleCenter);
					DisplayLabel(topLeft.x+420.0f * scaleFactor, currentY, bigBlind+string.Empty,
										 Color.white, interfaceTextSize, TextAnchor.MiddleCenter);

					if (SYNETORGlobals.GetTournamentAnte()) {
						DisplayLabel(topLeft.x+620.0f * scaleFactor, currentY, ante+string.Empty,
							Color.white, interfaceTextSize, TextAnchor.MiddleCenter);
					}

                    currentY = hourMinRect.yMax + 20.0f * scaleFactor;
			});

            // Stored as the content height for the next pass, so the scroll range follows the
            // number of levels.
            fullBlindScheduleHeight = currentY;

            // end drawing in scrollview
            GUI.EndScrollView();

            // Restores the skin styles copied by SetScrollbarStyle at the start of this block.
            UnsetScrollbarStyle();
        }
    }

    /// <summary>
    /// Draws the ranked player list in a window 1.5 times the schedule texture's height. With
    /// isFinal, the button reads "Menu" and also loads the main menu after closing.
    /// </summary>
    private void DrawLeaderboard(bool isFinal)
    {
        Rect fitGUIRect = PosUiFitter.GetGUIRect();

        float width = scheduleWindow.width * scaleFactor;
        float height = scheduleWindow.height * scaleFactor * 1.5f;

        Rect scheduleRect = new Rect(fitGUIRect.center.x - width / 2.0f, fitGUIRect.center.y - height / 2.0f,
            width, height);

        GUI.DrawTexture(scheduleRect, scheduleWindow);

        float interfaceTextSize = 24.0f;

        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;

        Rect okRect = new Rect(scheduleRect.center.x - buttonWidth * 0.5f, scheduleRect.yMax - buttonHeight / 2.0f,
            buttonWidth, buttonHeight);

        if (okRect.Contains(mousePos))
        {
            GUI.DrawTexture(okRect, buttonOn);
        }
        else
        {
            GUI.DrawTexture(okRect, buttonOff);
        }

        if (isFinal)
        {
            DisplayLabel(okRect.center.x, okRect.center.y, "Menu", Color.green, 18, TextAnchor.MiddleCenter, true,
                true, false, 0.0f, false, false, 5.0f);
        }
        else
        {
            DisplayLabel(okRect.center.x, okRect.center.y, "OK", Color.green, 18, TextAnchor.MiddleCenter, true, 
                true, false, 0.0f, false, false, 5.0f);
        }

        if (InterpretButton(okRect, true))
        {
            overlayOpen = false;
            overlayType = OverlayType.NONE;

            if (isFinal)
            {
                LoadMainMenu();
            }
        }

        // begin drawing in scrollview

        if (SYNETORGlobals.HasTournament())
        {
            float padding = 40.0f * scaleFactor;

            Vector2 topLeft = new Vector2(scheduleRect.x + padding, scheduleRect.y + padding);

            topLeft = new Vector2(0.0f, 0.0f);

            Rect role = new Rect(scheduleRect.x + padding, scheduleRect.y + padding, 
                scheduleRect.width - padding, scheduleRect.height - padding*2.0f);

            if (fullLeaderboardHeight < role.height)
            {
                fullLeaderboardHeight = role.height;
            }

            SetScrollbarStyle(true);

            float scrollBarWidth = GUI.skin.verticalScrollbarThumb.fixedWidth + 4.0f * scaleFactor;

            Rect frame = new Rect(0.0f, 0.0f, role.width - scrollBarWidth, fullLeaderboardHeight);

            leaderboardPosition = PosGuiLayers.ScrollFromInput(role, leaderboardPosition, fullLeaderboardHeight);
            Vector2 outputPosition = GUI.BeginScrollView(role, leaderboardPosition, frame);

            if (!leaderboardPosition.Equals(outputPosition) && !isFading)
            {
                leaderboardPosition = outputPosition;
            }

            float currentY = topLeft.y;

            // Avatars are drawn at 65% of their standard size. The rank number is centred at half
            // the avatar's x offset, and the name/chips text starts 20 scaled pixels to the right
            // of the avatar.
            Vector2 smallAvatarDim = AvatarManager.GetAvatarDim() * scaleFactor * 0.65f;
            float smallAvatarX = 60.0f * scaleFactor;

            float numberX = smallAvatarX / 2.0f;
            float userX = smallAvatarX + smallAvatarDim.x + 20.0f * scaleFactor;

            Rect rankRect = DisplayLabel(numberX, currentY, "Rank", Color.white, interfaceTextSize, TextAnchor.MiddleCenter);

            DisplayLabel(userX, currentY, PosTranslator.GetValue(translatorPrefix + "Player") + "/" + 
                PosTranslator.GetValue(translatorPrefix + "Chips"), Color.white, interfaceTextSize, TextAnchor.MiddleLeft);

            currentY = rankRect.yMax + 5.0f * scaleFactor;

            // The visible band in content coordinates runs from the scroll offset to the offset
            // plus the viewport height. For example, with offset 300 and viewport 500, rows lying
            // wholly above 300 or below 800 are not drawn.
            float boxTopY = leaderboardPosition.y;
            float boxBottomY = leaderboardPosition.y + role.height;

            SYNETORGlobals.GetLeaderboard(
                delegate (string avatarName, Color avatarColor, int ranking, string playerName, int chips) {

                    // The rect starts at the avatar's right edge with a negative width and is
                    // passed to DrawAvatar as is. Its yMax still advances rows by exactly one
                    // avatar height.
                    Rect playerRect = new Rect(smallAvatarX + smallAvatarDim.x, currentY, 
                        -smallAvatarDim.x, smallAvatarDim.y);

                    // Rows outside the band are skipped for drawing but still advance currentY, so
                    // the measured content height stays correct.
                    if (!(playerRect.y > boxBottomY || playerRect.yMax < boxTopY))
                    {
                        AvatarManager.DrawAvatar(playerRect, avatarName, avatarColor);

                        DisplayLabel(numberX, playerRect.center.y, ranking + string.Empty,
                                    Color.white, interfaceTextSize, TextAnchor.MiddleCenter, 
                            true, true, false, 0.0f, false, false, 5.0f);

                        DisplayLabel(userX, playerRect.center.y - 3f * scaleFactor, playerName, 
                                    Color.white, interfaceTextSize, TextAnchor.LowerLeft);

                        DisplayLabel(userX, playerRect.center.y + 3f * scaleFactor, chips + string.Empty, 
                                    Color.white, interfaceTextSize, TextAnchor.UpperLeft);
                    }

                    currentY = playerRect.yMax;
                });

            // The forfeited-chips line is added below the players only when the count is positive.
            int pendingForfeitedChips = SYNETORGlobals.GetTournamentForfeitedChips();

            if (pendingForfeitedChips > 0)
            {
                Rect forfeitedRect = DisplayLabel(20.0f * scaleFactor, currentY + 10.0f * scaleFactor, "ForfeitedChips", Color.white, 
                    interfaceTextSize, TextAnchor.UpperLeft);

                DisplayLabel(forfeitedRect.xMax + 20.0f * scaleFactor, forfeitedRect.y, pendingForfeitedChips + string.Empty, 
                    Color.white, interfaceTextSize, TextAnchor.UpperLeft);

                currentY = forfeitedRect.yMax + 20.0f * scaleFactor;
            }

            fullLeaderboardHeight = currentY;

            // end drawing in scrollview
            GUI.EndScrollView();

            UnsetScrollbarStyle();
        }
    }

    /// <summary>
    /// The window is 160 unscaled pixels taller than the schedule texture. Clicking OK commits any
    /// pending avatar change before closing.
    /// </summary>
    private void DrawSettings()
    {
        Rect fitGUIRect = PosUiFitter.GetGUIRect();

        float width = scheduleWindow.width * scaleFactor;
        float height = (scheduleWindow.height + 160) * scaleFactor;

        Rect scheduleRect = new Rect(fitGUIRect.center.x - width / 2.0f, fitGUIRect.center.y - height / 2.0f,
            width, height);

        GUI.DrawTexture(scheduleRect, scheduleWindow);

        float interfaceTextSize = 24.0f;

        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;

        Rect okRect = new Rect(scheduleRect.center.x - buttonWidth * 0.5f, scheduleRect.yMax - buttonHeight / 2.0f,
            buttonWidth, buttonHeight);

        if (okRect.Contains(mousePos))
        {
            GUI.DrawTexture(okRect, buttonOn);
        }
        else
        {
            GUI.DrawTexture(okRect, buttonOff);
        }

        DisplayLabel(okRect.center.x, okRect.center.y, "OK", Color.green, 18, TextAnchor.MiddleCenter,
            true, true, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(okRect, true))
        {
            ChangeAvatar();
            overlayOpen = false;
            overlayType = OverlayType.NONE;
        }

        float padding = 40.0f * scaleFactor;
        float hPadding = padding * 1.5f;

        float x = scheduleRect.x + padding;
        float currentY = scheduleRect.y + padding;

        // Each toggle row is a caption followed by "On" and "Off" labels spaced by hPadding. The
        // current value is underlined, and clicking either option writes the setting straight
        // away.
        Rect autoMuckRect = DisplayLabel(x, currentY, "Settings_AutoHideCards",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        Rect autoMuckEnableRect = DisplayLabel(autoMuckRect.x + autoMuckRect.width + hPadding, currentY, "On",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        Rect autoMuckDisableRect = DisplayLabel(autoMuckEnableRect.x + autoMuckEnableRect.width + hPadding, currentY, "Off",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        if (SYNETORGlobals.GetAutoHideCardsEnabled())
            DrawUnderline(autoMuckEnableRect);
        else
            DrawUnderline(autoMuckDisableRect);

        if (InterpretButton(autoMuckEnableRect, true))
        {
            SYNETORGlobals.SetAutoHideCardsEnabled(true);
        }

        if (InterpretButton(autoMuckDisableRect, true))
        {
            SYNETORGlobals.SetAutoHideCardsEnabled(false);
        }

        currentY += autoMuckRect.height + padding;

        Rect confirmationsRect = DisplayLabel(x, currentY, "Settings_Confirmations",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        Rect confirmationsEnableRect = DisplayLabel(confirmationsRect.x + confirmationsRect.width + hPadding, currentY, "On",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        Rect confirmationsDisableRect = DisplayLabel(confirmationsEnableRect.x + confirmationsEnableRect.width + hPadding, currentY, "Off",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        if (SYNETORGlobals.GetConfirmationsEnabled())
            DrawUnderline(confirmationsEnableRect);
        else
            DrawUnderline(confirmationsDisableRect);

        if (InterpretButton(confirmationsEnableRect, true))
        {
            SYNETORGlobals.SetConfirmationsEnabled(true);
        }

        if (InterpretButton(confirmationsDisableRect, true))
        {
            SYNETORGlobals.SetConfirmationsEnabled(false);
            // Turning confirmations off also resets the confirmation count.
            SYNETORGlobals.ResetConfirmationCount();
        }

        currentY += confirmationsRect.height + padding;

        Rect showCardsRect = DisplayLabel(x, currentY, "ShowCards",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        Rect showCardsEnableRect = DisplayLabel(showCardsRect.x + showCardsRect.width + hPadding, currentY, "On",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        Rect showCardsDisableRect = DisplayLabel(showCardsEnableRect.x + showCardsEnableRect.width + hPadding, currentY, "Off",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        if (SYNETORGlobals.GetShowCardsEnabled())
            DrawUnderline(showCardsEnableRect);
        else
            DrawUnderline(showCardsDisableRect);

        if (InterpretButton(showCardsEnableRect, true))
        {
            SYNETORGlobals.SetShowCardsEnabled(true);
        }

        if (InterpretButton(showCardsDisableRect, true))
        {
            SYNETORGlobals.SetShowCardsEnabled(false);
        }

        // The volume row gets an extra half padding of space.
        currentY += showCardsRect.height + hPadding;

        // Must run before sliderHeight is read, because it sets the slider thumb's fixedHeight
        // from the custom thumb texture.
        SetScrollbarStyle();

        Rect volumeRect = DisplayLabel(x, currentY, "Settings_Volume",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        float sliderWidth = 450 * scaleFactor;
        float sliderHeight = GUI.skin.horizontalSliderThumb.fixedHeight;
        float buffer = (volumeRect.height - sliderHeight) / 2.0f;

        // A filled bar under the slider shows the current level: at volume 0.5 and scale 1 it is
        // 225 of the 450 px track.
        Rect actualScrollBarRect = new Rect(volumeRect.xMax + padding,
                            currentY + buffer,
                            sliderWidth * PosPrefsManager.GetAudioMaster(),
                            sliderHeight);

        GUI.DrawTexture(actualScrollBarRect, actualHorizontalScrollbar, ScaleMode.StretchToFill);

        float audioMaster = PosPrefsManager.GetAudioMaster();
        // The slider's minimum is 0.001, so the stored volume never reaches exactly zero.
        PosPrefsManager.SetAudioMaster(GUI.HorizontalSlider(
                            new Rect(volumeRect.xMax + padding,
                            currentY + (volumeRect.height - sliderHeight) / 2.0f,
                            sliderWidth,
                            sliderHeight), audioMaster, 0.001f, 1.0f));
        // Comparing against the value read before the slider means sounds are refreshed only on
        // the pass where the volume actually changed.
        if (PosPrefsManager.GetAudioMaster() != audioMaster)
        {
            (FindObjectOfType(typeof(ETPGSounds)) as ETPGSounds).UpdateVolumes();
        }

        currentY += volumeRect.height + padding;

        Rect avatarRect = DisplayLabel(x, currentY, "Settings_Avatar",
            Color.white, interfaceTextSize, TextAnchor.UpperLeft);

        // currentY is passed by reference, so the avatar section can extend the layout. The
        // delegates let it use this class's click handling and label drawing at text size 24.
        AvatarManager.DrawAvatarSettings(avatarRect.xMax, ref currentY, scheduleRect, 
            delegate
            {
                return true;
            },
            delegate (Rect inputRect)
            {
                return InterpretButton(inputRect, true);
            },
            delegate (float x2, float y, string text, Color textColor)
            {
                return DisplayLabel(x2, y, text, textColor, interfaceTextSize, TextAnchor.MiddleCenter,
                    true, true, false, 0.0f, false, false, 5.0f);
            });

        UnsetScrollbarStyle();
    }

    /// <summary>
    /// Replaces any earlier snapshot and returns a text summary built from the globals' helpers.
    /// The card and winner callbacks append to the most recent lastPot, so each pot's callback must
    /// run before that pot's cards and winners.
    /// </summary>
    public string StoreLastHand(int yourCard1, int yourCard2)
    {
        lastHand = new LastHand();

        string handString = "Winning Pots:\n";

        handString += SYNETORGlobals.GetRiverList(lastHand.TableCards);
        handString += SYNETORGlobals.GetPlayerCards(lastHand.PlayerNames, lastHand.PlayerCards, yourCard1, yourCard2);

        LastPot lastPot = null;

        handString += SYNETORGlobals.IterateOverCurrentRoundPots(
            delegate (SYNETOR.Cards2.Poker.HandType handType, int amount) {
                lastPot = new LastPot();
                lastPot.Amount = amount;
                lastPot.HandType = handType;
                lastHand.LastPots.Add(lastPot);
            },
            delegate (int cardID)
            {
                lastPot.WinningCards.Add(cardID);
            },
            delegate (string playerName)
            {
                lastPot.Winners.Add(playerName);
            });

        return handString;
    }

    /// <summary>
    /// Draws the table cards, each player's two cards with their name, and each pot with its
    /// winners. It lays out in two passes: the first pass, with lastHandHeight 0, places content
    /// from 400 scaled pixels above centre and draws no background or OK button. The height it
    /// measures then centres later passes and sizes the background.
    /// </summary>
    public void DrawLastHand()
    {
        if (lastHand == null)
        {
            // fallout
            overlayOpen = false;
            overlayType = OverlayType.NONE;
            return;
        }

        ETPGGameScreen gameScreen = ETPGGameScreen.Create();

        float width = 93.0f * scaleFactor;
        float height = 137.0f * scaleFactor;
        float hPadding = 10.0f * scaleFactor;
        float interfaceTextSize = 24.0f;

        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;

        Rect fitGUIRect = PosUiFitter.GetGUIRect();

        float minX = fitGUIRect.center.x - 800.0f * scaleFactor;
        float maxX = fitGUIRect.center.x + 800.0f * scaleFactor;

        float topY = fitGUIRect.center.y - (lastHandHeight == 0.0f ? 400.0f * scaleFactor : lastHandHeight / 2.0f);

        float sx = minX + hPadding;
        float sy = topY + hPadding * 4.0f;

        float xSpan = maxX - minX;

        float outlineHeight = (lastHandHeight == 0.0f) ? 10.0f : lastHandHeight;

        // background window
        Rect resetRect = new Rect(fitGUIRect.center.x - xSpan / 2.0f, fitGUIRect.center.y - outlineHeight / 2.0f,
            xSpan, outlineHeight);

        if (lastHandHeight > 0)
        {
            GUI.DrawTexture(resetRect, confirmationWindow);
        }

        // The table cards start 2.5 card widths and three paddings left of centre. At scale 1 a
        // row of five spans 505 px and starts 262.5 px left of centre, so it sits roughly centred.
        sx = fitGUIRect.center.x - width * 2.5f - hPadding * 2.0f - hPadding;

        for (int count = 0; count < lastHand.TableCards.Count; count++)
        {
            Rect cardRect = new Rect(sx, sy, width, height);

            gameScreen.DrawCard(cardRect, lastHand.TableCards[count]);

            sx = cardRect.xMax + hPadding;
        }

        sy = sy + height + hPadding;

        Rect riverRect = DisplayLabel(fitGUIRect.center.x, sy, "River", Color.white,
            interfaceTextSize, TextAnchor.UpperCenter, true);

        sy = riverRect.yMax + hPadding;

        sx = minX + hPadding + 2.0f;

        for (int count = 0; count < lastHand.PlayerNames.Count; count++)
        {
            // A player's pair is 3 paddings plus one card wide, with cards overlapping. For
            // example, 30 + 93 = 123 px at scale 1. The pair moves to a new row when it would pass
            // maxX minus one padding.
            if (sx + width + hPadding * 3.0f > maxX - hPadding)
            {
                sx = minX + hPadding * 2.0f;
                sy += height + riverRect.height + hPadding * 2.0f;
            }

            Rect player1Rect = new Rect(sx, sy, width, height);
            Rect player2Rect = new Rect(sx + hPadding * 3.0f, sy, width, height);

            // Reads entries count*2 and count*2+1, which relies on PlayerCards holding exactly two
            // cards per name.
            gameScreen.DrawCard(player1Rect, lastHand.PlayerCards[count * 2]);
            gameScreen.DrawCard(player2Rect, lastHand.PlayerCards[count * 2 + 1]);

            sx = player2Rect.xMax + hPadding * 2.0f;

            DisplayLabel((player1Rect.x + player2Rect.xMax) / 2.0f, player1Rect.yMax + hPadding, 
                lastHand.PlayerNames[count], Color.white,
                interfaceTextSize, TextAnchor.UpperCenter, true);
        }

        sy += height + riverRect.height + hPadding * 4.0f;

        sx = minX + hPadding * 2.0f;


        // The first pot is labelled as the main pot. Each later pot gets the side-pot label with
        // its number, starting at 1.
        int potCount = 0;
        string potString = PosTranslator.GetValue(translatorPrefix + "MainPot") + ":";

        foreach (LastPot lastPot in lastHand.LastPots)
        {
            Rect potRect = DisplayLabel(sx, sy, potString,
                Color.white, interfaceTextSize, TextAnchor.UpperLeft);

            Rect chipRect = DisplayLabel(potRect.xMax + hPadding, sy, string.Empty + lastPot.Amount,
                Color.white, interfaceTextSize, TextAnchor.UpperLeft);

            Rect handRect = DisplayLabel(chipRect.xMax + hPadding, sy, gameScreen.PrintHandType(lastPot.HandType),
                Color.white, interfaceTextSize, TextAnchor.UpperLeft);

            sy = handRect.yMax + hPadding;

            int winnerCount = 0;

            foreach (string winnerName in lastPot.Winners)
            {
                // Winner names wrap to a new line after every five names.
                if (winnerCount == 5)
                {
                    winnerCount = 0;
                    sx = minX + hPadding * 2.0f;
                    sy += riverRect.height + hPadding;
                }

                Rect winnerRect = DisplayLabel(sx, sy, winnerName,
                    Color.white, interfaceTextSize, TextAnchor.UpperLeft);

                sx = winnerRect.xMax + hPadding;
                winnerCount++;
            }

            sx = minX + hPadding * 2.0f;
            sy += riverRect.height + hPadding;

            potCount++;
            potString = PosTranslator.GetValue(translatorPrefix + "SidePot") + " "+potCount+":";
        }

        sy += hPadding * 3.0f + buttonHeight / 2.0f;

        if (lastHandHeight > 0)
        {
            Rect okRect = new Rect(resetRect.center.x - buttonWidth * 0.5f, resetRect.yMax - buttonHeight / 2.0f,
                            buttonWidth, buttonHeight);

            if (okRect.Contains(mousePos))
            {
                GUI.DrawTexture(okRect, buttonOn);
            }
            else
            {
                GUI.DrawTexture(okRect, buttonOff);
            }

            DisplayLabel(okRect.center.x, okRect.center.y, "OK", Color.white, 22, TextAnchor.MiddleCenter,
                true, true, false, 0.0f, false, false, 5.0f);

            if (InterpretButton(okRect, true))
            {
                overlayType = OverlayType.NONE;
                overlayOpen = false;
            }
        }

        // The layout height from topY to the final sy is kept for the next pass's centring and for
        // the background and OK button.
        lastHandHeight = sy - topY;
    }

    private void DrawUnderline(Rect textureRect)
    {
        Rect lineRect = new Rect(textureRect.x,
                                textureRect.y + textureRect.height + 4.0f * scaleFactor,
                                textureRect.width,
                                Mathf.Max(3.0f * scaleFactor, 1.0f));

        GUI.DrawTexture(lineRect, whiteLine);
    }

    /// <summary>
    /// Saves the current GUI.color and applies the given alpha to it. FadeIn must follow in the
    /// same pass to restore the color.
    /// </summary>
    private void FadeOut(float alpha)
    {
        guiColor = GUI.color;
        GUI.color = new Color(guiColor.r, guiColor.g, guiColor.b, alpha);
    }

    private void FadeIn()
    {
        GUI.color = guiColor;
    }

    /// <summary>
    /// Runs once per frame, separately from OnGUI's several calls per frame.
    /// </summary>
    public void Update()
    {
        if (overlayOpen)
        {
            overlayAlpha = Mathf.Clamp01(overlayAlpha + Time.deltaTime * 5.0f);
        }
        else
        {
            overlayAlpha = 0.0f;
        }

        frameCount++;
        dt += Time.deltaTime;
        // Over 1.2 s containing 72 frames, fps becomes 72 / 1.2 = 60.00. dt then keeps the 0.2 s
        // remainder rather than resetting to zero.
        if (dt > 1.0f / updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            dt -= 1.0f / updateRate;
            fpsString = fps.ToString("f2");
        }
    }

    /// <summary>
    /// Returns true only on a left mouse-up inside the rect, outside any fade, and, when an overlay
    /// is open, only for calls that pass isOverlay. A successful click is consumed with Event.Use.
    /// </summary>
    private bool InterpretButton(Rect buttonRect, bool isOverlay = false)
    {
        bool valid = false;

        if (!overlayOpen || isOverlay)
        {
            if (!isFading)
            {
                if (buttonRect.Contains(mousePos) && PosGuiLayers.IsLeftMouseUp(true))
                {
                    Event.current.Use();
                    valid = true;
                }
            }
        }

        return valid;
    }

    /// <summary>
    /// Translates the text, sizes and anchors it, draws it, and returns the rect it occupied, which
    /// callers use to chain their layout. For example, a 100 x 30 label centred on both axes at
    /// (500, 200) occupies (450, 185, 100, 30).
    /// </summary>
    private Rect DisplayLabel(float x, float y, string text, Color color, float fontSize, TextAnchor textAnchor,
            bool xCentered = false, bool yCentered = false, bool wordWrap = false, float wordWrapWidth = 0.0f, bool showBackground = false, bool isBold = false, float margin = 5f)
    {
        string output = PosTranslator.GetValue(translatorPrefix + text, text);

        textContent.text = output;
        textStyle.alignment = textAnchor;
        textStyle.normal.textColor = color;
        
        // The font size is scaled with the screen and never drops below 4.
        interfaceFont.ForSize(textStyle, Math.Max(4, Mathf.CeilToInt(fontSize * scaleFactor)));

        textStyle.wordWrap = wordWrap;

        if (showBackground)
        {
            // with a background, we are willing to show the label over the screen edge
            int intMargin = Mathf.FloorToInt(margin*scaleFactor);
            textStyle.padding = new RectOffset(intMargin, intMargin, intMargin, intMargin);
        }

        if (isBold)
        {
            textStyle.fontStyle = FontStyle.Bold;
        }

        float minWidth = 0.0f;
        float textWidth = 0.0f;

        // With wrapping, the given wrap width is used as is. Otherwise the label is as wide as its
        // text on one line, and the height is then computed for that width.
        if (wordWrap)
        {
            textWidth = wordWrapWidth;
        }
        else
        {
            textStyle.CalcMinMaxWidth(textContent, out minWidth, out textWidth);
        }

        float textHeight = textStyle.CalcHeight(textContent, textWidth);

        if (xCentered)
        {
            x -= textWidth / 2.0f;
        }

        if (yCentered)
        {
            y -= textHeight / 2.0f;
        }

        // Right anchors shift the rect one more full width to the left, on top of any xCentered
        // shift. Lower anchors likewise move it up by its height.
        if (textAnchor == TextAnchor.LowerRight || textAnchor == TextAnchor.MiddleRight || textAnchor == TextAnchor.UpperRight)
        {
            x -= textWidth;
        }

        if (textAnchor == TextAnchor.LowerLeft || textAnchor == TextAnchor.LowerCenter || textAnchor == TextAnchor.LowerRight)
        {
            y -= textHeight;
        }

        Rect labelRect = new Rect(x, y, textWidth, textHeight);

        if (showBackground)
        {
            // The shared texture's pixel is rewritten before each use. The background is drawn 6
            // scaled pixels shorter than the label.
            textBackground.SetPixel(0, 0, backgroundColor);
            textBackground.Apply();

            GUI.DrawTexture(
                new Rect(labelRect.x, labelRect.y, labelRect.width, labelRect.height - 6.0f*scaleFactor), 
               textBackground
               );
        }

        GUI.Label(labelRect, textContent, textStyle);

        return labelRect;
    }

    /// <summary>
    /// Centred on the raw Screen size rather than the fitted GUI rect. Returns true on the pass
    /// where OK is clicked. Without a dismiss button, the prompt is centred in the window instead
    /// of raised.
    /// </summary>
    private bool DrawInfoWindow(string prompt, bool canDismiss, string okText = "OK")
    {
        Vector2 center = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);

        float width = confirmationWindow.width * scaleFactor;
        float height = confirmationWindow.height * scaleFactor;

        Rect confirmationRect = new Rect(center.x - width / 2.0f, center.y - height / 2.0f,
            width, height);

        GUI.DrawTexture(confirmationRect, confirmationWindow);

        float yOffset = 0.0f;

        if (canDismiss)
        {
            float buttonWidth = buttonOn.width * scaleFactor;
            float buttonHeight = buttonOn.height * scaleFactor;

            Rect okRect = new Rect(confirmationRect.center.x - buttonWidth * 0.5f,
                                  confirmationRect.yMax - buttonHeight / 2.0f, buttonWidth, buttonHeight);

            if (okRect.Contains(mousePos))
            {
                GUI.DrawTexture(okRect, buttonOn);
            }
            else
            {
                GUI.DrawTexture(okRect, buttonOff);
            }

            DisplayLabel(okRect.center.x, okRect.center.y, okText, Color.white, 22, TextAnchor.MiddleCenter,
                true, true, false, 0.0f, false, false, 5.0f);

            if (InterpretButton(okRect, true))
            {
                overlayOpen = false;

                return true;
            }

            yOffset = -buttonHeight / 2.0f;
        }

        DisplayLabel(confirmationRect.center.x, confirmationRect.center.y + yOffset, prompt, Color.white, 22, 
            TextAnchor.MiddleCenter, true, true, true, width * 0.8f, false, false, 5.0f);

        return false;
    }

    // 0 - none
    // 1 - reconnect
    // 2 - logout
    private int DrawLostConnectionWindow(string prompt)
    {
        Vector2 center = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);

        float width = confirmationWindow.width * scaleFactor;
        float height = confirmationWindow.height * scaleFactor;

        Rect confirmationRect = new Rect(center.x - width / 2.0f, center.y - height / 2.0f,
                                         width, height);

        GUI.DrawTexture(confirmationRect, confirmationWindow);

        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;

        float buttonMargin = 20.0f * scaleFactor;

        Rect reconnectRect = new Rect(confirmationRect.center.x - buttonWidth - buttonMargin / 2.0f,
                              confirmationRect.yMax - buttonHeight / 2.0f, buttonWidth, buttonHeight);

        if (reconnectRect.Contains(mousePos))
        {
            GUI.DrawTexture(reconnectRect, buttonOn);
        }
        else
        {
            GUI.DrawTexture(reconnectRect, buttonOff);
        }

        DisplayLabel(reconnectRect.center.x, reconnectRect.center.y, "Reconnect", Color.white, 22, TextAnchor.MiddleCenter,
            true, true, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(reconnectRect, true))
        {
            overlayOpen = false;

            return 1;
        }

        Rect logoutRect = new Rect(confirmationRect.center.x + buttonMargin / 2.0f,
                                      confirmationRect.yMax - buttonHeight / 2.0f, buttonWidth, buttonHeight);

        if (logoutRect.Contains(mousePos))
        {
            GUI.DrawTexture(logoutRect, buttonOn);
        }
        else
        {
            GUI.DrawTexture(logoutRect, buttonOff);
        }

        DisplayLabel(logoutRect.center.x, logoutRect.center.y, "LogOut", Color.white, 22, TextAnchor.MiddleCenter,
            true, true, false, 0.0f, false, false, 5.0f);

        if (InterpretButton(logoutRect, true))
        {
            overlayOpen = false;

            return 2;
        }


        float yOffset = -buttonHeight / 2.0f;

        DisplayLabel(confirmationRect.center.x, confirmationRect.center.y + yOffset, prompt, 
            Color.white, 22, TextAnchor.MiddleCenter, true, true, true, width * 0.8f, false, false, 5.0f);

        return 0;
    }

    /// <summary>
    /// Starts both layers' fades, which blocks their input, and fades the screen to black over 1 s.
    /// Invoke schedules the scene change by method name after the same 1 s, so renaming
    /// DelayedLoadMainMenu breaks the call.
    /// </summary>
    private void LoadMainMenu()
    {
        StartFade();
        ETPGGameScreen.Create().StartFade();
        Invoke("DelayedLoadMainMenu", 1f);
        PosUiScreenFader.Create().FadeOut(Color.black, 1f);
    }

    /// <summary>
    /// Dismisses the game screen, ends this fade and clears the lost-connection flag before loading
    /// the Splash scene. Otherwise the lost-connection window would take over OnGUI again.
    /// </summary>
    private void DelayedLoadMainMenu()
    {
        ETPGGameScreen.Create().Dismiss(true);
        StopFade();
        SYNETORGlobals.SetLostConnection(false);
        SceneManager.LoadScene("Splash");
    }

    /// <summary>
    /// Opens the settings panel only when no other overlay is open, so it never replaces one
    /// already showing.
    /// </summary>
    public void ShowSettings()
    {
        if (!overlayOpen)
        {
            overlayOpen = true;
            overlayType = OverlayType.SETTINGS;
            AvatarManager.ClearAvatarProperties();
        }
    }

    public void SetVisible(bool visible, bool animated)
    {
    }

    /// <summary>
    /// Closes any overlay and blocks all InterpretButton clicks until StopFade.
    /// </summary>
    public void StartFade()
    {
        overlayOpen = false;
        overlayType = OverlayType.NONE;
        isFading = true;
    }

    /// <summary>
    /// Besides ending the fade, it abandons any pending table selection and dismisses the shared
    /// topic window.
    /// </summary>
    public void StopFade()
    {
        isFading = false;

        triggeredTableSelection = false;
        GlobalInit.GetTopicWindow().Dismiss();
    }

    /// <summary>
    /// Copies the current skin styles before mutating GUI.skin in place. The vertical scrollbar is
    /// widened by 1.5 times when doubleWidth is set. Widths and heights scale by the horizontal
    /// factor.
    /// </summary>
    private void SetScrollbarStyle(bool doubleWidth=false)
    {
        float xScaleFactor = PosUiFitter.GetXScaleFactor();

        oldHorizontalSliderStyle = new GUIStyle(GUI.skin.horizontalSlider);
        oldHorizontalSliderThumbStyle = new GUIStyle(GUI.skin.horizontalSliderThumb);

        GUI.skin.horizontalSlider.normal.background = horizontalScrollbar;
        GUI.skin.horizontalSlider.fixedHeight = horizontalScrollbar.height * xScaleFactor;
        GUI.skin.horizontalSliderThumb.normal.background = horizontalScrollbarThumb;
        GUI.skin.horizontalSliderThumb.hover.background = horizontalScrollbarThumb;
        GUI.skin.horizontalSliderThumb.active.background = horizontalScrollbarThumb;
        GUI.skin.horizontalSliderThumb.fixedWidth = horizontalScrollbarThumb.width * xScaleFactor;
        GUI.skin.horizontalSliderThumb.fixedHeight = horizontalScrollbarThumb.height * xScaleFactor;

        oldVerticalScrollStyle = new GUIStyle(GUI.skin.verticalScrollbar);
        oldVerticalScrollThumbStyle = new GUIStyle(GUI.skin.verticalScrollbarThumb);

        GUI.skin.verticalScrollbar.normal.background = verticalScrollbar;
        GUI.skin.verticalScrollbar.fixedWidth = verticalScrollbar.width * xScaleFactor * (doubleWidth ? 1.5f : 1.0f);
        GUI.skin.verticalScrollbarThumb.normal.background = verticalScrollbarThumb;
        GUI.skin.verticalScrollbarThumb.fixedWidth = verticalScrollbarThumb.width * xScaleFactor * (doubleWidth ? 1.5f : 1.0f);
    }

    /// <summary>
    /// Puts the saved copies back into GUI.skin. It must follow SetScrollbarStyle in the same pass,
    /// because it reads the fields that call filled.
    /// </summary>
    private void UnsetScrollbarStyle()
    {
        GUI.skin.horizontalSlider = oldHorizontalSliderStyle;
        GUI.skin.horizontalSliderThumb = oldHorizontalSliderThumbStyle;

        GUI.skin.verticalScrollbar = oldVerticalScrollStyle;
        GUI.skin.verticalScrollbarThumb = oldVerticalScrollThumbStyle;
    }

    /// <summary>
    /// Shared completion callback for asynchronous requests. It only logs a non-null error.
    /// </summary>
    private void GenericSetDelegate(Lanlavel.Base.Errors.IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Starts the commit only when AvatarManager reports a change, so pressing OK with no change
    /// sends nothing.
    /// </summary>
    private void ChangeAvatar()
    {
        if (AvatarManager.IsAvatarChanged())
        {
            StartCoroutine(ChangeAvatarCoroutine());
        }
    }

    /// <summary>
    /// StartCoroutine runs up to the first yield at once, so CommitAvatar is called in the same
    /// frame as the OK click.
    /// </summary>
    private IEnumerator ChangeAvatarCoroutine()
    {
        AvatarManager.CommitAvatar(GenericSetDelegate);

        if (SYNETORGlobals.Debugging)
        {
            Debug.Log("Successfully changed avatar.");
        }

        yield return null;
    }

    /// <summary>
    /// Clearing the snapshot greys out the Last Hand entry and closes the last-hand overlay on its
    /// next pass.
    /// </summary>
    public void Reset()
    {
        lastHand = null;
    }

    public bool IsOverlayOpen()
    {
        return overlayOpen;
    }

    /// <summary>
    /// Topic-window action for one table, labelled with the table's alias. Triggering it ends
    /// selection mode, switches the spectator table and forces the game screen to refresh.
    /// </summary>
    private class ExistingTournamentTable : IAction
    {
        private ETPGMenuBar parent;
        private InstanceID<ITournamentTable> tournamentTable;

        public ExistingTournamentTable(ETPGMenuBar parent, InstanceID<ITournamentTable> tournamentTable)
        {
            this.parent = parent;
            this.tournamentTable = tournamentTable;
            Name = tournamentTable.Alias;
        }

        public string Name { get; set; }
        public string ScriptName { get; set; }
        public void Trigger()
        {
            parent.triggeredTableSelection = false;
            SYNETORGlobals.SetSpectatorTable(tournamentTable);

            ETPGGameScreen.Create().ForceTableUpdate();
        }
    }

    /// <summary>
    /// Topic-window action added only for manual selection. It just ends selection mode, leaving
    /// the spectator table unchanged.
    /// </summary>
    private class CancelTournamentTable : IAction
    {
        private ETPGMenuBar parent;

        public CancelTournamentTable(ETPGMenuBar parent)
        {
            this.parent = parent;
            Name = PosTranslator.GetValue(ETPGMenuBar.translatorPrefix + "CancelSmall");
        }

        public string Name { get; set; }
        public string ScriptName { get; set; }
        public void Trigger()
        {
            parent.triggeredTableSelection = false;
        }
    }

    private void AutoSpawnTableTopics(IList<InstanceID<ITournamentTable>> tournamentTables)
    {
        SpawnTableTopics(tournamentTables, false);
    }

    private void ManualSpawnTableTopics(IList<InstanceID<ITournamentTable>> tournamentTables)
    {
        SpawnTableTopics(tournamentTables, true);
    }

    /// <summary>
    /// Works on a copy, so removing the currently watched table does not change the caller's list.
    /// With nothing left to offer, it closes any overlay and returns without touching the topic
    /// window. Otherwise it replaces all topics and foundTables with the remaining tables.
    /// </summary>
    private void SpawnTableTopics(IList<InstanceID<ITournamentTable>> tournamentTables, bool isManual)
    {
        IList<InstanceID<ITournamentTable>> tables = new List<InstanceID<ITournamentTable>>(tournamentTables);

        InstanceID<ITournamentTable> table = SYNETORGlobals.GetSpectatorTableID();

        if (table != null && tables.Contains(table))
        {
            tables.Remove(table);
        }

        if (tables.Count == 0)
        {
            // no topics to create for an manual table selection
            // or an automatic table selection when the original selected table reopens

            overlayType = OverlayType.NONE;
            overlayOpen = false;
            return;
        }

        PosUiTopicWindow window = GlobalInit.GetTopicWindow();
        window.ClearTopics();

        foundTables.Clear();

        foreach (InstanceID<ITournamentTable> tableToRender in tables)
        {
            foundTables.Add(tableToRender);
            window.AddAndShowTopic(new ExistingTournamentTable(this, tableToRender));
        }

        if (isManual)
        {
            window.AddAndShowTopic(new CancelTournamentTable(this));
        }
    }
}
