/*
 * Draws the poker table screen and turns the player's clicks into server calls. OnGUI runs on
 * every GUI event, but it calls UpdateGame only on the Layout event, once per frame. UpdateGame
 * polls SYNETORGlobals and writes shared fields: isYourTurn, callAmount, timerSeconds,
 * overlayType/overlayOpen, the chat dictionaries and the peeking flags. DrawTable,
 * DrawActionButtons, DrawOverlay and DrawTextWindow then read those fields in the same pass.
 * Clicks on buttons and overlays go through SendAction, or set checkedAction, which UpdateGame
 * plays when the turn arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNETOR.Cards2.Poker;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerEnums;
using SYNETOR.Online2.PokerInterfaces;
using UnityEngine;

/// <summary>
/// The drawing and input of the game screen. Once a frame it follows the table and the round on
/// the server; each GUI pass then draws the table, the action buttons, the text window and the
/// open overlay, and acts on the player's clicks.
/// </summary>
public partial class ETPGGameScreen : MonoBehaviour
{
    /// <summary>
    /// True while the player's own hole cards are shown face up. StartRound sets it from the
    /// auto-hide setting, and clicking the cards in DrawTable toggles it.
    /// </summary>
    private bool peeking;
    /// <summary>
    /// Set once per round after the peek request has been sent, so UpdateGame does not request the
    /// cards again on later frames.
    /// </summary>
    private bool peekRequested;

    public void OnGUI()
    {
        // Unity draws GUI with a lower depth on top, so this screen sits beneath any GUI script
        // using a depth below 2.
        GUI.depth = 2;

        // Taken before the early return so that hover checks, such as the plus and minus buttons
        // in DrawBetSlider, use this event's mouse position.
        mousePos = Event.current.mousePosition;

        if (!isOpen || SYNETORGlobals.GetLostConnection())
        {
            return;
        }

        // Textures load lazily on the first pass that gets this far, and again on any later pass
        // while texturesLoaded stays false.
        if (!texturesLoaded)
        {
            LoadTextures();
        }
        CheckLanguage();

        Rect fitGUIRect = PosUiFitter.GetGUIRect();

        // Every drawing method multiplies its sizes and table coordinates by this factor. It is
        // refreshed on each pass so the layout follows the fitted GUI rectangle.
        scaleFactor = PosUiFitter.GetXScaleFactor();

        if (SYNETORGlobals.IsUsingServer())
        {
            // OnGUI runs several times a frame: Layout, Repaint and input events. Updating only on
            // Layout keeps the server polling and the state changes to once per frame, and keeps
            // layout and repaint working from the same state.
            if (Event.current.type == EventType.Layout)
            {
                UpdateGame();
            }
            DrawTable(fitGUIRect);
            DrawActionButtons(fitGUIRect);
        }
        else
        {
            // Without a server, only the demo seats are drawn and no game state is read. The text
            // window and overlay are still drawn below.
            DrawDemoTable(fitGUIRect);
        }

        DrawTextWindow(fitGUIRect);
        DrawOverlay(fitGUIRect);
    }

    /// <summary>
    /// Keeps the subscriptions, chats and turn state current, and leaves for the win or lose screen.
    /// </summary>
    private void UpdateGame()
    {
        bool spectator = SYNETORGlobals.IsSpectatorMode();

        // A forced update wipes every chat buffer and clears the round marker. Any current round
        // then differs from the marker, so StartRound runs again and re-creates the chat lists
        // that dealerChat[roundID] needs further down.
        if (forceTableUpdate)
        {
            forceTableUpdate = false;
            dealerChatIDs.Clear();
            dealerChat.Clear();
            playerChat.Clear();
            lastCardPeekRoundID = string.Empty;
        }

        // A spectator only polls tournament data once a table is assigned to watch. A player polls
        // whenever a tournament exists.
        if (SYNETORGlobals.HasTournament() && (!spectator || SYNETORGlobals.HasSpectatorTable()))
        {
            SYNETORGlobals.UpdatePokerTable();
            // The returned count of new messages feeds the unread badge on the player chat tab,
            // and any new message jumps that chat's scroll to the bottom.
            int tournamentMessages = SYNETORGlobals.UpdateTournamentChat(tournamentChat);
            if (tournamentMessages > 0)
            {
                newTChatMessages += tournamentMessages;
                playerChatScrollbarPosition = maxScrollbarPosition;
            }
            if (!isFading)
            {
                // The win and lose checks are skipped while a fade is running.
                SYNETORGlobals.CheckWinLoss(delegate (bool won, bool lost)
                {
                    if (won)
                    {
                        LoadWinScreen();
                    }
                    else if (lost)
                    {
                        LoadLoseScreen();
                    }
                });
            }
        }
        // During a fade, everything below is frozen: rounds, chat, turn state and pre-selected
        // actions.
        if (isFading)
        {
            return;
        }

        if (SYNETORGlobals.HasPokerTable())
        {
            SYNETORGlobals.UpdateCurrentRound();
            // The server's slide durations drive the chip animations in DrawTable, and the timeout
            // is kept in playTimeout.
            SYNETORGlobals.GetPokerTableConfiguration(delegate (float stackSlideServerTime, float potSlideServerTime, float timeout)
            {
                pokerAnims.stackSlideServerTime = stackSlideServerTime;
                pokerAnims.potSlideServerTime = potSlideServerTime;
                playTimeout = timeout;
            });
        }

        // Any waiting state forces its overlay open every frame.
        ActionType waiting = GetWaitingType(spectator);
        if (waiting != ActionType.NONE)
        {
            overlayOpen = true;
            overlayType = waiting;
        }
        else if (overlayType >= ActionType.CONNECTING && overlayType <= ActionType.REDISTRIBUTING)
        {
            overlayOpen = false;
            overlayType = ActionType.NONE;
        }

        if (!SYNETORGlobals.HasCurrentRound())
        {
            // With no round there is no turn. Chat, river, timer and auto-actions are all skipped.
            isYourTurn = false;
            return;
        }

        string roundID = SYNETORGlobals.GetCurrentRoundID();
        // A new round ID starts a round once. The ID is stored as the marker, so later frames of
        // the same round skip StartRound.
        if (roundID != lastCardPeekRoundID)
        {
            StartRound(roundID);
        }

        // StartRound has already made sure both chat lists exist for this round ID, so these
        // dictionary lookups find them.
        if (SYNETORGlobals.UpdateServerChat(dealerChat[roundID], translatorPrefix))
        {
            dealerChatScrollbarPosition = maxScrollbarPosition;
        }
        int playerMessages = SYNETORGlobals.UpdatePlayerChat(playerChat[roundID]);
        if (playerMessages > 0)
        {
            newMessages += playerMessages;
            playerChatScrollbarPosition = maxScrollbarPosition;
        }

        // The callback runs per community card. A card is only turned when the server reports it
        // flipped and flippedCards does not yet show it. Its material offset is set to the card's
        // face before ShowCard takes index + 1.
        SYNETORGlobals.UpdateRiver(delegate (int index, bool isFlipped, int cardID)
        {
            if (isFlipped && !flippedCards[index])
            {
                cardObjects[index].GetComponent<Renderer>().materials[0].SetTextureOffset("_MainTex", GetCardTextureOffset(cardID));
                ShowCard(index + 1);
            }
        });

        // A spectator is never counted as in the round, so turns, call amounts and auto-actions
        // never apply to them.
        bool inRound = !spectator && SYNETORGlobals.IsPlayerInRound(true);

        SYNETORGlobals.CheckIfRoundStateChanged(delegate
        {
            IList<PokerPot> pots = SYNETORGlobals.GetCurrentRoundPots();
            // The conclusion starts only once pots exist and neither conclusion animation is
            // running. Repeated state changes during the animation do nothing.
            if (pots == null || pots.Count == 0 || isAnimatingPreConclusion || isAnimatingConclusion)
            {
                return;
            }
            playerPotsCount = pots.Count;
            isAnimatingPreConclusion = true;
            // The player's two known hole card IDs are stored as the last hand. Before a peek they
            // are still -1, as StartRound set them.
            string lastHand = ETPGMenuBar.Create().StoreLastHand(card1ID, card2ID);
            if (SYNETORGlobals.Debugging)
            {
                Debug.Log(lastHand);
            }

            // Offer to show the cards that the table has not seen.
            RoundTexasHoldemPlayer self = inRound ? SYNETORGlobals.GetCurrentRoundPlayers()[GetSelfID()] : null;
            // The offer appears once per round, since StartRound clears triggeredShowCardsOverlay.
            // It needs a seated player whose cards the server has not revealed, showing enabled,
            // and no other overlay open.
            if (self != null && (self.Cards == null || self.Cards.Count == 0) && SYNETORGlobals.GetShowCardsEnabled()
                && !triggeredShowCardsOverlay && !overlayOpen)
            {
                triggeredShowCardsOverlay = true;
                overlayOpen = true;
                overlayType = ActionType.SHOWCARDS;
                // Starting at zero alpha lets the overlay fade in from its center point.
                overlayAlpha = 0f;
                originPoint = GetOverlayCenter();
            }
        });

        // SendAction blocks the turn and saves the last action index. The block is lifted once
        // WasLastPlayerMyself answers false for that index. Until then isYourTurn stays false, so
        // no second action is sent for the same turn.
        if (forceNotYourTurn && !SYNETORGlobals.WasLastPlayerMyself(forceNotYourTurnIndex))
        {
            forceNotYourTurn = false;
        }
        bool hasCurrentPlayer = SYNETORGlobals.GetCurrentRoundHasCurrentPlayer();
        isYourTurn = inRound && !forceNotYourTurn && hasCurrentPlayer && SYNETORGlobals.IsCurrentRoundBetting()
            && SYNETORGlobals.GetCurrentPlayerIndex() == SYNETORGlobals.GetPlayerIndex();
        // Seconds left to act, floored at 0. A timeout 15 s ahead shows 15; a timeout already
        // passed shows 0, never a negative.
        timerSeconds = hasCurrentPlayer
            ? Mathf.Max(0f, (float)(SYNETORGlobals.GetCurrentPlayerTimeout() - SYNETORGlobals.GetServerTime()).TotalSeconds)
            : 0f;
        if (inRound)
        {
            // The call is what is still missing to match the current bet, capped at the chips
            // held. With a bet of 400, 100 already in this turn and 250 chips: min(300, 250) =
            // 250.
            callAmount = Mathf.Min(SYNETORGlobals.GetCurrentBet() - SYNETORGlobals.GetPlayerTurnBets(), SYNETORGlobals.GetPlayerChips());
        }

        // Only the frame where the turn begins resets the action flag and the glow timer, and
        // plays the alert. lastYourTurn stops a replay on the following frames.
        if (isYourTurn && !lastYourTurn)
        {
            tookAction = false;
            timerChipGlowTime = 0f;
            pokerSounds.alertSource.Play();
        }
        lastYourTurn = isYourTurn;

        // A pre-selected action plays as soon as the turn comes.
        if (isYourTurn && checkedAction == ActionType.CHECKFOLD)
        {
            // Check-fold checks when nothing is owed and folds otherwise. SendAction clears
            // checkedAction and blocks the turn, so this fires once.
            SendAction(callAmount == 0 ? ActionType.CHECK : ActionType.FOLD, 0);
        }
        else if (isYourTurn && checkedAction == ActionType.CALLANY)
        {
            SendAction(ActionType.CALL, callAmount);
        }

        // A turn-action confirmation closes when the turn is over; the test uses the enum range
        // CHECK to FOLD. Pre-selected actions are excluded because they are meant for turns still
        // to come.
        if (!isYourTurn && overlayOpen && overlayType >= ActionType.CHECK && overlayType <= ActionType.FOLD
            && overlayType != ActionType.CHECKFOLD && overlayType != ActionType.CALLANY)
        {
            overlayOpen = false;
        }

        // Asks for the hole cards at most once per round. This needs the player seated and
        // peeking, the cards still unknown (card1ID -1), and the server reporting that peeking is
        // safe.
        if (inRound && peeking && card1ID == -1 && !peekRequested && SYNETORGlobals.HasPokerTable() && SYNETORGlobals.IsSafeToPeekAtCards())
        {
            peekRequested = true;
            SYNETORGlobals.PeekCards(PeekDelegate);
        }
    }

    /// <summary>
    /// Clears everything tied to one round, so nothing from the last round's turn, peek,
    /// pre-selection or conclusion carries into the next.
    /// </summary>
    private void StartRound(string roundID)
    {
        lastCardPeekRoundID = roundID;
        // The chat lists are made once per round ID and kept. dealerChatIDs keeps the order in
        // which rounds started, and the text window shows all rounds in that order.
        if (!dealerChat.ContainsKey(roundID))
        {
            dealerChatIDs.Add(roundID);
            dealerChat.Add(roundID, new List<DealerMessage>());
            playerChat.Add(roundID, new List<DealerMessage>());
        }
        card1ID = -1;
        card2ID = -1;
        peekRequested = false;
        // Cards start face up unless the player enabled auto-hide. With auto-hide they stay down
        // until the player clicks them.
        peeking = !SYNETORGlobals.GetAutoHideCardsEnabled();
        forceNotYourTurn = false;
        checkedAction = ActionType.NONE;
        triggeredShowCardsOverlay = false;
        flippedYourCards = false;
        isAnimatingPreConclusion = false;
        isAnimatingConclusion = false;
        doneAnimatingConclusion = false;
        // A show-cards offer left from the last round is closed. Any other overlay is left as it
        // is.
        if (overlayType == ActionType.SHOWCARDS)
        {
            overlayOpen = false;
        }
        HideCards();
    }

    /// <summary>
    /// Returns the first waiting state that holds, checked from tournament to table to hand. NONE
    /// means the game can be shown. A spectator skips the registration, start and redistribution
    /// checks, and needs only a table and a round.
    /// </summary>
    private ActionType GetWaitingType(bool spectator)
    {
        if (!SYNETORGlobals.HasTournament())
        {
            return ActionType.CONNECTING;
        }
        if (!spectator)
        {
            if (SYNETORGlobals.IsTournamentRegistering())
            {
                return ActionType.REGISTERING;
            }
            if (!SYNETORGlobals.IsTournamentWaiting())
            {
                return ActionType.WAITINGFORTOURNAMENT;
            }
            if (SYNETORGlobals.IsTournamentRedistributing())
            {
                return ActionType.REDISTRIBUTING;
            }
        }
        if (!SYNETORGlobals.HasPokerTable())
        {
            return ActionType.WAITINGFORTABLE;
        }
        if (!SYNETORGlobals.HasCurrentRound() || (!spectator && !SYNETORGlobals.IsPlayerInRound()))
        {
            return ActionType.WAITINGFORHAND;
        }
        return ActionType.NONE;
    }

    /// <summary>
    /// Walks the round's players and returns the first one the globals recognise as the local
    /// player, or null when the player is not seated in this round.
    /// </summary>
    private InstanceID<IPlayer> GetSelfID()
    {
        foreach (InstanceID<IPlayer> playerID in SYNETORGlobals.GetCurrentRoundPlayers().Keys)
        {
            if (SYNETORGlobals.IsMyself(playerID))
            {
                return playerID;
            }
        }
        return null;
    }

    /// <summary>
    /// Sends the action to the round: a fold, or the chips put in now (0 checks).
    /// </summary>
    private void SendAction(ActionType action, int amount)
    {
        // FOLDBUTCANCHECK also folds; its separate type only picks the confirmation text. Every
        // other action is sent as a bet of the given amount, and all-in gets its own sound.
        if (action == ActionType.FOLD || action == ActionType.FOLDBUTCANCHECK)
        {
            SYNETORGlobals.Fold(FoldDelegate);
            pokerSounds.foldSource.Play();
        }
        else
        {
            SYNETORGlobals.Bet(amount, BetDelegate);
            (action == ActionType.ALLIN ? pokerSounds.allInSource : pokerSounds.betChipsSource).Play();
        }
        // The turn is blocked right after sending, and the action index is saved so UpdateGame can
        // tell when the server has moved on. A pending pre-selection is dropped.
        forceNotYourTurn = true;
        forceNotYourTurnIndex = SYNETORGlobals.GetCurrentRoundLastActionIndex();
        checkedAction = ActionType.NONE;
    }

    /// <summary>
    /// Table coordinates are scaled, then offset by the fitted rectangle. With x=100, y=0 and scale
    /// 0.5, the point (960, 430) maps to (580, 215).
    /// </summary>
    private Vector2 ToScreen(Rect fitGUIRect, Vector2 tablePoint)
    {
        return new Vector2(fitGUIRect.x + tablePoint.x * scaleFactor, fitGUIRect.y + tablePoint.y * scaleFactor);
    }

    /// <summary>
    /// Maps the last action to its sticker. Any other action gets null, which DrawTable passes on
    /// to DrawSeat and DrawSticker.
    /// </summary>
    private Texture2D GetSticker(RoundPokerPlayerActionType action)
    {
        switch (action)
        {
            case RoundPokerPlayerActionType.Fold:
                return foldSticker;
            case RoundPokerPlayerActionType.Check:
                return checkSticker;
            case RoundPokerPlayerActionType.Call:
                return callSticker;
            case RoundPokerPlayerActionType.Bet:
                return betSticker;
            case RoundPokerPlayerActionType.Raise:
                return raiseSticker;
            case RoundPokerPlayerActionType.AllIn:
                return allInSticker;
            case RoundPokerPlayerActionType.WINNER:
                return winnerSticker;
            default:
                return null;
        }
    }

    /// <summary>
    /// Draws the seats around the table from the player's own seat, the bets in front of them,
    /// the pot and the blinds; at the end of a round the pots go to their winners.
    /// </summary>
    private void DrawTable(Rect fitGUIRect)
    {
        // Chip sizes come from the second chip background and are used for the spacing of every
        // stack and pot label.
        float chipWidth = chipBGs[1].width * scaleFactor;
        float chipHeight = chipBGs[1].height * scaleFactor;
        Vector2 center = ToScreen(fitGUIRect, new Vector2(960f, 430f));
        Vector2 potPoint = ToScreen(fitGUIRect, new Vector2(960f, 560f));

        Texture2D logo = pokerSkins.GetLogo();
        if (logo != null)
        {
            // The logo's bottom edge rests on the table center, so the blinds label below it does
            // not overlap.
            GUI.DrawTexture(new Rect(center.x - logo.width * scaleFactor / 2f, center.y - logo.height * scaleFactor, logo.width * scaleFactor, logo.height * scaleFactor), logo);
        }

        if (!SYNETORGlobals.HasTournament() || !SYNETORGlobals.HasCurrentRound())
        {
            return;
        }

        int ante = SYNETORGlobals.GetTournamentCurrentAnte();
        // Reads like "Blinds 50/100". " Ante 10" is added only when the ante is above 0.
        DisplayLabel(center.x, center.y + 10f * scaleFactor, PosTranslator.GetValue(translatorPrefix + "Blinds") + " "
            + AddCommas(SYNETORGlobals.GetTournamentCurrentSmallBlind()) + "/" + AddCommas(SYNETORGlobals.GetTournamentCurrentBigBlind())
            + (ante > 0 ? " " + PosTranslator.GetValue(translatorPrefix + "Ante") + " " + AddCommas(ante) : string.Empty),
            Color.white, 24f, TextAnchor.UpperCenter, true, false, false, 0f, false, false, true);

        IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> players = SYNETORGlobals.GetCurrentRoundPlayers();
        IList<PokerPot> pots = SYNETORGlobals.GetCurrentRoundPots() ?? new List<PokerPot>();
        // At most 10 seats have layouts. Players whose index is 10 or more are not drawn, but
        // their bets still count toward the pot.
        int count = Mathf.Min(players.Count, 10);
        // The rotation is centred on the local player's index. A spectator, or a player out of the
        // round, rotates from index 0.
        int selfIndex = !SYNETORGlobals.IsSpectatorMode() && SYNETORGlobals.IsPlayerInRound() ? SYNETORGlobals.GetPlayerIndex() : 0;
        int currentIndex = SYNETORGlobals.GetCurrentRoundHasCurrentPlayer() ? SYNETORGlobals.GetCurrentPlayerIndex() : -1;
        // The stack slide progress is divided by the slide time, floored at 0.01 so a zero time
        // cannot divide by zero, then shaped by the curve.
        float slide = pokerAnims.stackSlideCurve.Evaluate(stackSlide / Mathf.Max(pokerAnims.GetActualStackSlideTime(), 0.01f));
        Dictionary<InstanceID<IPlayer>, Vector2> seats = new Dictionary<InstanceID<IPlayer>, Vector2>();
        // Sum of chips from earlier betting turns: Bets minus TurnBets over every player. Before
        // the pots exist, this is what the centre pile shows.
        int collected = 0;

        // The player's own seat comes last, on top of the others.
        foreach (KeyValuePair<InstanceID<IPlayer>, RoundTexasHoldemPlayer> entry in players.OrderBy(p => SYNETORGlobals.IsMyself(p.Key)))
        {
            RoundTexasHoldemPlayer player = entry.Value;
            collected += player.Bets - player.TurnBets;
            if (player.Index >= count)
            {
                continue;
            }
            // The rotation puts the local player at layout slot 0. With 6 players and self at
            // index 4, player 1 takes slot (1 - 4 + 6) % 6 = 3.
            int placement = playerLayouts[count][(player.Index - selfIndex + count) % count];
            Vector2 seat = ToScreen(fitGUIRect, playerPlacements[placement]);
            seats[entry.Key] = seat;

            bool isSelf = SYNETORGlobals.IsMyself(entry.Key);
            int cardA = -1;
            int cardB = -1;
            // Cards the server has revealed come first. The player's own peeked cards show only
            // while peeking and once they are known.
            if (player.Cards != null && player.Cards.Count == 2)
            {
                cardA = player.Cards[0].ID;
                cardB = player.Cards[1].ID;
            }
            else if (isSelf && peeking && card1ID >= 0)
            {
                cardA = card1ID;
                cardB = card2ID;
            }
            // A folded player's cards are hidden unless their faces are known.
            bool hasCards = player.Status != RoundPokerPlayerStatus.Folded || cardA >= 0;

            // The last action's sticker is replaced by the winner sticker when the player is among
            // any pot's winners.
            Texture2D sticker = player.LastActionIndex >= 0 ? GetSticker(SYNETORGlobals.GetRoundActionEntry(player).Action) : null;
            foreach (PokerPot pot in pots)
            {
                if (pot.Winners != null && pot.Winners.Contains(entry.Key))
                {
                    sticker = winnerSticker;
                }
            }

            Rect cardsRect = DrawSeat(seat, playerAnchors[placement], SYNETORGlobals.GetUsername(entry.Key),
                AvatarManager.GetSafeAvatarName(entry.Key), AvatarManager.ConvertToColor(AvatarManager.GetSafeAvatarColor(entry.Key)),
                player.Chips, player.Index == currentIndex, SYNETORGlobals.IsDealer(player), sticker, hasCards, cardA, cardB);

            // Clicking one's own cards turns them face up or face down.
            if (isSelf && hasCards && InterpretButton(cardsRect, false, false))
            {
                peeking = !peeking;
            }

            if (player.TurnBets > 0 && pots.Count == 0 || isAnimatingPreConclusion)
            {
                // A bet sits 45% of the way from the seat to the center, then slides toward the
                // pot point as slide goes from 0 to 1.
                Vector2 bet = Vector2.Lerp(Vector2.Lerp(seat, center, 0.45f), potPoint, slide);
                DrawStacks(player.TurnBets, bet.x, bet.y, chipWidth, chipHeight, false);
                if (player.TurnBets > 0)
                {
                    DisplayLabel(bet.x + chipWidth, bet.y - GetChipStacksHeight(player.TurnBets, chipHeight), AddCommas(player.TurnBets),
                        Color.white, 20f, TextAnchor.LowerCenter, true, false, false, 0f, true, false, true);
                }
            }
        }

        // Before the pots exist, and during the pre-conclusion slide, only one pile of the
        // collected chips is drawn. The per-pot drawing below waits for the conclusion.
        if (pots.Count == 0 || isAnimatingPreConclusion)
        {
            if (collected > 0)
            {
                DrawStacks(collected, potPoint.x - chipWidth, potPoint.y, chipWidth, chipHeight, true);
                DisplayLabel(potPoint.x, potPoint.y + 10f * scaleFactor, PosTranslator.GetValue(translatorPrefix + "Pot") + " " + AddCommas(collected),
                    Color.white, 24f, TextAnchor.UpperCenter, true, false, false, 0f, true, false, true);
            }
            return;
        }

        for (int i = 0; i < pots.Count; i++)
        {
            PokerPot pot = pots[i];
            // Pots are spread four chip widths apart around the pot point. With 3 pots the offsets
            // are -4, 0 and +4 chip widths.
            Vector2 potStart = potPoint + new Vector2((i - (pots.Count - 1) / 2f) * 4f * chipWidth, 0f);
            // A pot slides to its first winner's seat. With no winner, or a winner not drawn on
            // this screen, it stays where it starts.
            Vector2 winner = pot.Winners != null && pot.Winners.Count > 0 && seats.ContainsKey(pot.Winners[0]) ? seats[pot.Winners[0]] : potStart;
            // Each pot's elapsed slide time is divided by the server's pot slide time.
            // Vector2.Lerp clamps the fraction, so a pot stops at its winner.
            float potSlide = isAnimatingConclusion && i < potSlides.Count ? potSlides[i] / Mathf.Max(pokerAnims.potSlideServerTime, 0.01f) : 0f;
            Vector2 at = Vector2.Lerp(potStart, winner, potSlide);
            DrawStacks(pot.Amount, at.x - chipWidth, at.y, chipWidth, chipHeight, true);
            DisplayLabel(at.x, at.y + 10f * scaleFactor, AddCommas(pot.Amount)
                + (pot.HandType != HandType.Unknown ? " " + PrintHandType(pot.HandType) : string.Empty),
                Color.yellow, 24f, TextAnchor.UpperCenter, true, false, false, 0f, true, false, true);
        }
    }

    /// <summary>
    /// The graphics demo: seats for the test players, with the demo sticker.
    /// </summary>
    private void DrawDemoTable(Rect fitGUIRect)
    {
        // The demo clamps the player count to 1..10, uses the layouts without rotation, and marks
        // the first seat as both active and dealer.
        int count = Mathf.Clamp(testTotalPlayers, 1, 10);
        for (int i = 0; i < count; i++)
        {
            int placement = playerLayouts[count][i];
            DrawSeat(ToScreen(fitGUIRect, playerPlacements[placement]), playerAnchors[placement], "TestUser" + (i + 1), null, Color.white,
                5000, i == 0, i == 0, guiDemoSticker, true, -1, -1);
        }
    }

    /// <summary>
    /// Draws one seat from its corner on the table: the cards, the avatar, the name, the chips,
    /// the dealer button, the turn timer and the sticker of the last action. Answers where the
    /// cards lie.
    /// </summary>
    private Rect DrawSeat(Vector2 point, TextAnchor anchor, string username, string avatarName, Color avatarColor, int chipCount,
        bool isActive, bool isDealer, Texture2D sticker, bool hasCards, int cardA, int cardB)
    {
        // The anchor says which corner of the seat the layout point is. Right anchors put the
        // point on the seat's right edge, lower anchors on its bottom edge.
        float width = usernameBG.width * scaleFactor;
        float height = 150f * scaleFactor;
        bool right = anchor == TextAnchor.UpperRight || anchor == TextAnchor.LowerRight;
        bool lower = anchor == TextAnchor.LowerLeft || anchor == TextAnchor.LowerRight;
        Rect seatRect = new Rect(right ? point.x - width : point.x, lower ? point.y - height : point.y, width, height);

        float cardWidth = 60f * scaleFactor;
        float cardHeight = 88f * scaleFactor;
        // Two cards side by side with a 4-unit gap, at the seat's top left. The avatar is a square
        // as tall as a card at the top right.
        Rect cardsRect = new Rect(seatRect.x, seatRect.y, cardWidth * 2f + 4f * scaleFactor, cardHeight);
        if (hasCards)
        {
            DrawCard(new Rect(cardsRect.x, cardsRect.y, cardWidth, cardHeight), cardA);
            DrawCard(new Rect(cardsRect.xMax - cardWidth, cardsRect.y, cardWidth, cardHeight), cardB);
        }
        if (avatarName != null)
        {
            AvatarManager.DrawAvatar(new Rect(seatRect.xMax - cardHeight, seatRect.y, cardHeight, cardHeight), avatarName, avatarColor);
        }

        Rect nameRect = new Rect(seatRect.x, cardsRect.yMax + 2f * scaleFactor, width, usernameBG.height * scaleFactor);
        GUI.DrawTexture(nameRect, isActive ? usernameActiveBG : usernameBG);
        DisplayLabel(nameRect.center.x, nameRect.center.y, username, Color.white, 24f, TextAnchor.MiddleCenter, true, true, false, 0f, false, false, true);
        DisplayLabel(nameRect.center.x, nameRect.yMax, AddCommas(chipCount), Color.yellow, 22f, TextAnchor.UpperCenter, true, false, false, 0f, false, false, true);

        float side = dealerButton.width * scaleFactor;
        if (isDealer)
        {
            // The dealer button sits beside the name, to the left of right-anchored seats and to
            // the right of the others.
            GUI.DrawTexture(new Rect(right ? seatRect.x - side - 5f * scaleFactor : seatRect.xMax + 5f * scaleFactor, nameRect.y, side, side), dealerButton);
        }

        // The timer chip is drawn on the active seat only when playing on a server, so the demo
        // table shows none.
        if (isActive && SYNETORGlobals.IsUsingServer())
        {
            float timerSide = timerChip.width * scaleFactor;
            Rect timerRect = new Rect(right ? seatRect.x - timerSide - 5f * scaleFactor : seatRect.xMax + 5f * scaleFactor, nameRect.yMax, timerSide, timerSide);
            GUI.DrawTexture(timerRect, timerChip);
            // isYourTurn is global, so the glow appears on the active seat only when the active
            // player is the local player.
            if (isYourTurn)
            {
                FadeOut(pokerAnims.timerChipCurve.Evaluate(timerChipGlowTime / Mathf.Max(pokerAnims.timerChipTime, 0.01f)));
                GUI.DrawTexture(timerRect, timerChipGlow);
                FadeIn();
            }
            // Rounded up: 0.2 seconds left still shows 1, and 0 appears only when no time remains.
            DisplayLabel(timerRect.center.x, timerRect.center.y, Mathf.CeilToInt(timerSeconds).ToString(), Color.white, 26f,
                TextAnchor.MiddleCenter, true, true, false, 0f, false, false, true);
        }

        DrawSticker(1f, new Rect(nameRect.center.x - 75f * scaleFactor, nameRect.y - 75f * scaleFactor, 150f * scaleFactor, 75f * scaleFactor), sticker);
        // The card rectangle is returned even when no cards were drawn. DrawTable checks hasCards
        // before using it for clicks.
        return cardsRect;
    }

    /// <summary>
    /// The buttons of the player's turn, the pre-selected actions while others play, or for a
    /// spectator the switch-table button.
    /// </summary>
    private void DrawActionButtons(Rect fitGUIRect)
    {
        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;
        float y = fitGUIRect.yMax - buttonHeight - 20f * scaleFactor;
        Rect[] slots = new Rect[4];
        for (int i = 0; i < 4; i++)
        {
            // Four slots run right to left from the GUI's right edge, each one button width plus
            // 10 units apart. Slot 3 is the rightmost.
            slots[i] = new Rect(fitGUIRect.xMax - (4 - i) * (buttonWidth + 10f * scaleFactor) - 10f * scaleFactor, y, buttonWidth, buttonHeight);
        }

        if (SYNETORGlobals.IsSpectatorMode())
        {
            DrawSwitchTableButton(slots[3]);
            return;
        }
        // Buttons are hidden while an overlay is open, during a fade, and whenever the player is
        // not seated in a round.
        if (overlayOpen || isFading || !SYNETORGlobals.HasCurrentRound() || !SYNETORGlobals.IsPlayerInRound(true))
        {
            return;
        }

        if (isYourTurn)
        {
            int chipCount = SYNETORGlobals.GetPlayerChips();
            // When nothing is owed, the fold button becomes FOLDBUTCANCHECK, so its overlay asks a
            // different confirmation.
            DrawActionButton(slots[0], callAmount == 0 ? ActionType.FOLDBUTCANCHECK : ActionType.FOLD, true, false);
            // When the call would take every chip, no call button is drawn and all-in is the only
            // way to match.
            if (callAmount < chipCount)
            {
                DrawActionButton(slots[1], callAmount == 0 ? ActionType.CHECK : ActionType.CALL, true, false);
            }
            // Bet is offered when no bet stands yet, raise otherwise. The third argument is true
            // only when the bet range is not empty.
            DrawActionButton(slots[2], SYNETORGlobals.GetCurrentBet() == 0 ? ActionType.BET : ActionType.RAISE,
                SYNETORGlobals.GetMinimumBet() < SYNETORGlobals.GetMaximumBet(), false);
            DrawActionButton(slots[3], ActionType.ALLIN, true, false);
        }
        else if (SYNETORGlobals.IsCurrentRoundBetting() && SYNETORGlobals.IsPlayerBetting())
        {
            DrawActionButton(slots[2], ActionType.CHECKFOLD, true, true);
            DrawActionButton(slots[3], ActionType.CALLANY, true, true);
        }
    }

    /// <summary>
    /// The open overlay: the sit-out window, a waiting window, or the confirmation of an action.
    /// </summary>
    private void DrawOverlay(Rect fitGUIRect)
    {
        // The sit-out window replaces any other overlay until the player sits back in.
        if (SYNETORGlobals.IsUsingServer() && !SYNETORGlobals.IsSpectatorMode() && SYNETORGlobals.HasPlayer() && SYNETORGlobals.GetSitOut())
        {
            if (DrawInfoWindow("SittingOut", true, "SitIn"))
            {
                SYNETORGlobals.SetSitOut(false, GenericSetDelegate);
            }
            return;
        }
        if (!overlayOpen)
        {
            return;
        }

        switch (overlayType)
        {
            case ActionType.REGISTERING:
            case ActionType.WAITINGFORTOURNAMENT:
                DrawWaitingScreen(fitGUIRect);
                break;
            case ActionType.CONNECTING:
            case ActionType.WAITINGFORCONFIRMS:
            case ActionType.WAITINGFORTABLE:
            case ActionType.WAITINGFORHAND:
            case ActionType.REDISTRIBUTING:
                // The enum name is the text key of the waiting window.
                DrawInfoWindow(overlayType.ToString(), false);
                break;
            case ActionType.FOLD:
                if (DrawConfirmationWindow("ConfirmFold", true))
                {
                    SendAction(ActionType.FOLD, 0);
                }
                break;
            case ActionType.FOLDBUTCANCHECK:
                if (DrawConfirmationWindow("ConfirmFoldButCanCheck", false))
                {
                    SendAction(ActionType.FOLD, 0);
                }
                break;
            case ActionType.CHECK:
                if (DrawConfirmationWindow("ConfirmCheck", true))
                {
                    SendAction(ActionType.CHECK, 0);
                }
                break;
            case ActionType.CALL:
                if (DrawConfirmationWindow(PosTranslator.GetValue(translatorPrefix + "ConfirmCall") + " " + AddCommas(callAmount) + "?", true))
                {
                    SendAction(ActionType.CALL, callAmount);
                }
                break;
            case ActionType.ALLIN:
                // All-in sends the maximum bet as the amount, and the confirmation shows that
                // amount.
                int allIn = SYNETORGlobals.GetMaximumBet();
                if (DrawConfirmationWindow(PosTranslator.GetValue(translatorPrefix + "ConfirmAllIn") + " " + AddCommas(allIn) + "?", true))
                {
                    SendAction(ActionType.ALLIN, allIn);
                }
                break;
            case ActionType.BET:
            case ActionType.RAISE:
                // The slider is drawn before the confirmation so it shows the amount being
                // confirmed. The overlay type, BET or RAISE, reaches SendAction and goes out as a
                // bet.
                int amount = DrawBetSlider();
                if (DrawConfirmationWindow(PosTranslator.GetValue(translatorPrefix + (overlayType == ActionType.BET ? "Bet" : "Raise")) + " " + AddCommas(amount) + "?", false))
                {
                    SendAction(overlayType, amount);
                }
                break;
            case ActionType.CHECKFOLD:
            case ActionType.CALLANY:
                ActionType preselected = overlayType;
                if (DrawConfirmationWindow("Confirm" + preselected, true))
                {
                    // Confirming only records the choice. UpdateGame plays it when the turn
                    // arrives.
                    checkedAction = preselected;
                }
                break;
            case ActionType.SHOWCARDS:
                if (DrawConfirmationWindow("ShowYourCards", false))
                {
                    flippedYourCards = true;
                    FlipCards(FlipCardDelegate);
                }
                break;
            case ActionType.CONFIRMDISABLEINFO:
                DrawInfoWindow("ConfirmDisableInfo", true);
                break;
            default:
                // Any other type, such as NONE, simply closes the overlay.
                overlayOpen = false;
                break;
        }
    }

    /// <summary>
    /// The bet window above the confirmation: a slider from the minimum to the maximum bet, and
    /// buttons that step it by the big blind. Answers the chosen amount.
    /// </summary>
    private int DrawBetSlider()
    {
        int minimumBet = SYNETORGlobals.GetMinimumBet();
        int maximumBet = SYNETORGlobals.GetMaximumBet();
        // Sizes follow the overlay's fade alpha, so the window grows as the overlay fades in.
        float scale = scaleFactor * overlayAlpha;
        Vector2 origin = GetOverlayCenter();
        float width = bettingWindow.width * scale;
        float height = bettingWindow.height * scale;
        // The bet window sits directly above the confirmation window, both centred on the overlay
        // center.
        Rect windowRect = new Rect(origin.x - width / 2f, origin.y - confirmationWindow.height * scale / 2f - height, width, height);
        GUI.DrawTexture(windowRect, bettingWindow);

        float side = plusOn.width * scale;
        Rect minusRect = new Rect(windowRect.x + 20f * scale, windowRect.center.y - side / 2f, side, side);
        Rect plusRect = new Rect(windowRect.xMax - 20f * scale - side, minusRect.y, side, side);
        GUI.DrawTexture(minusRect, minusRect.Contains(mousePos) ? minusOn : minusOff);
        GUI.DrawTexture(plusRect, plusRect.Contains(mousePos) ? plusOn : plusOff);
        // Each press moves one big blind, given as a fraction of the range. With min 200, max 2200
        // and big blind 100: step = 0.05, so each press moves 100 chips. With an empty range the
        // step is 1, jumping to an end.
        float step = maximumBet > minimumBet ? (float)SYNETORGlobals.GetPokerTableBigBlind() / (maximumBet - minimumBet) : 1f;
        if (InterpretButton(minusRect, true, false))
        {
            betSlider = Mathf.Clamp01(betSlider - step);
        }
        if (InterpretButton(plusRect, true, false))
        {
            betSlider = Mathf.Clamp01(betSlider + step);
        }

        Rect sliderRect = new Rect(minusRect.xMax + 20f * scale, windowRect.center.y - bettingThumb.height * scale / 2f,
            plusRect.x - minusRect.xMax - 40f * scale, bettingThumb.height * scale);
        GUI.DrawTexture(new Rect(sliderRect.x, sliderRect.center.y - 2f * scale, sliderRect.width, 4f * scale), betSliderLine);
        betSlider = GUI.HorizontalSlider(sliderRect, betSlider, 0f, 1f);
        // The slider fraction maps onto the range and is rounded to whole chips. Using the numbers
        // above, 0.37 gives 200 + 740 = 940.
        return minimumBet + Mathf.RoundToInt((maximumBet - minimumBet) * betSlider);
    }

    /// <summary>
    /// Before the tournament plays: its name, the time to its start, its welcome and the
    /// registered players.
    /// </summary>
    private void DrawWaitingScreen(Rect fitGUIRect)
    {
        GUI.DrawTexture(fitGUIRect, waitingOverlay);
        Rect titleRect = new Rect(fitGUIRect.center.x - waitingTitle.width * scaleFactor / 2f, fitGUIRect.y + 80f * scaleFactor,
            waitingTitle.width * scaleFactor, waitingTitle.height * scaleFactor);
        GUI.DrawTexture(titleRect, waitingTitle);
        DisplayLabel(titleRect.center.x, titleRect.center.y, SYNETORGlobals.GetTournamentName(), Color.white, 36f,
            TextAnchor.MiddleCenter, true, true, false, 0f, false, false, true);

        Rect leftRect = new Rect(fitGUIRect.center.x - waitingLeft.width * scaleFactor - 20f * scaleFactor, titleRect.yMax + 20f * scaleFactor,
            waitingLeft.width * scaleFactor, waitingLeft.height * scaleFactor);
        GUI.DrawTexture(leftRect, waitingLeft);
        // Each label is placed below the previous one, using the yMax of the rectangle
        // DisplayLabel returns.
        float y = DisplayLabel(leftRect.center.x, leftRect.y + 30f * scaleFactor, overlayType.ToString(), Color.white, 26f,
            TextAnchor.UpperCenter, true, false, true, leftRect.width * 0.9f).yMax;
        TimeSpan untilStart = SYNETORGlobals.GetTournamentStartTime() - SYNETORGlobals.GetServerTime();
        // The countdown appears only while the start time is still ahead of the server time.
        if (untilStart > TimeSpan.Zero)
        {
            y = DisplayLabel(leftRect.center.x, y + 20f * scaleFactor, FormatTimeSpanPlusSeconds(untilStart), Color.yellow, 48f,
                TextAnchor.UpperCenter, true, false, false, 0f, false, false, true).yMax;
        }
        DisplayLabel(leftRect.center.x, y + 20f * scaleFactor, SYNETORGlobals.GetTournamentWelcomeMessage(), Color.white, 22f,
            TextAnchor.UpperCenter, true, false, true, leftRect.width * 0.9f, false, false, true);

        Rect rightRect = new Rect(fitGUIRect.center.x + 20f * scaleFactor, leftRect.y, waitingRightPlayers.width * scaleFactor, waitingRightPlayers.height * scaleFactor);
        GUI.DrawTexture(rightRect, waitingRightPlayers);
        y = rightRect.y + 20f * scaleFactor;
        // The callback runs once per registered player. The captured y moves down 50 units per
        // call, stacking the list.
        SYNETORGlobals.GetRegisteredPlayers(delegate (string avatarName, Color avatarColor, string playerName)
        {
            AvatarManager.DrawAvatar(new Rect(rightRect.x + 20f * scaleFactor, y, 40f * scaleFactor, 40f * scaleFactor), avatarName, avatarColor);
            DisplayLabel(rightRect.x + 70f * scaleFactor, y + 20f * scaleFactor, playerName, Color.white, 22f, TextAnchor.MiddleLeft,
                false, true, false, 0f, false, false, true);
            y += 50f * scaleFactor;
        });
    }

    /// <summary>
    /// The text window: tabs for the player chat, the status and the dealer's messages, a switch
    /// between the table's and the tournament's chat, and the line that sends a chat message.
    /// </summary>
    private void DrawTextWindow(Rect fitGUIRect)
    {
        Rect windowRect = new Rect(fitGUIRect.x + 20f * scaleFactor, fitGUIRect.yMax - (textWindow.height + 20f) * scaleFactor,
            textWindow.width * scaleFactor, textWindow.height * scaleFactor);
        // The background art is picked by the selected tab.
        GUI.DrawTexture(windowRect, textWindowType == TextWindowType.PLAYERCHAT ? textWindowPlayerChatOn
            : textWindowType == TextWindowType.STATUS ? textWindowStatusOn : textWindowDealerChatOn);

        float tabWidth = textWindowChatTab.width * scaleFactor;
        float tabHeight = textWindowChatTab.height * scaleFactor;
        for (int i = 0; i < 3; i++)
        {
            // Tab i is cast to the enum, so the three tabs follow TextWindowType's values 0 to 2.
            TextWindowType tab = (TextWindowType)i;
            Rect tabRect = new Rect(windowRect.x + i * tabWidth, windowRect.y - tabHeight, tabWidth, tabHeight);
            GUI.DrawTexture(tabRect, textWindowChatTab);
            // The unread badge on the player chat tab adds the table and the tournament counts.
            string unread = tab == TextWindowType.PLAYERCHAT && newMessages + newTChatMessages > 0 ? " (" + (newMessages + newTChatMessages) + ")" : string.Empty;
            DisplayLabel(tabRect.center.x, tabRect.center.y, PosTranslator.GetValue(translatorPrefix + tab) + unread,
                tab == textWindowType ? Color.white : Color.grey, 20f, TextAnchor.MiddleCenter, true, true, false, 0f, false, false, true);
            if (InterpretButton(tabRect, true, false))
            {
                textWindowType = tab;
            }
        }

        Rect contentRect = new Rect(windowRect.x + 15f * scaleFactor, windowRect.y + 10f * scaleFactor, windowRect.width - 30f * scaleFactor,
            windowRect.height - (textWindowType == TextWindowType.PLAYERCHAT ? 70f : 20f) * scaleFactor);
        List<KeyValuePair<string, Color>> lines = new List<KeyValuePair<string, Color>>();

        if (textWindowType == TextWindowType.STATUS)
        {
            AddStatusLines(lines);
            DrawLines(contentRect, lines, ref statusScrollbarPosition, ref statusHeight);
            return;
        }
        if (textWindowType == TextWindowType.DEALERCHAT)
        {
            foreach (string roundID in dealerChatIDs)
            {
                foreach (DealerMessage message in dealerChat[roundID])
                {
                    lines.Add(new KeyValuePair<string, Color>(message.TimeStamp + " " + message.TranslatedLine, dealerColor));
                }
            }
            DrawLines(contentRect, lines, ref dealerChatScrollbarPosition, ref dealerChatHeight);
            return;
        }

        // The tournament chat switch sits just after the third tab, and is drawn only on the
        // player chat tab.
        Rect tournamentRect = new Rect(windowRect.x + 3 * tabWidth, windowRect.y - tournamentChatOn.height * scaleFactor,
            tournamentChatOn.width * scaleFactor, tournamentChatOn.height * scaleFactor);
        GUI.DrawTexture(tournamentRect, inTournamentChat ? tournamentChatOn : tournamentChatOff);
        DisplayLabel(tournamentRect.center.x, tournamentRect.center.y, "TournamentChat", inTournamentChat ? Color.white : Color.grey, 18f,
            TextAnchor.MiddleCenter, true, true);
        if (InterpretButton(tournamentRect, true, false))
        {
            inTournamentChat = !inTournamentChat;
        }

        if (inTournamentChat)
        {
            // Showing a chat resets its own unread count on every pass while it is visible.
            newTChatMessages = 0;
            foreach (DealerMessage message in tournamentChat)
            {
                lines.Add(new KeyValuePair<string, Color>(message.TimeStamp + " " + message.Username + ": " + message.LineID, Color.white));
            }
        }
        else
        {
            newMessages = 0;
            foreach (string roundID in dealerChatIDs)
            {
                foreach (DealerMessage message in playerChat[roundID])
                {
                    lines.Add(new KeyValuePair<string, Color>(message.TimeStamp + " " + message.Username + ": " + message.LineID,
                        message.UserIndex >= 0 ? userColors[message.UserIndex % userColors.Length] : dealerColor));
                }
            }
        }
        DrawLines(contentRect, lines, ref playerChatScrollbarPosition, ref playerChatHeight);

        if (!SYNETORGlobals.IsUsingServer())
        {
            return;
        }
        Rect enterRect = new Rect(windowRect.xMax - (textWindowEnterOn.width + 15f) * scaleFactor, windowRect.yMax - (textWindowEnterOn.height + 10f) * scaleFactor,
            textWindowEnterOn.width * scaleFactor, textWindowEnterOn.height * scaleFactor);
        // Enter is read before the text area is drawn, and counts only while the control named
        // ChatInput has focus.
        bool enterKey = Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return
            && GUI.GetNameOfFocusedControl() == "ChatInput";
        GUI.DrawTexture(enterRect, textWindowEnterOn);
        DisplayLabel(enterRect.center.x, enterRect.center.y, "Send", Color.white, 18f, TextAnchor.MiddleCenter, true, true);
        if ((InterpretButton(enterRect, true, false) || enterKey) && currentChatInput.Trim().Length > 0)
        {
            if (inTournamentChat)
            {
                SYNETORGlobals.TournamentChat(currentChatInput, GenericCallDelegate);
            }
            else if (SYNETORGlobals.HasCurrentRound())
            {
                // Round chat needs a current round. Without one the message is dropped, but the
                // input is still cleared below.
                SYNETORGlobals.RoundChat(currentChatInput, GenericCallDelegate);
            }
            currentChatInput = string.Empty;
        }
        currentChatInput = DrawTextArea(new Rect(contentRect.x, enterRect.y, enterRect.x - contentRect.x - 10f * scaleFactor, enterRect.height), currentChatInput);
        // Text typed past chatCharLimit is cut off after the text area returns, so the field never
        // keeps more than the limit.
        if (currentChatInput.Length > chatCharLimit)
        {
            currentChatInput = currentChatInput.Substring(0, chatCharLimit);
        }
    }

    private void AddStatusLines(List<KeyValuePair<string, Color>> lines)
    {
        // Without a server or a tournament, the status tab stays empty.
        if (!SYNETORGlobals.IsUsingServer() || !SYNETORGlobals.HasTournament())
        {
            return;
        }
        lines.Add(new KeyValuePair<string, Color>(SYNETORGlobals.GetTournamentName(), Color.white));
        if (!SYNETORGlobals.IsSpectatorMode())
        {
            lines.Add(new KeyValuePair<string, Color>(PosTranslator.GetValue(translatorPrefix + "Rank") + " " + SYNETORGlobals.GetTournamentSelfRank()
                + " / " + SYNETORGlobals.GetTotalRegisteredPlayers(), Color.white));
        }
        lines.Add(new KeyValuePair<string, Color>(PosTranslator.GetValue(translatorPrefix + "Blinds") + " " + AddCommas(SYNETORGlobals.GetTournamentCurrentSmallBlind())
            + "/" + AddCommas(SYNETORGlobals.GetTournamentCurrentBigBlind()), Color.white));
        TimeSpan nextRaise = SYNETORGlobals.GetTournamentNextBlindRaise() - SYNETORGlobals.GetTournamentTime();
        // The next-blinds line appears only while the next raise is still ahead of the tournament
        // clock.
        if (nextRaise > TimeSpan.Zero)
        {
            lines.Add(new KeyValuePair<string, Color>(PosTranslator.GetValue(translatorPrefix + "NextBlinds") + " " + FormatTimeSpanPlusSeconds(nextRaise)
                + ": " + AddCommas(SYNETORGlobals.GetTournamentNextSmallBlind()) + "/" + AddCommas(SYNETORGlobals.GetTournamentNextBigBlind()), Color.white));
        }
        lines.Add(new KeyValuePair<string, Color>(PosTranslator.GetValue(translatorPrefix + "AverageChips") + " " + AddCommas(SYNETORGlobals.GetTournamentAverageChips()), Color.white));
    }

    private void DrawLines(Rect area, List<KeyValuePair<string, Color>> lines, ref Vector2 scrollPosition, ref float contentHeight)
    {
        // The content height is the one measured on the previous pass, since line heights are
        // known only after drawing. The view is never shorter than the area, and 20 units are left
        // for the scrollbar.
        Rect viewRect = new Rect(0f, 0f, area.width - 20f * scaleFactor, Mathf.Max(area.height, contentHeight));
        // Input scrolling is applied before BeginScrollView, so the scroll view draws with the
        // updated position.
        scrollPosition = PosGuiLayers.ScrollFromInput(area, scrollPosition, viewRect.height);
        scrollPosition = GUI.BeginScrollView(area, scrollPosition, viewRect);
        float y = 0f;
        foreach (KeyValuePair<string, Color> line in lines)
        {
            // Lines wrap at the view width, and each one starts at the bottom of the one before.
            y = DisplayLabel(0f, y, line.Key, line.Value, 20f, TextAnchor.UpperLeft, false, false, true, viewRect.width, false, false, true).yMax;
        }
        GUI.EndScrollView();
        contentHeight = y;
    }
}
