/*
 * Draws and runs a poker table screen as a Unity GUI layer; this part holds the screen's state
 * fields, the factory, asset loading, seat geometry and start-up defaults. Create builds a single
 * layer through PosGuiLayers and keeps it in a static field, which IsOpen then reads. LoadTextures
 * fills the texture, font and colour fields, calls CheckLanguage to pick up the translated action
 * stickers, and builds the seat tables on a 1920 by 987 reference table. Start reads the auto-play
 * delay from SYNETORGlobals and sets zero paddings and an untinted GUI colour.
 */
using System;
using System.Collections.Generic;
using SampleClassLibrary;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.BaseClasses;
using SYNETOR.Online2.PokerEnums;
using SYNETOR.Online2.PokerTable;
using SYNETOR.Core.Events;
using UnityEngine;

/// <summary>
/// The Poker Game screen scene.
/// </summary>
public partial class ETPGGameScreen : MonoBehaviour
{
	private static string translatorPrefix = "GUI_GameScreen_";

	/*
	 * 0.Orange
	 * 1.Gold
	 * 2.Gold-Orange
	 * 3.Yellow-Green
	 * 4.LightYellow
	 * 5.Yellow
	 * 6.Green
	 * 7.Cyan
	 * 8.Red
	 * 9.LightGreen
	 */
	private static Color[] userColors ={new Color(1f, .5f, 0f),   new Color(.72f, .53f, .04f), new Color(.75f, .25f, 0f),
										new Color(.42f, .56f, .14f), new Color(.8f, .52f, .25f), new Color(.75f, .75f, 0),
										new Color(.13f, .55f, .13f), new Color(.13f, .7f, .67f), new Color(.7f, .13f, .13f),
										new Color(.56f, .74f, .55f)};
	/// <summary>
	/// Light grey kept apart from the ten entries of userColors.
	/// </summary>
	private static Color dealerColor = new Color(.9f, .9f, .9f);

