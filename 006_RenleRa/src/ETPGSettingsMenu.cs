/*
 * Drives a four-tab settings panel. Each Show*Tab method loads the stored values from SYNETORGlobals,
 * PosPrefsManager, SYNETORPrefsManager or AvatarManager into the widgets, records the tab in
 * currentScreen, then calls ClearTabs so only that tab is visible. Button handlers write one
 * setting and redraw only the lines it affects, mostly through SetLines, which keeps exactly one
 * line of an off/on pair visible. Init must run first, because it stores the two callbacks that
 * ClearTabs and Dismiss invoke. changeAvatar fires each time a non-general tab is shown and again
 * on Dismiss, always before returnToMenu.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI; 

public class ETPGSettingsMenu : MonoBehaviour
{
    /// <summary>
    /// Tab roots indexed in SettingsScreen order (GENERAL 0, AUDIO 1, DISPLAY 2, QA 3). allTabTexts
    /// is read at the same index, so it needs at least as many entries.
    /// </summary>
    public GameObject[] allTabs;
    public Text[] allTabTexts;
    public GameObject qaButton;
    
    /// <summary>
    /// Last tab shown. SetLanguage checks it to decide whether the avatar category label needs
    /// re-reading.
    /// </summary>
    private SettingsScreen currentScreen;
    /// <summary>
    /// Set only by Init and invoked by ClearTabs and Dismiss, so Init must run before either of
    /// them.
    /// </summary>
    private Action changeAvatar; 
    private Action returnToMenu; 

    /* System Settings *****************************************************************************/
    // Avatar //
        public Text avatarCategoryText;
        public Image avatarImage;
        public Image avatarBG;
        public Text redText;
        public Text greenText;
        public Text blueText;

    // Preferences //
        public GameObject autoLoginOnLine;
        public GameObject autoLoginOffLine;
        public GameObject autoHideOnLine;
        public GameObject autoHideOffLine;
        public GameObject confirmationsOnLine;
        public GameObject confirmationsOffLine;
        public GameObject showCardsOnLine;
        public GameObject showCardsOffLine;

    // Language //
        public GameObject[] languageLines;

    /* Audio Settings *********************************************************************************/
        public Slider masterSlider;
        public Slider musicSlider;
        public Slider sfxSlider;
        public Slider speechSlider;
        public GameObject vibrationRow;
        public GameObject vibrationOnLine;
        public GameObject vibrationOffLine;


    /* Display Settings **********************************************************************************/
    // Anti-Aliasing //
        public GameObject aa0Line;
        public GameObject aa2Line;
        public GameObject aa4Line;
        public GameObject aa8Line;

    // Card Skins //
        public GameObject cardFrontNormalLine;
        public GameObject cardFrontIntricateLine;
        public GameObject customCardSkinOffLine;
        public GameObject customCardSkinOnLine;

        // FPS //
        public GameObject fpsOnLine;
        public GameObject fpsOffLine;

    /* Quality Assurance *********************************************************************************/
    // Auto Join a Tournament //
        public GameObject autoJoinOffLine;
        public GameObject autoJoinOnLine;
        public InputField autoTournamentField;

    // Auto Play //
        public GameObject autoPlayOffLine;
        public GameObject autoPlayOnLine;
        public GameObject autoPlayDelay0Line;
        public GameObject autoPlayDelay5Line;
        public GameObject autoPlayDelay10Line;
        public GameObject autoPlayDelay15Line;

    // Device ID //
        public InputField deviceIDField;
        
    /*******************************************************************************************************/

    public TournamentMenuManager tournamentMenuManager; 
    
    public void Init(Action changeAvatar, Action returnToMenu)
    {
        // The callbacks are stored before anything else so that later tab switches and Dismiss can
        // call them. The QA tab's button is hidden whenever SYNETORGlobals reports the live server.
        this.changeAvatar = changeAvatar;
        this.returnToMenu = returnToMenu;

        qaButton.SetActive(!SYNETORGlobals.IsLiveServer);
        // Opening on the general tab fills the avatar and preference widgets. ClearTabs gets index
        // 0 here, so changeAvatar is not called during Init.
        ShowGeneralTab();
        gameObject.SetActive(true);
        tournamentMenuManager.Display("SettingsPanel", true, false);
    }

    public void Dismiss()
    {
        // changeAvatar always runs before returnToMenu, even if it already ran on an earlier tab
        // switch.
        changeAvatar();
        returnToMenu();
    }

    
    // Display Functions

    void ClearTabs(int screenIndex)
    {
        // Only the tab at screenIndex stays active with yellow text. Every other tab is hidden and
        // reset to white, so switching needs no record of the previous tab.
        for (int i = 0; i < allTabs.Length; ++i)
        {
            if (i == screenIndex)
            {
                allTabs[i].SetActive(true);
                allTabTexts[i].color = Color.yellow;
            }
            else
            {
                allTabs[i].SetActive(false);
                allTabTexts[i].color = Color.white;
            }
        }

        // Any tab but GENERAL invokes the changeAvatar callback. For example, ShowAudioTab passes
        // 1 and triggers it, while ShowGeneralTab passes 0 and does not.
        if(screenIndex != 0)
            changeAvatar();
    }

    /// <summary>
    /// The off line comes first, then the on line. With val true, onLine shows and offLine hides;
    /// false does the reverse, so exactly one of the pair is visible.
    /// </summary>
    void SetLines(bool val, GameObject offLine, GameObject onLine)
    {
        offLine.SetActive(!val);
        onLine.SetActive(val);
    }

    void SetLanguageLines()
    {
        int count = 0;
        // The n-th key maps to languageLines[n], so languageLines needs at least as many entries
        // as there are keys.
        List<string> keys = PosTranslator.GetLanguageKeys();
        foreach (string key in keys)
        {
            Debug.Log("Language key : " + key);
            // Only the line whose key equals the stored gameplay language is shown. If the stored
            // language matches no key, every line is hidden.
            languageLines[count].SetActive(key == PosPrefsManager.GetGameplayLanguage());
            ++count;
        }
    }
    
    

    void SetAALines()
    {
        // Only the levels 0, 2, 4 and 8 have a line; any other stored value leaves all four lines
        // hidden.
        int currentLevel = PosPrefsManager.GetDisplayAA();
        aa0Line.SetActive(currentLevel == 0);
        aa2Line.SetActive(currentLevel == 2);
        aa4Line.SetActive(currentLevel == 4);
        aa8Line.SetActive(currentLevel == 8);
    }

    void SetAutoPlayDelayLines()
    {
        // Only the delays 0, 5, 10 and 15 have a line; any other stored value leaves all four
        // lines hidden.
        int delayTime = SYNETORGlobals.GetAutoPlayDelay();
        autoPlayDelay0Line.SetActive(delayTime == 0);
        autoPlayDelay5Line.SetActive(delayTime == 5);
        autoPlayDelay10Line.SetActive(delayTime == 10);
        autoPlayDelay15Line.SetActive(delayTime == 15);
    }
    
   
    // Button Actions

    enum SettingsScreen { GENERAL, AUDIO, DISPLAY, QA }

    public void ShowGeneralTab()
    {
        // The avatar properties are cleared and rebuilt before any getter below runs, so the
        // label, sprite, background and channel texts come from the rebuilt state and not from
        // earlier edits.
        AvatarManager.ClearAvatarProperties();
        AvatarManager.UpdateAvatarProperties();
        avatarCategoryText.text = AvatarManager.GetAvatarCategory();
        UpdateAvatarSprite();
        avatarBG.color = AvatarManager.GetConvertedAvatarColor();
        redText.text = AvatarManager.GetAvatarColorR();
        greenText.text = AvatarManager.GetAvatarColorG();
        blueText.text = AvatarManager.GetAvatarColorB();
        
        SetLines(SYNETORGlobals.GetAutoLogin(), autoLoginOffLine, autoLoginOnLine);
        SetLines(SYNETORGlobals.GetAutoHideCardsEnabled(), autoHideOffLine, autoHideOnLine);
        SetLines(SYNETORGlobals.GetConfirmationsEnabled(), confirmationsOffLine, confirmationsOnLine);
        SetLines(SYNETORGlobals.GetShowCardsEnabled(), showCardsOffLine, showCardsOnLine);
        SetLanguageLines();

        // The enum value cast to int is the tab index passed to ClearTabs, so the enum order must
        // match the allTabs order.
        currentScreen = SettingsScreen.GENERAL;
        ClearTabs((int)SettingsScreen.GENERAL);
    }

    void UpdateAvatarSprite()
    {
        Texture2D texture = AvatarManager.GetAvatarTexture();
        // Each call builds a new sprite spanning the whole texture with a centred pivot. Every
        // avatar button that changes the texture calls this to refresh the image.
        avatarImage.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public void CategoryLeftButton()
    {
        AvatarManager.DecrementBaseCategory();
        // Only the category buttons re-read the category label; the type and style buttons below
        // change the sprite alone.
        avatarCategoryText.text = AvatarManager.GetAvatarCategory();
        UpdateAvatarSprite();
    }

    public void CategoryRightButton()
    {
        AvatarManager.IncrementBaseCategory();
        avatarCategoryText.text = AvatarManager.GetAvatarCategory();
        UpdateAvatarSprite();
    }

    public void TypeLeftButton()
    {
        AvatarManager.DecrementBaseAvatar();
        UpdateAvatarSprite();
    }

    public void TypeRightButton()
    {
        AvatarManager.IncrementBaseAvatar();
        UpdateAvatarSprite();
    }

    public void StyleLeftButton()
    {
        AvatarManager.DecrementSubAvatar();
        UpdateAvatarSprite();
    }

    public void StyleRightButton()
    {
        AvatarManager.IncrementSubAvatar();
        UpdateAvatarSprite();
    }
    
    public void RedMinusButton()
    {
        // Each colour button changes one channel, then re-reads both that channel's label and the
        // converted colour, so the number and the background stay in step.
        AvatarManager.DecrementAvatarColorR();
        redText.text = AvatarManager.GetAvatarColorR();
        avatarBG.color = AvatarManager.GetConvertedAvatarColor();
    }

    public void RedPlusButton()
    {
        AvatarManager.IncrementAvatarColorR();
        redText.text = AvatarManager.GetAvatarColorR();
        avatarBG.color = AvatarManager.GetConvertedAvatarColor();
    }

    public void GreenMinusButton()
    {
        AvatarManager.DecrementAvatarColorG();
        greenText.text = AvatarManager.GetAvatarColorG();
        avatarBG.color = AvatarManager.GetConvertedAvatarColor();
    }

    public void GreenPlusButton()
    {
        AvatarManager.IncrementAvatarColorG();
        greenText.text = AvatarManager.GetAvatarColorG();
        avatarBG.color = AvatarManager.GetConvertedAvatarColor();
    }

    public void BlueMinusButton()
    {
        AvatarManager.DecrementAvatarColorB();
        blueText.text = AvatarManager.GetAvatarColorB();
        avatarBG.color = AvatarManager.GetConvertedAvatarColor();
    }

    public void BluePlusButton()
    {
        AvatarManager.IncrementAvatarColorB();
        blueText.text = AvatarManager.GetAvatarColorB();
        avatarBG.color = AvatarManager.GetConvertedAvatarColor();
    }
    public void AutoLoginOnButton()
    {
        SYNETORGlobals.SetAutoLogin(true);
        SetLines(true, autoLoginOffLine, autoLoginOnLine);
    }

    public void AutoLoginOffButton()
    {
        SYNETORGlobals.SetAutoLogin(false);
        SetLines(false, autoLoginOffLine, autoLoginOnLine);
    }
    public void AutoHideOnButton()
    {
        SYNETORGlobals.SetAutoHideCardsEnabled(true);
        SetLines(true, autoHideOffLine, autoHideOnLine);
    }

    public void AutoHideOffButton()
    {
        SYNETORGlobals.SetAutoHideCardsEnabled(false);
        SetLines(false, autoHideOffLine, autoHideOnLine);
    }

    public void ConfirmationsOnButton()
    {
        SYNETORGlobals.SetConfirmationsEnabled(true);
        SetLines(true, confirmationsOffLine, confirmationsOnLine);
    }

    public void ConfirmationsOffButton()
    {
        SYNETORGlobals.SetConfirmationsEnabled(false);
        // Only the off path resets the confirmation count.
        SYNETORGlobals.ResetConfirmationCount();
        SetLines(false, confirmationsOffLine, confirmationsOnLine);
    }

    public void ShowCardsOnButton()
    {
        SYNETORGlobals.SetShowCardsEnabled(true);
        SetLines(true, showCardsOffLine, showCardsOnLine);
    }

    public void ShowCardsOffButton()
    {
        SYNETORGlobals.SetShowCardsEnabled(false);
        SetLines(false, showCardsOffLine, showCardsOnLine);
    }

    public void SetLanguage(string languageKey)
    {
        PosPrefsManager.SetGameplayLanguage(languageKey);
        SetLanguageLines();
        // The category label is re-read after a language change, but only while the general tab,
        // which holds the label, is current.
        if (currentScreen == SettingsScreen.GENERAL)
        {
            avatarCategoryText.text = AvatarManager.GetAvatarCategory();
        }
    }

    public void ShowAudioTab()
    {
        // The sliders are filled from the stored preferences. The Edit*Volume handlers copy a
        // slider's value back into preferences.
        masterSlider.value = PosPrefsManager.GetAudioMaster();
        musicSlider.value = PosPrefsManager.GetAudioMusic();
        sfxSlider.value = PosPrefsManager.GetAudioSFX();
        speechSlider.value = PosPrefsManager.GetAudioVoices();
        SYNETORGlobals.UpdateAlert();
        // The vibration row is always made visible here, and then its on/off pair is set from the
        // stored preference.
        vibrationRow.SetActive(true);
        SetLines(PosPrefsManager.GetAudioVibration(), vibrationOffLine, vibrationOnLine);

        currentScreen = SettingsScreen.AUDIO;
        ClearTabs((int)SettingsScreen.AUDIO);
    }

    public void EditMasterVolume()
    {
        PosPrefsManager.SetAudioMaster(masterSlider.value);
    }

    public void EditMusicVolume()
    {
        PosPrefsManager.SetAudioMusic(musicSlider.value);
    }

    public void EditSFXVolume()
    {
        PosPrefsManager.SetAudioSFX(sfxSlider.value);
    }

    public void EditSpeechVolume()
    {
        PosPrefsManager.SetAudioVoices(speechSlider.value);
    }

    public void NotificationLeftButton()
    {
        // Stepping the alert and then playing it lets the user hear the newly selected sound at
        // once. The play button replays it without changing it.
        SYNETORGlobals.DecrementAlert();
        SYNETORGlobals.PlayAlert();
    }

    public void NotificationPlayButton()
    {
        SYNETORGlobals.PlayAlert();
    }

    public void NotificationRightButton()
    {
        SYNETORGlobals.IncrementAlert();
        SYNETORGlobals.PlayAlert();
    }

    public void VibrationOnButton()
    {
        PosPrefsManager.SetAudioVibration(true);
        SetLines(true, vibrationOffLine, vibrationOnLine);
    }

    public void VibrationOffButton()
    {
        PosPrefsManager.SetAudioVibration(false);
        SetLines(false, vibrationOffLine, vibrationOnLine);
    }

    public void ShowDisplayTab()
    {
        SetAALines();
        // The normal skin takes the on slot. A stored value of exactly "CardFront" shows the
        // normal line; anything else, such as "CardFront_Intricate", shows the intricate line,
        // which sits in the off slot.
        SetLines(SYNETORPrefsManager.GetCardFrontSkin().Equals("CardFront"), cardFrontIntricateLine, cardFrontNormalLine);
        SetLines(SYNETORPrefsManager.GetCustomCardSkin(), customCardSkinOffLine, customCardSkinOnLine);
        SetLines(PosPrefsManager.GetDisplayFPS(), fpsOffLine, fpsOnLine);

        currentScreen = SettingsScreen.DISPLAY;
        ClearTabs((int)SettingsScreen.DISPLAY);
    }

    /// <summary>
    /// aaLevel arrives from the button's event argument and is stored as given. Only 0, 2, 4 and 8
    /// light a line in SetAALines.
    /// </summary>
    public void AAButton(int aaLevel)
    {
        PosPrefsManager.SetDisplayAA(aaLevel);
        SetAALines();
    }

    public void CardFrontNormalButton()
    {
        SYNETORPrefsManager.SetCardFrontSkin("CardFront");
        SetLines(true, cardFrontIntricateLine, cardFrontNormalLine);
    }

    public void CardFrontIntricateButton()
    {
        SYNETORPrefsManager.SetCardFrontSkin("CardFront_Intricate");
        // Passing false selects the intricate line because that line occupies the off slot of the
        // pair.
        SetLines(false, cardFrontIntricateLine, cardFrontNormalLine);
    }

    public void CustomCardSkinOnButton()
    {
        SYNETORPrefsManager.SetCustomCardSkin(true);
        SetLines(true, customCardSkinOffLine, customCardSkinOnLine);
    }

    public void CustomCardSkinOffButton()
    {
        SYNETORPrefsManager.SetCustomCardSkin(false);
        SetLines(false, customCardSkinOffLine, customCardSkinOnLine);
    }

    public void FPSOnButton()
    {
        PosPrefsManager.SetDisplayFPS(true);
        SetLines(true, fpsOffLine, fpsOnLine);
    }

    public void FPSOffButton()
    {
        PosPrefsManager.SetDisplayFPS(false);
        SetLines(false, fpsOffLine, fpsOnLine);
    }

    public void ShowQATab()
    {
        // Every QA widget is filled from SYNETORGlobals before ClearTabs makes the tab visible.
        SetLines(SYNETORGlobals.GetAutoJoin(), autoJoinOffLine, autoJoinOnLine);
        autoTournamentField.text = SYNETORGlobals.GetAutoTournament();
        SetLines(SYNETORGlobals.GetAutoPlay(), autoPlayOffLine, autoPlayOnLine);
        SetAutoPlayDelayLines();
        deviceIDField.text = SYNETORGlobals.GetDeviceID();

        currentScreen = SettingsScreen.QA;
        ClearTabs((int)SettingsScreen.QA);
    }

    public void AutoJoinOffButton()
    {
        SYNETORGlobals.SetAutoJoin(false);
        SetLines(false, autoJoinOffLine, autoJoinOnLine);
    }

    public void AutoJoinOnButton()
    {
        SYNETORGlobals.SetAutoJoin(true);
        SetLines(true, autoJoinOffLine, autoJoinOnLine);
    }

    public void EditAutoTournament()
    {
        // The field text is stored exactly as typed, with no checks in this method.
        SYNETORGlobals.SetAutoTournament(autoTournamentField.text);
    }

    public void AutoPlayOffButton()
    {
        SYNETORGlobals.SetAutoPlay(false);
        SetLines(false, autoPlayOffLine, autoPlayOnLine);
    }

    public void AutoPlayOnButton()
    {
        SYNETORGlobals.SetAutoPlay(true);
        SetLines(true, autoPlayOffLine, autoPlayOnLine);
    }

    public void AutoPlayDelayButton(int delayTime)
    {
        // The delay comes from the button's event argument. Only 0, 5, 10 or 15 light a line
        // afterwards.
        SYNETORGlobals.SetAutoPlayDelay(delayTime);
        SetAutoPlayDelayLines();
    }

    public void EditDeviceID()
    {
        SYNETORGlobals.SetDeviceID(deviceIDField.text);
    }
}
