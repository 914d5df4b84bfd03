/*
 * Sets up and tears down the poker table screen, and holds the drawing and input helpers it uses.
 * Show returns at once if the screen is already open. Otherwise it finds the animation, sound and
 * skin components, clears the five community-card flip flags, and then either shows a connecting
 * overlay when a server is used or fills both chats with sample lines. ShowFlop, ShowCard and
 * HideCards change the shared flippedCards/flippedCardTimes arrays under flipRiverLock. Scene
 * changes first start a fade, then load the next scene one second later through Invoke.
 * DisplayLabel and InterpretButton are immediate-mode GUI helpers that honour the fade and overlay
 * state.
 */
using SYNETOR.Cards2;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using System;
using System.Collections.Generic;
using SYNETOR.Types;
using UnityEngine;

public partial class ETPGGameScreen : MonoBehaviour
{
    /// <summary>
    /// Groups a bet-chip count, a position, a chip size and a shiftIfOne flag so they can be passed
    /// as one value; the constructor only copies its arguments.
    /// </summary>
    private struct DrawStacksObject 
    {
        public int totalBetChips;
        public float betChipsX, betChipsY, chipWidth, chipHeight;
        public bool shiftIfOne;

        public DrawStacksObject(int totalBetChips, float betChipsX, float betChipsY, float chipWidth, float chipHeight, bool shiftIfOne)
        {
            this.totalBetChips = totalBetChips;
            this.betChipsX = betChipsX;
            this.betChipsY = betChipsY;
            this.chipWidth = chipWidth;
            this.chipHeight = chipHeight;
            this.shiftIfOne = shiftIfOne;
        }
    }

    /// <summary>
    /// Values are kept in overlayType; they mix betting actions with waiting and connecting states,
    /// and Show sets CONNECTING.
    /// </summary>
    private enum ActionType { NONE, CHECK, CALL, CHECKFOLD, FOLDBUTCANCHECK, CALLANY, BET, RAISE, MINRAISE, ALLIN, FOLD, CONNECTING, WAITINGFORCONFIRMS, WAITINGFORTABLE, WAITINGFORHAND, REGISTERING, WAITINGFORTOURNAMENT, REDISTRIBUTING, SHOWCARDS, CONFIRMDISABLEINFO };