	/// <summary>
	/// Holds the layer made by Create and checked by IsOpen; it stays null until Create first runs.
	/// </summary>
	private static ETPGGameScreen eTPGGameScreen;
	/// <summary>
	/// Read only through the static IsOpen; it starts false.
	/// </summary>
	private bool isOpen;
	/// <summary>
	/// Set true as the first step of LoadTextures, before any asset is read.
	/// </summary>
	private bool texturesLoaded;
	private bool isFading;
	private bool isYourTurn;
	private bool lastYourTurn;
	private bool forceNotYourTurn;
	private int forceNotYourTurnIndex;
	private bool overlayOpen;
	private ActionType overlayType;
	private bool overlayIsOnTurn;
	private ActionType checkedAction;
	private float betSlider;
	private bool adjustingBet;
	private bool[] flippedCards;
	private float[] flippedCardTimes;
	private bool flippedYourCards;
	private bool triggeredShowCardsOverlay;
	private bool forceTableUpdate;
	private int callAmount;
	private int lastCallAmount;
	private int lastMinBet;
	private bool isMouseHeldDown;
	private bool disableShowTurnedCards;
	private bool printedPots;
	private float playerChatHeight;
	private float dealerChatHeight;
	private float statusHeight;
	private float waitingListHeight;
	private float overlayAlpha;
	private Vector2 originPoint;
	private bool inTournamentChat;
	private DateTime lastRoundStateTime;
	private UniversalFont interfaceFont;
	private UniversalFont ledFont;
	private UniversalFont normalFont;
	private Texture2D textBackground;
	private Texture2D blackBackground;
	private Texture2D betSliderLine;
	private Dictionary<int, Texture2D> chips;
	private Dictionary<int, Texture2D> chipBGs;
	private Dictionary<int, Texture2D> chipFGs;
	private Texture2D dealerButton;
	private Texture2D timerChip;
	private Texture2D timerChipGlow;
	private Texture2D usernameBG;
	private Texture2D usernameActiveBG;
	private Texture2D buttonOff;
	private Texture2D buttonOn;
	private Texture2D fastButtonOff;
	private Texture2D fastButtonOn;
	private Texture2D confirmationWindow;
	private Texture2D bettingWindow;
	private Texture2D bettingThumb;
	private Texture2D plusOff;
	private Texture2D plusOn;
	private Texture2D minusOff;
	private Texture2D minusOn;
	private Texture2D miniOff;
	private Texture2D miniOn;
	private Texture2D checkOff;
	private Texture2D checkOn;
	private Texture2D textWindow;
	private Texture2D textWindowChatTab;
	private Texture2D textWindowEnterOn;
	private Texture2D textWindowPlayerChatOn;
	private Texture2D textWindowStatusOn;
	private Texture2D textWindowDealerChatOn;
	private Texture2D foldSticker;
	private Texture2D allInSticker;
	private Texture2D betSticker;
	private Texture2D callSticker;
	private Texture2D checkSticker;
	private Texture2D raiseSticker;
	private Texture2D winnerSticker;
	private Texture2D finger;
	private Texture2D verticalScrollbar;
	private Texture2D verticalScrollbarThumb;
	private Texture2D waitingOverlay;
	private Texture2D waitingTitle;
	private Texture2D waitingLeft;
	private Texture2D waitingGlow;
	private Texture2D waitingRightPlayers;
	private Texture2D waitingRightChat;
	private Texture2D tournamentChatOff;
	private Texture2D tournamentChatOn;
	private Texture2D fontBGTexture;
	private Texture2D fontBGBlackTexture;
	private Texture2D fontBGWinningHandTexture;
	private Vector2 mousePos;
	private float scaleFactor;
	private Vector2 tableDim;
	private List<Vector2> playerPlacements;
	private Dictionary<int, List<int>> playerLayouts;
	private List<TextAnchor> playerAnchors;
	private bool isAnimatingPreConclusion;
	private bool isAnimatingConclusion;
	private bool doneAnimatingConclusion;
	private float stackSlide;
	private int playerPotsCount;
	private ETPGAnimations pokerAnims;
	private ETPGSounds pokerSounds;
	private ETPGSkins pokerSkins;
	private Color guiColor;
	private float guiDemoStickerTime;
	private Texture2D guiDemoSticker;
	private float timerChipGlowTime;
	private bool isFlashing;
	private int newMessages;
	private int newTChatMessages;
	private RectOffset defaultPadding;
	private RectOffset thinPadding;
	private RectOffset thickPadding;
	private float actionDelayTime;
	private float autoPlayTimeout;
	private float timerSeconds;
	private bool tookAction;
	private float reskinTime;
	private GUIStyle oldVerticalScrollStyle;
	private GUIStyle oldVerticalScrollThumbStyle;
	/// <summary>
	/// The text window starts on the STATUS view.
	/// </summary>
	private TextWindowType textWindowType = TextWindowType.STATUS;
	private float flippedRiverCardSpeed = 1f;
	private object flipRiverLock = new object();
	private GameObject[] cardObjects = new GameObject[5];
	private string serverMessage = string.Empty;
	/// <summary>
	/// Equals the largest player count that has an entry in playerLayouts.
	/// </summary>
	private int testTotalPlayers = 10;
	private string LastLanguage = string.Empty;
	private string lastCardPeekRoundID = string.Empty;
	/// <summary>
	/// Both card IDs start at -1, a value no non-negative ID can take.
	/// </summary>
	private int card1ID = -1;
	private int card2ID = -1;
	private float playTimeout = 30f;
	private List<string> dealerChatIDs = new List<string>();
	private Dictionary<string, List<DealerMessage>> dealerChat = new Dictionary<string, List<DealerMessage>>();
	private Dictionary<string, List<DealerMessage>> playerChat = new Dictionary<string, List<DealerMessage>>();
	private List<DealerMessage> tournamentChat = new List<DealerMessage>();
	/// <summary>
	/// A y of float.MaxValue is clamped by a Unity GUI scroll view to its largest offset, so this
	/// chat view opens scrolled to its end; the same holds for the next field and for
	/// maxScrollbarPosition.
	/// </summary>
	private Vector2 playerChatScrollbarPosition = new Vector2(0f, float.MaxValue);
	private Vector2 dealerChatScrollbarPosition = new Vector2(0f, float.MaxValue);
	private Vector2 statusScrollbarPosition = Vector2.zero;
	private Vector2 waitingListScrollbarPosition = Vector2.zero;
	private Vector2 textAreaScrollbarPosition = Vector2.zero;
	private Vector2 maxScrollbarPosition = new Vector2(0f, float.MaxValue);
	private string currentChatInput = string.Empty;
	private List<InstanceID<IPlayer>> lastWinners = new List<InstanceID<IPlayer>>();
	private Dictionary<InstanceID<IPlayer>, RoundPokerPlayerActionType> lastActionMap = new Dictionary<InstanceID<IPlayer>, RoundPokerPlayerActionType>();
	private int chatCharLimit = 300;
	private List<float> potSlides = new List<float>();
	private List<Rect> potLabelRects = new List<Rect>();
	/// <summary>
	/// Nine ascending chip values; each one is a key in chips and pokerChipColors and also the file
	/// name of its chip texture.
	/// </summary>
	private int[] pokerChipValues = new int[] { 5, 25, 100, 500, 1000, 5000, 25000, 100000, 1000000 };
	/// <summary>
	/// Filled by LoadTextures with one colour per value in pokerChipValues.
	/// </summary>
	private Dictionary<int, Color> pokerChipColors = new Dictionary<int, Color>();
	/// <summary>
	/// Starts negative, below any time value the finger animation could hold.
	/// </summary>
	private float fingerAnimTime = -1f;
	private RoundPokerPlayerActionType guiDemoActionType = RoundPokerPlayerActionType.AllIn;
	private Dictionary<InstanceID<IPlayer>, int> playerActionIndexMap = new Dictionary<InstanceID<IPlayer>, int>();
	private Dictionary<InstanceID<IPlayer>, DateTime> playerActionTimeMap = new Dictionary<InstanceID<IPlayer>, DateTime>();
	private List<DrawStacksObject> chipStacksToDraw = new List<DrawStacksObject>();
	private MRU<int, List<List<int>>> chipStackDict = new MRU<int, List<List<int>>>();
	private MRU<string, string> chipAmountDict = new MRU<string, string>();
	private GUIContent textContent = new GUIContent(string.Empty);
	private GUIStyle textStyle = new GUIStyle();
	/// <summary>
	/// One Random kept for the instance's whole life, so every draw comes from a single sequence.
	/// </summary>
	private System.Random random = new System.Random();