    /// <summary>
    /// Calling Show again while isOpen is true changes nothing, so flip and chat state is not reset
    /// twice; Dismiss is what clears isOpen.
    /// </summary>
    public void Show()
    {
        if (isOpen) return;
        ETPGMenuBar.Create().Reset();

        // Load animation handler
        pokerAnims = FindObjectOfType(typeof(ETPGAnimations)) as ETPGAnimations;
        // The scene needs ETPGSounds and ETPGSkins objects: the as-cast yields null when none is
        // found, and the next call would then throw.
        pokerSounds = FindObjectOfType(typeof(ETPGSounds)) as ETPGSounds;
        pokerSounds.Init(SYNETORGlobals.GetAlert());

        pokerSkins = FindObjectOfType(typeof(ETPGSkins)) as ETPGSkins;
        pokerSkins.SetDefaultCardBackSkin(Resources.Load<Texture2D>(
            "Interfaces/Skins/CardBacks/CardBack"));
        pokerSkins.SetDefaultCardFrontSkin(Resources.Load<Texture2D>(
            "Interfaces/Skins/CardFronts/"+SYNETORPrefsManager.GetCardFrontSkin()));
        pokerSkins.SetDefaultLogo(Resources.Load<Texture2D>(
            "Interfaces/GameScreen/TournamentLogo"));

        // One slot per community card. Times start at 1.0, while the flip methods set them to 0.0
        // when a flip begins.
        flippedCards = new bool[5];
        flippedCardTimes = new float[5];
        flippedRiverCardSpeed = 1;
        for (int i = 0; i < 5; i++)
        {
            flippedCards[i] = false;
            flippedCardTimes[i] = 1.0f;
        }
        // ResetCards looks up the scene objects Card1 to Card5, so they must exist at this point.
        ResetCards();

        isOpen = true;
        isFading = false;

        dealerChat.Clear();
        playerChat.Clear();
        dealerChatIDs.Clear();

        // With a server, any sit-out flag is cleared. Non-spectators get the CONNECTING overlay,
        // and while it is open InterpretButton ignores every button not marked as an overlay
        // button.
        if (SYNETORGlobals.IsUsingServer()) {
            if (SYNETORGlobals.HasPlayer() && SYNETORGlobals.GetSitOut()) {
                SYNETORGlobals.SetSitOut(false, GenericSetDelegate);
            }

            if (!SYNETORGlobals.IsSpectatorMode()) {
                overlayOpen = true;
                overlayType = ActionType.CONNECTING;
                serverMessage = string.Empty;
            }
        } else {
            // Offline, both chats are keyed by "0". The same message object is added twenty times,
            // so all list entries share one instance.
            dealerChatIDs.Add("0");
            List<DealerMessage> dealerMessages = new List<DealerMessage>();
            dealerChat.Add("0", dealerMessages);
            DealerMessage dealerMessage = new DealerMessage();
            dealerMessage.LineID = "DealerChat_Fold";
            dealerMessage.TimeStamp = "08:00:00";
            dealerMessage.WordMap.Add("{Username}", "TestUser");
            // The translation falls back to the LineID. Each WordMap key is then replaced in turn,
            // so "{Username}" becomes "TestUser".
            dealerMessage.TranslatedLine = PosTranslator.GetValue(translatorPrefix + dealerMessage.LineID,
                dealerMessage.LineID);
            foreach (string key in dealerMessage.WordMap.Keys) {
                dealerMessage.TranslatedLine = dealerMessage.TranslatedLine.Replace(
                    key, dealerMessage.WordMap[key]);
            }
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);
            dealerMessages.Add(dealerMessage);

            // Player lines are not translated: LineID holds the literal text, and again one
            // instance fills all twenty entries.
            List<DealerMessage> playerMessages = new List<DealerMessage>();
            playerChat.Add("0", playerMessages);
            DealerMessage playerMessage = new DealerMessage();
            playerMessage.TimeStamp = "08:00:00";
            playerMessage.UserIndex = 0;
            playerMessage.Username = "TestUser";
            playerMessage.LineID = "Hello, world!";
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
            playerMessages.Add(playerMessage);
        }
    }

    /// <summary>
    /// Bet, fold and the generic callbacks only log a returned error; the bool result is ignored.
    /// </summary>
    private void BetDelegate(bool state, IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
            return;
        }
    }

    private void FoldDelegate(bool state, IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
            return;
        }
    }

    /// <summary>
    /// Keeps the IDs of the first two returned cards, so the array must hold at least two entries.
    /// </summary>
    private void PeekDelegate(PlayingCard[] playingCards, IError exception)
    {
        if (exception != null)
        {
            Debug.LogError(exception);
            return;
        }

        card1ID = playingCards[0].ID;
        card2ID = playingCards[1].ID;
    }

    private void FlipCards(Action<bool, IError> callback)
    {
        SYNETORGlobals.FlipCards(callback);
    }

    /// <summary>
    /// On error the player's cards are marked as not flipped again. Success is logged only when
    /// debugging is on.
    /// </summary>
    private void FlipCardDelegate(bool state, IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);

            flippedYourCards = false;
            
            return;
        }
        if (SYNETORGlobals.Debugging)
        {
            Debug.Log("Successfully returned from flipping cards.");
        }
    }

    private void GenericCallDelegate(bool state, IError e)
    {
        if(e!=null)
        {
            Debug.LogError(e);
            return;
        }
    }

    private void GenericSetDelegate(IError e)
    {
        if (e != null)
        {
            Debug.LogError(e);
            return;
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes its upper bound, so each value is 0–25 and adding
    /// 65 gives 'A' to 'Z'.
    /// </summary>
    private string CreateRandomString()
    {
        //generates a string with 8 random characters

        string tempString = string.Empty;
        for (int i = 0; i <8; i++)
        {
            char tempChar = (char)(UnityEngine.Random.Range(0, 26) + 65);
            tempString += tempChar;
        }
        return tempString;
    }

    /// <summary>
    /// The tournament is cleared whenever asked, but the table is cleared only when the screen was
    /// open, so a second call leaves it alone.
    /// </summary>
    public void Dismiss(bool clearTournament)
    {
        if (clearTournament)
        {
            SYNETORGlobals.SetTournament(null);
        }
        if (isOpen)
        {
            isOpen = false;
            SYNETORGlobals.SetTable(null);
        }
    }

    /// <summary>
    /// Clears every set flag and zeroes its time. ResetCards runs only if at least one card had
    /// been flipped, which restores the scale and layer.
    /// </summary>
    public void HideCards()
    {
        using (new Lock(flipRiverLock, false))
        {
            bool flipped = false;
            flippedRiverCardSpeed = 1.0f;
            for (int i = 0; i < 5; i++)
            {
                if (flippedCards[i])
                {
                    flipped = true;
                    flippedCards[i] = false;
                    flippedCardTimes[i] = 0.0f;
                }
            }
            if (flipped)
            {
                ResetCards();
            }
        }
    }

    /// <summary>
    /// Shows a random face on each of the five card objects. Range(0, 52) gives 0–51, and faces may
    /// repeat.
    /// </summary>
    public void ShuffleCards()
    {
        FindCardObjects();

        for(int i = 0; i < 5; ++i)
        {
            Vector2 offset = GetCardTextureOffset(UnityEngine.Random.Range(0, 52));

            cardObjects[i].GetComponent<Renderer>().materials[0].SetTextureOffset("_MainTex",new Vector2(offset.x, offset.y));
        }
    }

    /// <summary>
    /// Maps a card ID from 0 to 51 to a sheet offset made of 2x2 suit blocks, each holding 4x4
    /// cells of 0.125. For ID 0: suit 0 becomes 3 and rank is (0+1)%13=1, giving (0.625, -0.5). ID
    /// 12 wraps to rank 0, giving (0.5, -0.5). ID 51 gives (0, 0).
    /// </summary>
    private Vector2 GetCardTextureOffset(int cardID)
    {
        int suit = cardID / 13;
        int rank = (cardID - (suit * 13) + 1) % 13;

        suit = 3 - suit;

         return new Vector2(0.5f * (suit % 2) + 0.125f * (rank % 4), -(0.5f * (suit / 2) + 0.125f * (rank / 4)));
    }

    /// <summary>
    /// Flips cards 1–3. A card already flipped keeps its time, so calling this again does not
    /// restart its animation.
    /// </summary>
    public void ShowFlop()
    {
        using (new Lock(flipRiverLock, false))
        {
            for (int i = 1; i <= 3; i++)
            {
                if (!flippedCards[i - 1])
                {
                    flippedRiverCardSpeed = 1.0f;
                    flippedCards[i - 1] = true;
                    flippedCardTimes[i - 1] = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// cardNumber is 1-based, so 4 and 5 are the last two cards. A value outside 1–5 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void ShowCard(int cardNumber)
    {
        using (new Lock(flipRiverLock, false))
        {
            if (!flippedCards[cardNumber - 1])
            {
                flippedRiverCardSpeed = 1.0f;
                flippedCards[cardNumber - 1] = true;
                flippedCardTimes[cardNumber - 1] = 0.0f;
            }
        }
    }

    /// <summary>
    /// Looks up the scene objects only while the first slot is empty, then reuses them. cardObjects
    /// must already have five slots.
    /// </summary>
    public void FindCardObjects()
    {
        if (cardObjects[0] == null)
        {
            cardObjects[0] = GameObject.Find("Card1");
            cardObjects[1] = GameObject.Find("Card2");
            cardObjects[2] = GameObject.Find("Card3");
            cardObjects[3] = GameObject.Find("Card4");
            cardObjects[4] = GameObject.Find("Card5");
        }
    }

    /// <summary>
    /// Restores the card objects' default scale of (0.75, 1, 0.75) and puts them back on the
    /// Default layer.
    /// </summary>
    public void ResetCards()
    {
        FindCardObjects();

        for (int i = 0; i < 5; i++)
        {
            cardObjects[i].transform.localScale = new Vector3(0.75f, 1.0f, 0.75f);
            cardObjects[i].layer = LayerMask.NameToLayer("Default");
        }
    }

    public void SetTotalPlayers(int count)
    {
        testTotalPlayers = count;
    }

    //If isOverlay is false(Default value if not set), don't interpret when sitout/overlaid.
    private bool InterpretButton(Rect buttonRect, bool isOverlay = false, bool resetAnim = true)
    {
        // Returns true only on a left mouse-up inside the rect while no fade runs and, unless
        // isOverlay is set, no overlay is open and the player is not sitting out.
        // Event.current.Use() consumes the event so later controls in the same GUI pass do not
        // also see it.
        bool buttonPressed = false;
        bool userSittingOut = SYNETORGlobals.HasPlayer() && SYNETORGlobals.GetSitOut();
        if ((!overlayOpen && !userSittingOut) || isOverlay)
        {
            if (!isFading && buttonRect.Contains(mousePos))
            {
                if (PosGuiLayers.IsLeftMouseUp(true))
                {
                    // With resetAnim, the overlay animation restarts from the button centre at
                    // alpha 0.
                    if (resetAnim)
                    {
                        originPoint = buttonRect.center;
                        overlayAlpha = 0.0f;
                    }
                    Event.current.Use();
                    buttonPressed = true;
                }
                // The held-down flag is cleared whenever the pointer is over an accepted button,
                // even without a release.
                if (isMouseHeldDown)
                {
                    isMouseHeldDown = false;
                }
            }
        }
        return buttonPressed;
    }

    private Rect DisplayLabel(float x, float y, string text, Color color, float fontSize, TextAnchor textAnchor, bool xCentered, bool yCentered, bool wordWrap = false, float wordWrapWidth = 0, bool showBackground = false, bool useThickPadding = false, bool printAsIs = false)
    {
        //The normal GUI.Label won't work, because its MinWidth and MaxWidth changes while its text is being changed from the MonoBehaviour Update loop
        //This messes up the positioning, because the Label will be placed so that its Center is where the X coordinate is, and the 50% is later on calculated using the MinWidth, and not the MaxWidth.
        //Therefore, we will manually set the wordwrap option.
        textContent.text = (printAsIs ? text : PosTranslator.GetValue(translatorPrefix + text, text));
        textStyle.alignment = textAnchor;
        textStyle.normal.textColor = color;
        // The font size is scaled, rounded up and kept at 4 or more. For example, 10 at scale 0.3
        // gives 3, which is raised to 4.
        interfaceFont.ForSize(textStyle, System.Math.Max(4, Mathf.CeilToInt(fontSize * scaleFactor)));

        textStyle.wordWrap = wordWrap;
        // The background choice sets the padding, so it also changes the measured size below.
        if (showBackground)
        {
            if (useThickPadding)
            {
                textStyle.padding = thickPadding;
            }
            else
            {
                textStyle.padding = thinPadding;
            }
        }
        else
        {
            textStyle.padding = defaultPadding;
        }

        float unused;

        float labelWidth = 0;
        float labelHeight = 0;

        // Wrapped text uses the caller's width. Otherwise the maximum width from CalcMinMaxWidth
        // is used, which is the single-line width. Either way, the height is measured for that
        // width.
        if (wordWrap)
        {
            labelWidth = wordWrapWidth;
        }
        else
        {
            textStyle.CalcMinMaxWidth(textContent , out unused, out labelWidth);
        }

        labelHeight = textStyle.CalcHeight(textContent, labelWidth);

        // Centering and anchor shifts add up: xCentered with a right anchor moves x left by 1.5
        // widths, and yCentered with a lower anchor moves y up by 1.5 heights.
        if (xCentered)
        {
            x -= labelWidth / 2.0f;
        }
        if (yCentered)
        {
            y -= labelHeight / 2.0f;
        }

        if (textAnchor == TextAnchor.UpperRight || textAnchor == TextAnchor.MiddleRight || textAnchor == TextAnchor.LowerRight)
        {
            x -= labelWidth;
        }

        if (textAnchor == TextAnchor.LowerLeft || textAnchor == TextAnchor.LowerCenter || textAnchor == TextAnchor.LowerRight)
        {
            y -= labelHeight;
        }

        Rect labelRect = new Rect(x, y, labelWidth, labelHeight);
        // The background is drawn first so the text sits on top of it. It is 6 scaled pixels
        // shorter than the label.
        if (showBackground)
        {
            GUI.DrawTexture(new Rect(labelRect.x, labelRect.y, labelRect.width, labelRect.height - 6 * scaleFactor), fontBGTexture);
        }

        GUI.Label(labelRect, textContent, textStyle);
        // The returned rect lets callers place nearby elements or test hits against the text.
        return labelRect;
    }

    private void LoadMainMenu()
    {
        // The screen, menu bar and fader all start fading together. The scene loads after the same
        // one-second delay, and Invoke finds the method by name, so renaming it breaks the call.
        StartFade();
        ETPGMenuBar.Create().StartFade();
        Invoke("DelayedLoadMainMenu", 1.0f);

        PosUiScreenFader.Create().FadeOut(Color.black, 1.0f);
    }

    private void DelayedLoadMainMenu()
    {
        // Dismiss(true) also clears the tournament before leaving for the splash scene.
        Dismiss(true);
        ETPGMenuBar.Create().StopFade();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
    }

    private void LoadWinScreen()
    {
        StartFade();
        ETPGMenuBar.Create().StartFade();
        Invoke("DelayedLoadWinScreen", 1.0f);

        PosUiScreenFader.Create().FadeOut(Color.black, 1.0f);
    }

    private void DelayedLoadWinScreen()
    {
        // Before the win scene loads, the tournament is cleared as well.
        Dismiss(true);
        ETPGMenuBar.Create().StopFade();
        UnityEngine.SceneManagement.SceneManager.LoadScene("WinScreen");
    }

    private void LoadLoseScreen()
    {
        StartFade();
        ETPGMenuBar.Create().StartFade();
        Invoke("DelayedLoadLoseScreen", 1.0f);

        PosUiScreenFader.Create().FadeOut(Color.black, 1.0f);
    }

    private void DelayedLoadLoseScreen()
    {
        // Unlike the other two transitions, the lose screen keeps the current tournament.
        Dismiss(false);
        ETPGMenuBar.Create().StopFade();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoseScreen");
    }

    public void StartFade()
    {
        // Closing the overlay and setting isFading makes InterpretButton ignore all buttons from
        // here on.
        overlayOpen = false;
        isFading = true;
    }

    private void SetScrollbarStyle(bool doubleWidth = false)
    {
        // The current styles are copied before being overridden so that UnsetScrollbarStyle can
        // restore them, which means the two calls must be paired. doubleWidth widens the bars by
        // 1.5.
        float xScale = PosUiFitter.GetXScaleFactor();
        oldVerticalScrollStyle = new GUIStyle(GUI.skin.verticalScrollbar);
        oldVerticalScrollThumbStyle = new GUIStyle(GUI.skin.verticalScrollbarThumb);
        GUI.skin.verticalScrollbar.normal.background = verticalScrollbar;
        GUI.skin.verticalScrollbar.fixedWidth = verticalScrollbar.width * xScale * (doubleWidth ? 1.5f : 1);
        GUI.skin.verticalScrollbarThumb.normal.background = verticalScrollbarThumb;
        GUI.skin.verticalScrollbarThumb.fixedWidth = verticalScrollbarThumb.width * xScale * (doubleWidth ? 1.5f : 1);
    }

    private void UnsetScrollbarStyle()
    {
        // Puts back the copies saved by the last SetScrollbarStyle call.
        GUI.skin.verticalScrollbar = oldVerticalScrollStyle;
        GUI.skin.verticalScrollbarThumb = oldVerticalScrollThumbStyle;
    }

    //Draws a card at the current GUI matrix, relative to the specified rect
    public void DrawCard(Rect cardRect, int cardID)
    {
        // The sprite size is 150/256*0.125 ≈ 0.0732 by 220/256*0.125 ≈ 0.1074. The start offset is
        // 53/2048 ≈ 0.0259 by 18/2048 ≈ 0.0088.
        Vector2 textureSize = new Vector2(150, 220);
        Vector2 spriteSize = textureSize/256 * 0.125f; //textureSize/256 is the proportion of the 4 suit textures, 0.125f is the proportion of the card to the 4 suit textures

        Vector2 spriteStart = new Vector2(((256 - textureSize.x) / 2) / 2048, ((256 - textureSize.y) / 2) / 2048); //(256 - textureWidth)/2 gives the offset of the card inside each suit texture, /2048 gives us the texCoords
        Vector2 cardOffset = spriteStart;

        // -1 draws the full card-back texture. Any other ID reads a cell of the front sheet, with
        // y moved down by one 0.125 cell because the row offset is negated.
        if (cardID == -1) //Card Back
        {
            GUI.DrawTexture(cardRect, pokerSkins.GetCardBack());
        }
        else //Card Front
        {
            cardOffset += GetCardTextureOffset(cardID);
            GUI.DrawTextureWithTexCoords(cardRect, pokerSkins.GetCardFront(), new Rect(cardOffset.x, cardOffset.y - 0.125f, spriteSize.x, spriteSize.y));
        }
    }

    /// <summary>
    /// Names three text panels: player chat, status and dealer chat.
    /// </summary>
    enum TextWindowType
    {
        PLAYERCHAT,
        STATUS,
        DEALERCHAT
    }
}