	/// <summary>
	/// Creates the game screen GUI layer.
	/// </summary>
	/// <returns>The game screen GUI layer.</returns>
	public static ETPGGameScreen Create()
	{
		// Unity's overloaded equality makes a destroyed layer compare equal to null, so a screen
		// that was destroyed is rebuilt here rather than returned.
		if (eTPGGameScreen == null)
		{
			eTPGGameScreen = PosGuiLayers.CreateGUILayer<ETPGGameScreen>("ETPG Game Screen", false);
		}
		// Once the layer exists, every later call returns that same instance.
		return eTPGGameScreen;
	}
	
	/// <summary>
	/// Loads the textures used by the Poker Game GUI.
	/// </summary>
	private void LoadTextures()
	{
		// Setting the flag first means it reads true even if some of the loads below return null.
		texturesLoaded = true;

		ledFont = new UniversalFont("Fonts/DroidSansMono");
		normalFont = new UniversalFont("Fonts/Aldrich-Regular");
		// interfaceFont refers to the same font object as normalFont; it is not a separate load.
		interfaceFont = normalFont;

		textBackground = new Texture2D(1, 1);
		textBackground.SetPixel(0, 0, Color.white);
		// Apply is needed after SetPixel, or the pixel change stays in CPU memory and never
		// reaches what is drawn.
		textBackground.Apply();
		// Repeat wrap lets this single pixel fill a rectangle of any size with one solid colour.
		textBackground.wrapMode = TextureWrapMode.Repeat;

		blackBackground = new Texture2D(1, 1);
		blackBackground.SetPixel(0, 0, Color.black);
		blackBackground.Apply();
		blackBackground.wrapMode = TextureWrapMode.Repeat;

		fontBGBlackTexture = new Texture2D(1, 1);
		// Black at 0.75 alpha, a partly see-through backing for text.
		fontBGBlackTexture.SetPixel(0, 0, new Color(0f, 0f, 0f, 0.75f));
		fontBGBlackTexture.Apply();
		fontBGBlackTexture.wrapMode = TextureWrapMode.Repeat;
		fontBGWinningHandTexture = new Texture2D(1, 1);
		// The three-argument Color leaves alpha at 1, so this blue is fully opaque.
		fontBGWinningHandTexture.SetPixel(0, 0, new Color(.0549f, .2078f, .4353f));
		fontBGWinningHandTexture.Apply();
		fontBGWinningHandTexture.wrapMode = TextureWrapMode.Repeat;
		// fontBGTexture starts as a reference to the black backing and can later point to the
		// winning-hand texture without another load.
		fontBGTexture = fontBGBlackTexture;

		betSliderLine = new Texture2D(1, 1);
		betSliderLine.SetPixel(0, 0, new Color(.4745f, .2196f, .2275f));
		betSliderLine.Apply();
		betSliderLine.wrapMode = TextureWrapMode.Repeat;

        chips = new Dictionary<int, Texture2D>();

        // Each value becomes part of a path, so 500 loads "Interfaces/Skins/Chips/Default/500";
        // the values are distinct, so Dictionary.Add never meets a duplicate key.
        foreach (int v in pokerChipValues)
        {
			chips.Add(v, Resources.Load("Interfaces/Skins/Chips/Default/" + v, typeof(Texture2D)) as Texture2D);
        }

		chipBGs = new Dictionary<int, Texture2D>();
		chipFGs = new Dictionary<int, Texture2D>();

		// Keys run from 1 to 15 inclusive; for i = 7 the paths end in "7_bg" and "7_fg".
		for (int i = 1; i <= 15; i++)
		{
			chipBGs.Add(i, Resources.Load("Interfaces/Skins/Chips/Default/" + i + "_bg", typeof(Texture2D)) as Texture2D);
			chipFGs.Add(i, Resources.Load("Interfaces/Skins/Chips/Default/" + i + "_fg", typeof(Texture2D)) as Texture2D);
		}

		// Resources.Load returns null for a path it cannot find, and the cast then stores null
		// instead of throwing.
		dealerButton = Resources.Load("Interfaces/Skins/DealerButtons/DealerButton", typeof(Texture2D)) as Texture2D;

		timerChip = Resources.Load("Interfaces/Skins/TimerChips/TimerChip", typeof(Texture2D)) as Texture2D;
		timerChipGlow = Resources.Load("Interfaces/Skins/TimerChips/TimerChipGlow", typeof(Texture2D)) as Texture2D;
		usernameBG = Resources.Load("Interfaces/GameScreen/UsernameBG", typeof(Texture2D)) as Texture2D;
		usernameActiveBG = Resources.Load("Interfaces/GameScreen/UsernameActiveBG", typeof(Texture2D)) as Texture2D;
		
		buttonOff = Resources.Load("Interfaces/GameScreen/ButtonOff", typeof(Texture2D)) as Texture2D;
		buttonOn = Resources.Load("Interfaces/GameScreen/ButtonOn", typeof(Texture2D)) as Texture2D;
		fastButtonOff = Resources.Load("Interfaces/GameScreen/FastButtonOff", typeof(Texture2D)) as Texture2D;
		fastButtonOn = Resources.Load("Interfaces/GameScreen/FastButtonOn", typeof(Texture2D)) as Texture2D;
		confirmationWindow = Resources.Load("Interfaces/GameScreen/ConfirmationWindow", typeof(Texture2D)) as Texture2D;
		bettingWindow = Resources.Load("Interfaces/GameScreen/BettingWindow", typeof(Texture2D)) as Texture2D;
		bettingThumb = Resources.Load("Interfaces/GameScreen/BettingThumb", typeof(Texture2D)) as Texture2D;
		plusOff = Resources.Load("Interfaces/GameScreen/PlusOff", typeof(Texture2D)) as Texture2D;
		plusOn = Resources.Load("Interfaces/GameScreen/PlusOn", typeof(Texture2D)) as Texture2D;
		minusOff = Resources.Load("Interfaces/GameScreen/MinusOff", typeof(Texture2D)) as Texture2D;
		minusOn = Resources.Load("Interfaces/GameScreen/MinusOn", typeof(Texture2D)) as Texture2D;
		miniOff = Resources.Load("Interfaces/GameScreen/MiniOff", typeof(Texture2D)) as Texture2D;
		miniOn = Resources.Load("Interfaces/GameScreen/MiniOn", typeof(Texture2D)) as Texture2D;
		textWindow = Resources.Load("Interfaces/GameScreen/TextWindow", typeof(Texture2D)) as Texture2D;
		textWindowChatTab = Resources.Load("Interfaces/GameScreen/TextWindow_ChatTab", typeof(Texture2D)) as Texture2D;
		textWindowEnterOn = Resources.Load("Interfaces/GameScreen/TextWindow_EnterOn", typeof(Texture2D)) as Texture2D;
		textWindowPlayerChatOn = Resources.Load("Interfaces/GameScreen/TextWindow_ChatOn", typeof(Texture2D)) as Texture2D;
		textWindowStatusOn = Resources.Load("Interfaces/GameScreen/TextWindow_QuickStatsOn", typeof(Texture2D)) as Texture2D;
		textWindowDealerChatOn = Resources.Load("Interfaces/GameScreen/TextWindow_LastActionsOn", typeof(Texture2D)) as Texture2D;
		checkOff = Resources.Load("Interfaces/GameScreen/CheckOff", typeof(Texture2D)) as Texture2D;
		checkOn = Resources.Load("Interfaces/GameScreen/CheckOn", typeof(Texture2D)) as Texture2D;
		
		// Runs before guiDemoSticker is set below, so that assignment sees any sticker loaded
		// here.
		CheckLanguage();

		finger = Resources.Load("Interfaces/GameScreen/Finger", typeof(Texture2D)) as Texture2D;

		verticalScrollbar = Resources.Load("Interfaces/MainMenu/VScrollBar", typeof(Texture2D)) as Texture2D;
		verticalScrollbarThumb = Resources.Load("Interfaces/MainMenu/VScrollThumb", typeof(Texture2D)) as Texture2D;

		waitingOverlay = Resources.Load("Interfaces/GameScreen/Waiting_Overlay", typeof(Texture2D)) as Texture2D;
		waitingTitle = Resources.Load("Interfaces/GameScreen/Waiting_Title", typeof(Texture2D)) as Texture2D;
		waitingLeft = Resources.Load("Interfaces/GameScreen/Waiting_Left", typeof(Texture2D)) as Texture2D;
		waitingGlow = Resources.Load("Interfaces/GameScreen/Waiting_TimerGlow", typeof(Texture2D)) as Texture2D;
		waitingRightPlayers = Resources.Load("Interfaces/GameScreen/Waiting_RightPlayers", typeof(Texture2D)) as Texture2D;
		waitingRightChat = Resources.Load("Interfaces/GameScreen/Waiting_RightChat", typeof(Texture2D)) as Texture2D;
		tournamentChatOff = Resources.Load("Interfaces/GameScreen/TournamentChatOff", typeof(Texture2D)) as Texture2D;
		tournamentChatOn = Resources.Load("Interfaces/GameScreen/TournamentChatOn", typeof(Texture2D)) as Texture2D;

		// Copies whatever allInSticker holds at this point; if CheckLanguage skipped loading, this
		// is the value the field already had.
		guiDemoSticker = allInSticker;
		
		//table placements.
		tableDim = new Vector2(1920, 987);
		// Sixteen seat points in table coordinates, indexed 0 to 15. Index 0 is at the bottom
		// centre and 15 at the top centre, since GUI y grows downward. Each odd index is paired
		// with the next index at the same y, and the two x values sum to 1920, for example 625 +
		// 1295 and 140 + 1780, so the pair mirrors about x = 960.
		playerPlacements = new List<Vector2>();
        playerLayouts = new Dictionary<int, List<int>>();
        playerPlacements.Add(new Vector2(960, 770));
        playerPlacements.Add(new Vector2(625, 770));
        playerPlacements.Add(new Vector2(1295, 770));
        playerPlacements.Add(new Vector2(625, 30));
        playerPlacements.Add(new Vector2(1295, 30));
        playerPlacements.Add(new Vector2(140, 410));
        playerPlacements.Add(new Vector2(1780, 410));
        playerPlacements.Add(new Vector2(185, 675));
        playerPlacements.Add(new Vector2(1735, 675));
        playerPlacements.Add(new Vector2(185, 135));
        playerPlacements.Add(new Vector2(1735, 135));
        playerPlacements.Add(new Vector2(210, 585));
        playerPlacements.Add(new Vector2(1710, 585));
        playerPlacements.Add(new Vector2(145, 215));
        playerPlacements.Add(new Vector2(1775, 215));
        playerPlacements.Add(new Vector2(960, 30));

        // One anchor per seat, matched by index. Left-hand seats get a Left anchor and their
        // mirrors a Right one; seats at y 215 or less use Upper and seats at y 410 or more use
        // Lower.
        playerAnchors = new List<TextAnchor>();
		playerAnchors.Add(TextAnchor.LowerLeft);
        playerAnchors.Add(TextAnchor.LowerLeft);
        playerAnchors.Add(TextAnchor.LowerRight);
        playerAnchors.Add(TextAnchor.UpperLeft);
        playerAnchors.Add(TextAnchor.UpperRight);
        playerAnchors.Add(TextAnchor.LowerLeft);
        playerAnchors.Add(TextAnchor.LowerRight);
        playerAnchors.Add(TextAnchor.LowerLeft);
        playerAnchors.Add(TextAnchor.LowerRight);
        playerAnchors.Add(TextAnchor.UpperLeft);
        playerAnchors.Add(TextAnchor.UpperRight);
        playerAnchors.Add(TextAnchor.LowerLeft);
        playerAnchors.Add(TextAnchor.LowerRight);
        playerAnchors.Add(TextAnchor.UpperLeft);
        playerAnchors.Add(TextAnchor.UpperRight);
        playerAnchors.Add(TextAnchor.UpperLeft);

		//table layouts
        playerLayouts.Add(1, new List<int>());
        // Each key is a player count from 1 to 10, and its list holds exactly that many seat
        // indices. Odd counts keep seat 0 at the bottom centre, for example 3 players use seats 0,
        // 3 and 4. Even counts above 2 swap seat 0 for the bottom pair 1 and 2. The Dictionary
        // indexer throws KeyNotFoundException for a count with no entry.
        playerLayouts[1].Add(0);

        playerLayouts.Add(2, new List<int>());
		playerLayouts[2].Add(0);
		playerLayouts[2].Add(15);		

		playerLayouts.Add(3, new List<int>());
		playerLayouts[3].Add(0);
		playerLayouts[3].Add(3);
		playerLayouts[3].Add(4);

		playerLayouts.Add(4, new List<int>());
		playerLayouts[4].Add(1);
		playerLayouts[4].Add(3);
		playerLayouts[4].Add(4);
		playerLayouts[4].Add(2);
		
		playerLayouts.Add(5, new List<int>());
		playerLayouts[5].Add(0);
		playerLayouts[5].Add(5);
		playerLayouts[5].Add(3);
		playerLayouts[5].Add(4);
		playerLayouts[5].Add(6);

		playerLayouts.Add(6, new List<int>());
		playerLayouts[6].Add(1);
		playerLayouts[6].Add(5);
		playerLayouts[6].Add(3);
		playerLayouts[6].Add(4);
		playerLayouts[6].Add(6);
		playerLayouts[6].Add(2);
		
		playerLayouts.Add(7, new List<int>());
		playerLayouts[7].Add(0);
		playerLayouts[7].Add(11);
		playerLayouts[7].Add(13);
		playerLayouts[7].Add(3);
		playerLayouts[7].Add(4);
		playerLayouts[7].Add(14);
		playerLayouts[7].Add(12);
		
		playerLayouts.Add(8, new List<int>());
		playerLayouts[8].Add(1);
		playerLayouts[8].Add(11);
		playerLayouts[8].Add(13);
		playerLayouts[8].Add(3);
		playerLayouts[8].Add(4);
		playerLayouts[8].Add(14);
		playerLayouts[8].Add(12);
		playerLayouts[8].Add(2);
		
		playerLayouts.Add(9, new List<int>());
		playerLayouts[9].Add(0);
		playerLayouts[9].Add(7);
		playerLayouts[9].Add(5);
		playerLayouts[9].Add(9);
		playerLayouts[9].Add(3);
		playerLayouts[9].Add(4);
		playerLayouts[9].Add(10);
		playerLayouts[9].Add(6);
		playerLayouts[9].Add(8);
		
		// The order walks the table clockwise on screen: seat 1 at (625,770), then up the left
		// through 7, 5 and 9, across the top through 3 and 4, down the right through 10, 6 and 8,
		// and back to seat 2 at (1295,770).
		playerLayouts.Add(10, new List<int>());
		playerLayouts[10].Add(1);
		playerLayouts[10].Add(7);
		playerLayouts[10].Add(5);
		playerLayouts[10].Add(9);
		playerLayouts[10].Add(3);
		playerLayouts[10].Add(4);
		playerLayouts[10].Add(10);
		playerLayouts[10].Add(6);
		playerLayouts[10].Add(8);
		playerLayouts[10].Add(2);

		// pokerChipColors is created with the object, not inside this method, so a second call
		// would make the Adds below throw on existing keys without this Clear.
		pokerChipColors.Clear();
		// Colours are paired by position in pokerChipValues, so reordering that array pairs each
		// colour with a different chip value.
		pokerChipColors.Add(pokerChipValues[0], new Color(.7f, .07f, .07f, 1f));
		pokerChipColors.Add(pokerChipValues[1], new Color(.06f, .35f, 0f, 1f));
		pokerChipColors.Add(pokerChipValues[2], new Color(0f, 0f, 0f, 1f));
		pokerChipColors.Add(pokerChipValues[3], new Color(.93f, .36f, .82f, 1f));
		pokerChipColors.Add(pokerChipValues[4], new Color(.92f, .39f, 0f, 1f));
		pokerChipColors.Add(pokerChipValues[5], new Color(1f, .72f, 0f, 1f));
		pokerChipColors.Add(pokerChipValues[6], new Color(.21f, .37f, .58f, 1f));
		pokerChipColors.Add(pokerChipValues[7], new Color(1f, .62f, .5f, 1f));
		pokerChipColors.Add(pokerChipValues[8], new Color(.3f, .47f, .37f, 1f));

		SYNETORGlobals.LoadAssets();
	}

	/// <summary>
	/// Reloads the seven translated sticker textures only when the gameplay language differs from
	/// the last one recorded, so repeated calls with an unchanged language leave the textures as
	/// they are.
	/// </summary>
	private void CheckLanguage()
	{
		if (LastLanguage != PosPrefsManager.GetGameplayLanguage())
		{
			foldSticker = PosTranslator.GetTexture2D("FoldSticker");
			allInSticker = PosTranslator.GetTexture2D("AllInSticker");
			betSticker = PosTranslator.GetTexture2D("BetSticker");
			callSticker = PosTranslator.GetTexture2D("CallSticker");
			checkSticker = PosTranslator.GetTexture2D("CheckSticker");
			raiseSticker = PosTranslator.GetTexture2D("RaiseSticker");
			winnerSticker = PosTranslator.GetTexture2D("WinnerSticker");

			// The language is recorded only after all seven stickers are reloaded.
			LastLanguage = PosPrefsManager.GetGameplayLanguage();
		}
	}

	/// <summary>
	/// Checks if the scene is loaded.
	/// </summary>
	/// <returns><c>true</c>, if it's loaded, <c>false</c> otherwise.</returns>
	public static bool IsOpen()
	{
		// A destroyed screen also compares equal to null here through Unity's overloaded equality,
		// so this returns false for it.
		if (eTPGGameScreen != null)
		{
			return eTPGGameScreen.isOpen;
		}
		return false;
	}
	
	/// <summary>
	/// Unity calls Start once on an enabled component, before its first Update.
	/// </summary>
	public void Start()
	{
		actionDelayTime = SYNETORGlobals.GetAutoPlayDelay();
		// The timeout is 60 minus the delay, so a delay of 5 gives 55; both values come from
		// separate calls to GetAutoPlayDelay.
		autoPlayTimeout = 60f - SYNETORGlobals.GetAutoPlayDelay();

		// The three paddings are separate objects with all sides zero, so changing one later
		// leaves the other two unchanged.
		defaultPadding = new RectOffset(0, 0, 0, 0);
		thinPadding = new RectOffset(0, 0, 0, 0);
		thickPadding = new RectOffset(0, 0, 0, 0);
		// White applies no tint when used as the GUI colour.
		guiColor = UnityEngine.Color.white;
	}
}
