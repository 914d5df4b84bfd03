public partial class ETPGGameScreen : UnityEngine.MonoBehaviour {

    /// <summary>
    /// Auto-play acts only when all three hold: the auto-play setting is on, the game runs against
    /// the server, and the menu bar reports no open overlay. DrawActionButton and
    /// DrawConfirmationWindow both check this first.
    /// </summary>
    private bool ShouldAutoPlay() {
        return SYNETORGlobals.GetAutoPlay()
            && SYNETORGlobals.IsUsingServer()
            && !ETPGMenuBar.Create().IsOverlayOpen();
    }

    public void ForceTableUpdate() {
        forceTableUpdate = true;
    }

    // Returns the current width:height ratio of the screen
    private float GetScreenRatio() {
        // Both sides are cast to float so the division is not integer division. For example,
        // 1920x1080 gives 1.777..., and a height of zero gives Infinity.
        return (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
    }

    private string FormatTimeSpan(System.TimeSpan timeSpan) {
        // The span's ticks become a DateTime counted from the start of year 1, so "HH:mm" prints
        // the span as a 24-hour clock reading. For example, 1h30m gives "01:30", while 25h gives
        // "01:00" because whole days are dropped. A negative span makes the DateTime constructor
        // throw ArgumentOutOfRangeException.
        System.DateTime formattedDate = new System.DateTime(timeSpan.Ticks);
        return formattedDate.ToString("HH:mm");
    }

    private string FormatTimeSpanPlusSeconds(System.TimeSpan timeSpan) {
        // This uses the same tick conversion as FormatTimeSpan with seconds added, so 90 seconds
        // gives "00:01:30". The same day wrap and negative-span exception apply.
        System.DateTime formattedDate = new System.DateTime(timeSpan.Ticks);
        return formattedDate.ToString("HH:mm:ss");
    }

    private void DrawSticker(float stickerAlpha, UnityEngine.Rect stickerRect, UnityEngine.Texture2D sticker) {
        if (sticker == null) {
            return;
        }
        // FadeOut saves the current GUI.color and FadeIn restores it, so the pair must stay around
        // the draw. A null sticker returns before either runs, which leaves the color untouched.
        FadeOut(stickerAlpha);
        UnityEngine.GUI.DrawTexture(stickerRect, sticker);
        FadeIn();
    }

    // Returns the seconds between the two given DateTimes in a float
    private float GetSeconds(System.DateTime time1, System.DateTime time2) {
        // The result is signed and is positive only when time2 is later than time1. For example,
        // 10:00:00 to 10:00:02.5 gives 2.5, and the reverse order gives -2.5.
        return (float)time2.Subtract(time1).TotalSeconds;
    }

    // Returns a DateTime in a string format
    private string GetDateString(System.DateTime dateTime) {
        // In a .NET custom format the '/' is replaced by the current culture's date separator, so
        // the output can differ between machines. HH is the 24-hour hour.
        return dateTime.ToString("MM/dd/yy HH:mm");
    }

    /// <summary>
    /// The lookup key is translatorPrefix followed by the enum member's name. Enum.GetName returns
    /// null for a value that is not a defined member, and then the key is translatorPrefix alone.
    /// The looked-up text is upper-cased with the current culture.
    /// </summary>
    public string PrintHandType(SYNETOR.Cards2.Poker.HandType handType) {
        return PosTranslator.GetValue(translatorPrefix
            + System.Enum.GetName(typeof(SYNETOR.Cards2.Poker.HandType), handType)).ToUpper();
    }

    // An InfoWindow is just an OK window. It has no yes or no option
    private bool DrawInfoWindow(string prompt, bool canDismiss, string okText = "OK") {
        // The center of the popup will be the center of the window
        UnityEngine.Vector2 origin = GetOverlayCenter();
        // Each call draws one pass of the popup and returns true only on the pass where OK is
        // clicked. Multiplying scaleFactor by overlayAlpha makes the window and button grow from
        // nothing as the overlay opens; scaleFactor 1 with overlayAlpha 0.4 draws at 40% size.
        // Every return must put tmpScaleFactor back, or the shrunken scale would carry into
        // everything drawn after this call and compound on the next pass.
        float tmpScaleFactor = scaleFactor; // so we can modify it for the alpha
        scaleFactor *= overlayAlpha;
        // Calculate the dimensions of the confirmation window using the scale factor
        float popupWidth = confirmationWindow.width * scaleFactor;
        float popupHeight = confirmationWindow.height * scaleFactor;
        UnityEngine.Rect popupRect = new UnityEngine.Rect(origin.x - (popupWidth / 2f), origin.y - (popupHeight / 2f), popupWidth, popupHeight);

        // Draw the Confirmation Window
        UnityEngine.GUI.DrawTexture(popupRect, confirmationWindow);

        // Set up auxiliary vars for buttons
        float buttonHeightOffset = 0f;

        // Figure out the positions of the buttons
        if (canDismiss) {
            float buttonWidth = buttonOn.width * scaleFactor;
            float buttonHeight = buttonOn.height * scaleFactor;
            // The button is centered horizontally and straddles the window's bottom edge, with its
            // top half a button height above popupRect.yMax.
            UnityEngine.Rect okButton = new UnityEngine.Rect(popupRect.center.x - buttonWidth * 0.5f, popupRect.yMax - buttonHeight / 2f, buttonWidth, buttonHeight);

            // Set our button background to blue or grey
            if (okButton.Contains(mousePos)) {
                UnityEngine.GUI.DrawTexture(okButton, buttonOn);
            } else {
                UnityEngine.GUI.DrawTexture(okButton, buttonOff);
            }

            DisplayLabel(okButton.center.x, okButton.center.y, okText, UnityEngine.Color.white, 22f, UnityEngine.TextAnchor.MiddleCenter, true, true, false);
            if (InterpretButton(okButton, true, true)) {
                // Closing the overlay and returning true is the caller's only signal that OK was
                // pressed.
                overlayOpen = false;
                scaleFactor = tmpScaleFactor;
                return true;
            }

            // This lifts the prompt by half a button height so it clears the button. With
            // canDismiss false there is no button, the prompt stays centered, and the method
            // always returns false, so this method never closes such a window.
            buttonHeightOffset = -buttonHeight / 2f;
        }

        // Actually draw the prompt
        DisplayLabel(popupRect.center.x, popupRect.center.y + buttonHeightOffset, prompt, UnityEngine.Color.white, 22f, UnityEngine.TextAnchor.MiddleCenter, true, true, true, popupWidth * 0.8f);

        scaleFactor = tmpScaleFactor;
        return false;
    }

    private bool DrawConfirmationWindow(string prompt, bool disableable,
    string yesText = "Confirm", string noText = "Cancel") {
        // Under auto-play every confirmation accepts at once and closes the overlay, so an action
        // that DrawActionButton picked at random goes through without a click.
        if (ShouldAutoPlay()) {
            overlayOpen = false;
            return true;
        }

        // Disableable prompts follow the SYNETORGlobals settings. If confirmations are turned off,
        // they accept immediately. While fewer than 10 have been confirmed, the three-button
        // variant is shown and each accept raises the count. From the tenth on, they fall through
        // to the plain two-button window below; for example, at a count of 9, one more confirm
        // makes it 10 and the next prompt no longer offers the disable option.
        if (disableable) {
            if (!SYNETORGlobals.GetConfirmationsEnabled()) {
                overlayOpen = false;
                return true;
            } else if (SYNETORGlobals.GetConfirmationCount() < 10) {
                bool result = DrawDisableableConfirmationWindow(prompt);
                // Only an accept counts; a cancel, or a pass with no click, leaves the count
                // unchanged.
                if (result == true) {
                    SYNETORGlobals.IncrementConfirmationCount();
                }
                return result;
            }
        }

        // Save our pre-overlay scale
        float tmpScaleFactor = scaleFactor;
        // This uses the same alpha scaling as DrawInfoWindow, and tmpScaleFactor must be restored
        // on every exit, which both the accept return and the final lines do.
        scaleFactor *= overlayAlpha;

        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;

        // The gap between the buttons scales with the window, so the layout keeps its proportions
        // at every stage of the opening animation.
        float buttonBuffer = 20f * scaleFactor;
        float fontSize = 22f;

        // The center of the popup will be the center of the window
        UnityEngine.Vector2 origin = GetOverlayCenter();

        // Calculate the dimensions of the confirmation window using the scale factor
        float popupWidth = confirmationWindow.width * scaleFactor;
        float popupHeight = confirmationWindow.height * scaleFactor;
        // The window is centered on GetOverlayCenter, which slides from originPoint to mid-screen
        // as overlayAlpha rises, so the window flies in while it grows.
        UnityEngine.Rect popupRect = new UnityEngine.Rect(origin.x - (popupWidth / 2f), origin.y - (popupHeight / 2f), popupWidth, popupHeight);

        // Draw the Confirmation Window
        UnityEngine.GUI.DrawTexture(popupRect, confirmationWindow);

        // Draw the prompt
        DisplayLabel(popupRect.center.x, popupRect.center.y - buttonHeight / 2f, prompt, UnityEngine.Color.white, fontSize, UnityEngine.TextAnchor.MiddleCenter, true, true, true, popupWidth * 0.8f);

        // Prevent a click from firing immediately upon one's overlay opening
        // by placing a check mouse held for a frame.
        if (popupRect.Contains(mousePos)) {
            isMouseHeldDown = false;
        }

        // Set up buttons
        UnityEngine.Rect yesButton = new UnityEngine.Rect(
            popupRect.center.x - buttonWidth - buttonBuffer / 2f,
            popupRect.yMax - buttonHeight / 2f,
            buttonWidth,
            buttonHeight);

        // Set our button background to blue or grey
        if (yesButton.Contains(mousePos)) {
            // The yes button ends half a buffer left of the window's center, and the no button
            // starts half a buffer right of it. For example, scaleFactor 1, a 150-wide button and
            // a 20 buffer give spans from center-160 to center-10 and from center+10 to
            // center+160.
            UnityEngine.GUI.DrawTexture(yesButton, buttonOn);
        } else {
            UnityEngine.GUI.DrawTexture(yesButton, buttonOff);
        }

        DisplayLabel(yesButton.center.x, yesButton.center.y, yesText, UnityEngine.Color.green, fontSize, UnityEngine.TextAnchor.MiddleCenter, true, true, false);
        if (InterpretButton(yesButton, true, true)) {
            overlayOpen = false;
            scaleFactor = tmpScaleFactor;
            return true;
        }

        UnityEngine.Rect noButton = new UnityEngine.Rect(
            popupRect.center.x + buttonBuffer / 2f,
            popupRect.yMax - buttonHeight / 2f,
            buttonWidth,
            buttonHeight);

        // Set our button background to blue or grey
        if (noButton.Contains(mousePos)) {
            UnityEngine.GUI.DrawTexture(noButton, buttonOn);
        } else {
            UnityEngine.GUI.DrawTexture(noButton, buttonOff);
        }

        DisplayLabel(noButton.center.x, noButton.center.y, noText, UnityEngine.Color.red, fontSize, UnityEngine.TextAnchor.MiddleCenter, true, true, false);
        // Cancel only closes the overlay. The method still returns false, the same as a pass with
        // no click, so callers can tell a cancel apart only by overlayOpen turning false.
        if (InterpretButton(noButton, true, true)) {
            overlayOpen = false;
        }

        scaleFactor = tmpScaleFactor;

        return false;
    }

    /// <summary>
    /// This three-button version is used by DrawConfirmationWindow for disableable prompts. Its
    /// buttons are Confirm, a middle button that confirms and turns confirmations off, and Cancel.
    /// It shares the alpha scaling and restore rule of the two-button window but passes a smaller
    /// font size.
    /// </summary>
    private bool DrawDisableableConfirmationWindow(string prompt) {
        // The center of the popup will be the center of the window
        UnityEngine.Vector2 origin = GetOverlayCenter();
        float tmpScaleFactor = scaleFactor;
        scaleFactor *= overlayAlpha;

        float buttonWidth = buttonOn.width * scaleFactor;
        float buttonHeight = buttonOn.height * scaleFactor;

        float buttonBuffer = 20f * scaleFactor;
        float fontSize = 18f;

        // Calculate the dimensions of the confirmation window using the scale factor
        float popupWidth = confirmationWindow.width * scaleFactor;
        float popupHeight = confirmationWindow.height * scaleFactor;
        UnityEngine.Rect popupRect = new UnityEngine.Rect(origin.x - (popupWidth / 2f), origin.y - (popupHeight / 2f), popupWidth, popupHeight);

        // Draw the Confirmation Window
        UnityEngine.GUI.DrawTexture(popupRect, confirmationWindow);

        // Draw the prompt
        DisplayLabel(popupRect.center.x, popupRect.center.y - buttonHeight / 2f, prompt, UnityEngine.Color.white, fontSize, UnityEngine.TextAnchor.MiddleCenter, true, true, true, popupWidth * 0.8f);

        // Prevent a click from firing immediately upon one's overlay opening
        // by placing a check mouse held for a frame.
        if (popupRect.Contains(mousePos)) {
            isMouseHeldDown = false;
        }

        // Set up buttons
        UnityEngine.Rect yesButton = new UnityEngine.Rect(popupRect.center.x - (buttonWidth * 1.5f) - buttonBuffer,
            popupRect.yMax - buttonHeight / 2f, buttonWidth, buttonHeight);

        // Set our button background to blue or grey
        if (yesButton.Contains(mousePos)) {
            // The three buttons are laid out one buffer apart: yes starts at center-1.5w-buffer,
            // the middle one is centered, and no starts at center+0.5w+buffer. For example, a
            // width of 150 and a buffer of 20 give yes from center-245 to center-95, the middle
            // from center-75 to center+75, and no from center+95 to center+245.
            UnityEngine.GUI.DrawTexture(yesButton, buttonOn);
        } else {
            UnityEngine.GUI.DrawTexture(yesButton, buttonOff);
        }

        DisplayLabel(yesButton.center.x, yesButton.center.y, "Confirm", UnityEngine.Color.green, fontSize, UnityEngine.TextAnchor.MiddleCenter, true, true, false);
        if (InterpretButton(yesButton, true, true)) {
            overlayOpen = false;
            scaleFactor = tmpScaleFactor;
            return true;
        }

        UnityEngine.Rect neverShowButton = new UnityEngine.Rect(popupRect.center.x - buttonWidth * 0.5f, popupRect.yMax - buttonHeight / 2f, buttonWidth, buttonHeight);

        // Set our button background to blue or grey
        if (neverShowButton.Contains(mousePos)) {
            UnityEngine.GUI.DrawTexture(neverShowButton, buttonOn);
        } else {
            UnityEngine.GUI.DrawTexture(neverShowButton, buttonOff);
        }

        DisplayLabel(neverShowButton.center.x, neverShowButton.center.y, "ConfirmDisable", UnityEngine.Color.yellow, fontSize, UnityEngine.TextAnchor.MiddleCenter, true, true, false);
        if (InterpretButton(neverShowButton, true, true)) {
            overlayOpen = false;
            // This path both accepts the pending action and switches confirmations off, resetting
            // the count. The overlay stays open with overlayType CONFIRMDISABLEINFO for the
            // following passes. Because true is returned, DrawConfirmationWindow then increments
            // the freshly reset count to 1.
            SYNETORGlobals.SetConfirmationsEnabled(false);
            SYNETORGlobals.ResetConfirmationCount();
            overlayOpen = true;
            overlayType = ActionType.CONFIRMDISABLEINFO;
            scaleFactor = tmpScaleFactor;
            return true;
        }

        UnityEngine.Rect noButton = new UnityEngine.Rect(popupRect.center.x + buttonWidth * 0.5f + buttonBuffer, popupRect.yMax - buttonHeight / 2f, buttonWidth, buttonHeight);

        // Set our button background to blue or grey
        if (noButton.Contains(mousePos)) {
            UnityEngine.GUI.DrawTexture(noButton, buttonOn);
        } else {
            UnityEngine.GUI.DrawTexture(noButton, buttonOff);
        }

        DisplayLabel(noButton.center.x, noButton.center.y, "Cancel", UnityEngine.Color.red, fontSize, UnityEngine.TextAnchor.MiddleCenter, true, true, false);
        // As in the two-button window, cancel closes the overlay but still returns false.
        if (InterpretButton(noButton, true, true)) {
            overlayOpen = false;
        }

        scaleFactor = tmpScaleFactor;
        return false;
    }

    /// <summary>
    /// Draws a word-wrapped text box inside a scroll view and returns the text, edited or not. The
    /// style is a copy of the skin's textField, so clearing its backgrounds and recoloring it
    /// leaves the shared skin alone. SetScrollbarStyle here is paired with UnsetScrollbarStyle
    /// before the return.
    /// </summary>
    private string DrawTextArea(UnityEngine.Rect inputRect, string input, bool isEditable = true) {
        SetScrollbarStyle(true);
        UnityEngine.Color textColor = UnityEngine.Color.white;
        UnityEngine.GUIStyle textAreaStyle = new UnityEngine.GUIStyle(UnityEngine.GUI.skin.textField);
        textAreaStyle.alignment = UnityEngine.TextAnchor.UpperLeft;
        textAreaStyle.normal.textColor = textColor;
        textAreaStyle.hover.textColor = textColor;
        textAreaStyle.active.textColor = textColor;
        textAreaStyle.focused.textColor = textColor;
        textAreaStyle.normal.background = null;
        textAreaStyle.active.background = null;
        textAreaStyle.onHover.background = null;
        textAreaStyle.hover.background = null;
        textAreaStyle.onFocused.background = null;
        textAreaStyle.focused.background = null;
        textAreaStyle.wordWrap = true;
        // The font size is 26 scaled and rounded up; for example, scaleFactor 1.2 gives
        // CeilToInt(31.2) = 32.
        normalFont.ForSize(textAreaStyle, UnityEngine.Mathf.CeilToInt(26 * scaleFactor));

        // Room is left for the vertical scrollbar thumb plus a small scaled margin, so the wrapped
        // text is measured at the width it is drawn at.
        float scrollbarWidth = UnityEngine.GUI.skin.verticalScrollbarThumb.fixedWidth +
        (4 * scaleFactor);
        float inputWidth = inputRect.width - scrollbarWidth;
        float inputHeight = textAreaStyle.CalcHeight(new UnityEngine.GUIContent(input), inputWidth);

        // Content is never shorter than the visible rect, so short text fills the box and the view
        // scrolls only once the text overflows it.
        if (inputHeight < inputRect.height) {
            inputHeight = inputRect.height; //prevent it from auto sizing down in size
        }

        UnityEngine.Rect scrollableInputRect = new UnityEngine.Rect(0, 0, inputWidth, inputHeight);

        // The scroll position lives in a field because IMGUI rebuilds the view each pass; without
        // it the box would jump back to the top every frame.
        textAreaScrollbarPosition = UnityEngine.GUI.BeginScrollView(inputRect,
            textAreaScrollbarPosition, scrollableInputRect);

        UnityEngine.Color cursorColor = UnityEngine.GUI.skin.settings.cursorColor;
        // GUI.skin.settings is shared by every control, so the cursor color is swapped to match
        // the text only for this TextArea and restored right after.
        UnityEngine.GUI.skin.settings.cursorColor = textColor;
        // Naming the next control "ChatInput" lets focus be set or queried by that name through
        // GUI.FocusControl or GUI.GetNameOfFocusedControl.
        UnityEngine.GUI.SetNextControlName("ChatInput");
        if (!isEditable) {
            // When the box is read-only, the TextArea's result is discarded, so the returned input
            // is exactly the argument and typing changes nothing.
            UnityEngine.GUI.TextArea(scrollableInputRect, input, textAreaStyle);
        } else {
            input = UnityEngine.GUI.TextArea(scrollableInputRect, input, textAreaStyle);
        }

        UnityEngine.GUI.skin.settings.cursorColor = cursorColor;
        // EndScrollView must match BeginScrollView in the same pass. The style teardown follows so
        // that controls drawn after this method do not inherit the scrollbar style.
        UnityEngine.GUI.EndScrollView();
        UnsetScrollbarStyle();

        return input;
    }

    /// <summary>
    /// GreyOut, FadeOut and SetGUIColor all save GUI.color into the single guiColor field before
    /// changing it, and FadeIn restores that field. Calling two of them without a FadeIn in between
    /// overwrites the saved color, so the original can't be recovered. GreyOut forces full opacity;
    /// for example, grey 0.5 gives the color (0.5, 0.5, 0.5, 1).
    /// </summary>
    private void GreyOut(float grey) {
        guiColor = UnityEngine.GUI.color;
        UnityEngine.GUI.color = new UnityEngine.Color(grey, grey, grey, 1f);
    }

    /// <summary>
    /// This keeps the current tint and replaces only the alpha. For example, a white GUI.color with
    /// alpha 0.3 draws everything after it at 30% opacity until FadeIn.
    /// </summary>
    private void FadeOut(float alpha) {
        guiColor = UnityEngine.GUI.color;
        UnityEngine.GUI.color = new UnityEngine.Color(guiColor.r, guiColor.g, guiColor.b, alpha);
    }

    private void SetGUIColor(UnityEngine.Color color) {
        guiColor = UnityEngine.GUI.color;
        UnityEngine.GUI.color = color;
    }

    /// <summary>
    /// This restores whatever the last GreyOut, FadeOut or SetGUIColor saved, not a default color.
    /// </summary>
    private void FadeIn() {
        UnityEngine.GUI.color = guiColor;
    }

    /// <summary>
    /// Draws one action button and, on a click, opens the overlay for that action. Under auto-play
    /// it draws nothing and may instead pick the action at random. A checkable button also shows a
    /// checkbox, and clicking it while checkedAction already equals this action only clears the
    /// check.
    /// </summary>
    private void DrawActionButton(UnityEngine.Rect buttonRect, ActionType action,
    bool isClickable, bool isCheckable) {
        if(ShouldAutoPlay()) {
            //only allow the timer to choose a random action
            if(tookAction) {
                return;
            }
            if(timerSeconds > autoPlayTimeout) {
                return;
            }
            //Don't always fold. That's not fun to watch
            int choice = 0;
            // Random.Next's upper bound is exclusive, so a choice of 0 has odds of 1 in 6 for
            // fold, 1 in 12 for all-in and 1 in 3 for any other action on each call.
            if(action == ActionType.FOLD) {
                choice = random.Next(0, 6);
            }
            else if(action == ActionType.ALLIN) {
                choice = random.Next(0, 12);
            } else {
                choice = random.Next(0, 3);
            }
            // Checkable and non-clickable buttons are never picked. A pick opens the overlay for
            // the action as a click would, but without the bet slider reset.
            if (isClickable && !isCheckable && choice == 0) {
                overlayType = action;
                overlayOpen = true;
                tookAction = true;
            }
            return;
        }

        // Off your turn, the button uses fastButtonOn and fastButtonOff instead of the normal
        // textures.
        UnityEngine.Texture2D buttonOnTmp = isYourTurn ? buttonOn : fastButtonOn;
        UnityEngine.Texture2D buttonOffTmp = isYourTurn ? buttonOff : fastButtonOff;

        string name = string.Empty;

        // Determine the text that should be on the button
        switch (action) {
        case ActionType.FOLD:
            name = "Fold";
            break;

        case ActionType.FOLDBUTCANCHECK:
            name = "Fold";
            break;

        case ActionType.CHECK:
            name = "Check";
            break;

        case ActionType.CALL:
            // The call label takes two lines: the text looked up for translatorPrefix + "Call",
            // then the amount from AddCommas. For example, a callAmount of 12500 shows "12,500" on
            // the second line.
            name = PosTranslator.GetValue(translatorPrefix + "Call") + "\n" + AddCommas(callAmount); // Need to add 2 lines so that both call buttons fit
            break;

        case ActionType.ALLIN:
            name = "AllIn";
            break;

        case ActionType.CHECKFOLD:
            name = "CheckFold";
            break;

        case ActionType.BET:
            name = "Bet";
            break;

        case ActionType.RAISE:
            name = "Raise";
            break;

        case ActionType.MINRAISE:
            name = "MinRaise";
            break;

        case ActionType.CALLANY:
            name = "CallAny";
            break;

        // An unlisted action gets an empty label, but the button is still drawn and can be
        // clicked.
        default:
            break;
        }

        // Draw the button and respond to various interactions
        if (isClickable && !overlayOpen && buttonRect.Contains(mousePos)) {
            UnityEngine.GUI.DrawTexture(buttonRect, buttonOnTmp);
        } else {
            UnityEngine.GUI.DrawTexture(buttonRect, buttonOffTmp);
        }
        DisplayLabel(buttonRect.center.x, buttonRect.center.y, name, isClickable
            ? UnityEngine.Color.white : UnityEngine.Color.grey, 18f,
            UnityEngine.TextAnchor.MiddleCenter, true, true, false);

        // Draw the check box if a double-checkable action is active
        if (isClickable && isCheckable) {
            float checkWidth = checkOn.width * scaleFactor;
            float checkHeight = checkOn.height * scaleFactor;
            // The checkbox sits inside the button's right edge with a scaled inset of 10 and is
            // centered vertically.
            UnityEngine.Rect checkOverlay = new UnityEngine.Rect(
                buttonRect.xMax - checkWidth - 10f * scaleFactor,
                buttonRect.center.y - checkHeight / 2f,
                checkWidth, checkHeight);
            if (checkedAction == action) {
                UnityEngine.GUI.DrawTexture(checkOverlay, checkOn);
            } else {
                UnityEngine.GUI.DrawTexture(checkOverlay, checkOff);
            }
        }

        // Checking an action does not happen here: clicking an unchecked checkable action opens
        // the overlay like any other action. Opening the overlay resets betSlider to 0 and clears
        // adjustingBet, so each new bet starts fresh.
        if (isClickable && InterpretButton(buttonRect, false, true)) {
            if (isCheckable && checkedAction == action) {
                checkedAction = ActionType.NONE;
            } else {
                overlayType = action;
                overlayOpen = true;
                betSlider = 0f;
                adjustingBet = false;
            }
        }
    }

    private void DrawSwitchTableButton(UnityEngine.Rect buttonRect) {
        // The hover highlight ignores whether the button can be clicked. Only the grey label and
        // the click check depend on there being more than one tournament table.
        if (!overlayOpen && buttonRect.Contains(mousePos)) {
            UnityEngine.GUI.DrawTexture(buttonRect, buttonOn);
        } else {
            UnityEngine.GUI.DrawTexture(buttonRect, buttonOff);
        }
        bool isClickable = SYNETORGlobals.GetTournamentTableCount() > 1;
        DisplayLabel(buttonRect.center.x, buttonRect.center.y,
            "SwitchTable", isClickable ? UnityEngine.Color.white : UnityEngine.Color.grey, 18f,
            UnityEngine.TextAnchor.MiddleCenter, true, true, false);

        if (isClickable && InterpretButton(buttonRect, false, true)) {
            ETPGMenuBar.Create().TriggerSwitchTables();
        }
    }

    // One stack is 15 chips high or shorter

    // Two stacks are only engaged when three chip values are in play
    // Three stacks are engaged when four chip values are in play
    // The three stacks can be arranged in two wasy
    //     1 - one stack on each side and the leftover values get added to a stack
    //     2 - a combination of two or three stacks is distributed in each stack
    //         and the total height of any one stack cannot exceed 15 chips

    // Four stacks are engaged when five chip values are in play
    // The four stacks are arranged by any combination as long as two adjacent
    // stacks don't exceed 15 chips
    private void DrawStacks(int totalBetChips, float betChipsX, float betChipsY, float chipWidth, float chipHeight, bool shiftIfOne) {
        // Draws the columns from GetChipStacks left to right, chipWidth * 1.25 apart, starting at
        // betChipsX. Each column's bottom is at betChipsY, and each chip sits 6 scaled units above
        // the one below it. When shiftIfOne is set, a single column moves one slot right. Each run
        // of equal chips is drawn as one background and one tinted foreground, both chosen by run
        // length.
        if (totalBetChips == 0) {
            return;
        }
        System.Collections.Generic.List<System.Collections.Generic.List<int>> stacks =
            GetChipStacks(totalBetChips);
        float chipOffset = 6f * scaleFactor;

        float tmpX = betChipsX;
        float tmpY = betChipsY;

        if (shiftIfOne && stacks.Count == 1) {
            tmpX += chipWidth * 1.25f;
        }

        // Within a column, each chip raises tmpY by chipOffset, and a run is drawn when the value
        // changes, at the height reached after the run's last chip. For example, the column [25,
        // 25, 5] draws a two-chip run of 25s at betChipsY - 2*offset, then a one-chip run of 5s at
        // betChipsY - 3*offset.
        foreach (System.Collections.Generic.List<int> stack in stacks) {
            int lastChipValue = -1;
            int stackCount = 0;

            foreach (int chipValue in stack) {
                if (lastChipValue != -1 && chipValue != lastChipValue) {
                    // Draw stack of lastChipValue's
                    UnityEngine.Rect chipRect = new UnityEngine.Rect(tmpX + chipOffset,
                        tmpY, chipWidth, chipBGs[stackCount].height * scaleFactor);
                    // chipBGs and chipFGs are indexed by run length, which is at least 1 and at
                    // most 15 since no column exceeds 15 chips.
                    UnityEngine.GUI.DrawTexture(chipRect, chipBGs[stackCount]);
                    // The foreground tint is looked up in pokerChipColors by chip value, not by
                    // position. SetGUIColor and FadeIn bracket only this one draw.
                    SetGUIColor(pokerChipColors[lastChipValue]);
                    UnityEngine.GUI.DrawTexture(chipRect, chipFGs[stackCount]);
                    FadeIn();
                    stackCount = 0;
                }
                stackCount++;
                lastChipValue = chipValue;
                tmpY -= chipOffset;
            }

            // This draws the last run, which no change of value follows; an empty column skips it.
            if (lastChipValue != -1) {
                // Draw final stack
                UnityEngine.Rect chipRect = new UnityEngine.Rect(tmpX + chipOffset,
                    tmpY, chipWidth, chipBGs[stackCount].height * scaleFactor);
                UnityEngine.GUI.DrawTexture(chipRect, chipBGs[stackCount]);
                SetGUIColor(pokerChipColors[lastChipValue]);
                UnityEngine.GUI.DrawTexture(chipRect, chipFGs[stackCount]);
                FadeIn();
            }

            // The next column starts back at the bottom, one slot to the right.
            tmpX += chipWidth * 1.25f;
            tmpY = betChipsY;
        }
    }
    /// <summary>
    /// Returns the tallest column's height for layout: (chips - 1) * 6 * scaleFactor + chipHeight.
    /// Comparing the first two columns covers every layout, since GetChipStacks builds at most two.
    /// For example, columns of 2 and 7 chips at scaleFactor 1 give 6 * 6 + chipHeight = 36 +
    /// chipHeight.
    /// </summary>
    private float GetChipStacksHeight(int totalBetChips, float chipHeight) {
        if (totalBetChips == 0) {
            return 0f;
        }
        System.Collections.Generic.List<System.Collections.Generic.List<int>> stacks =
            GetChipStacks(totalBetChips);
        if (stacks.Count == 0) {
            return 0f;
        }
        int stackHeight = stacks[0].Count;
        if (stacks.Count == 2) {
            stackHeight = UnityEngine.Mathf.Max(stackHeight, stacks[1].Count);
        }

        float chipOffset = 6f * scaleFactor;
        return ((stackHeight - 1) * chipOffset) + chipHeight;
    }

    // Returns a List of Lists of ints representing stacks of one to four columns
    // Each column is a stack of a single chip type
    // The lower indicies in the two lists are the bottom chips
    private System.Collections.Generic.List<System.Collections.Generic.List<int>> GetChipStacks(int totalBetChips) {
        // Results are cached per total in chipStackDict, and later calls return the same list
        // objects, so callers must only read them. The result always has zero, one or two columns:
        // one or two chip values get a column each, and three or four values are folded into two
        // columns.
        if (chipStackDict.ContainsKey(totalBetChips)) {
            return chipStackDict[totalBetChips];
        }
        int maxStackHeight = 15;
        bool isThreeStacks = false;
        System.Collections.Generic.List<int> stackCounts = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<int> stackValues = new System.Collections.Generic.List<int>();

        // Try combinations from largest to smallest
        for (int i = 0; i < pokerChipValues.Length; i++) {
            // Each pass i tries a breakdown whose largest chip is pokerChipValues[i], moving on to
            // larger values until a layout fits the 15-chip rules. If none fits, the last pass's
            // breakdown is used anyway. The values are treated as ascending, as the reversal below
            // assumes.
            int tmpTotal = totalBetChips;

            // We don't care about whether there are any max height stacks here
            // because we're going to try the others combinations first anyway
            if (i != pokerChipValues.Length - 1) {
                // Figure out if the lower chip values can build a stack high
                // enough to be the same height as the larger chips
                int lowerValue = 0;
                // Value i is skipped unless fifteen chips each of value i and of the value below
                // it could cover the total; the last value is always tried. For example, with
                // values 1, 5 and 25 and a total of 37, i = 0 gives 15 < 37 and is skipped, while
                // i = 1 gives 15 + 75 = 90 and is tried.
                for (int j = UnityEngine.Mathf.Max(0, i - 1); j <= i; j++) {
                    lowerValue += pokerChipValues[j] * maxStackHeight;
                }
                // If they can't, try the next chip value
                if (lowerValue < totalBetChips) {
                    continue;
                }
            }

            // Try to build the different chip types
            stackCounts.Clear();
            stackValues.Clear();
            // This is a greedy breakdown from value i downward: each value takes as many chips as
            // fit in what remains. For 37 with i = 1, that is seven 5s leaving 2, then two 1s. At
            // most four values are kept, and anything left after that, or below the smallest
            // value, gets no chips.
            for (int j = i; j >= 0; j--) {
                int chipValue = pokerChipValues[j];
                int count = tmpTotal / chipValue;
                tmpTotal -= (chipValue * count);

                // If the number of chips used isn't zero, save the stack
                if (count > 0) {
                    stackCounts.Add(count);
                    stackValues.Add(chipValue);

                    if (stackCounts.Count == 4) {
                        break;
                    }
                }
            }

            // Reverse the stacks so the smaller values are first
            stackCounts.Reverse();
            stackValues.Reverse();

            // If only stack was built, check height
            if (stackCounts.Count == 1) {
                if (stackCounts[0] <= maxStackHeight) {
                    break;
                }
            } else if (stackCounts.Count == 2) {
                // If two were built, each count should be under the max height
                if (stackCounts[0] <= maxStackHeight && stackCounts[1] <= maxStackHeight) {
                    // Two values each get a column, so each count must be at most 15. The 37
                    // example gives the counts [2, 7] and stops here.
                    break;
                }
            } else if (stackCounts.Count == 3) {
                // If three were built, try to stack two in one column and only have one column
                if (stackCounts[0] + stackCounts[1] <= maxStackHeight
                        && stackCounts[2] <= maxStackHeight) {
                    // With three values, isThreeStacks marks the layout that puts the two smallest
                    // values together in the first column and the largest alone in the second. The
                    // else-if below accepts the other layout, with the smallest alone and the two
                    // largest together.
                    isThreeStacks = true;
                    break;
                }
                // Otherwise, check if two separate stacks can be used
                else if (stackCounts[0] <= maxStackHeight
                        && stackCounts[1] + stackCounts[2] <= maxStackHeight) {
                    break;
                }
            } else if (stackCounts.Count == 4) {
                // All four were built, if two columns are overloaded, we have a problem
                if (stackCounts[0] + stackCounts[1] <= maxStackHeight
                        && stackCounts[2] + stackCounts[3] <= maxStackHeight) {
                    break;
                }
            }
        }

        // Build the stacks from the stackCounts list, splitting between two lists
        System.Collections.Generic.List<System.Collections.Generic.List<int>> stacks = new
            System.Collections.Generic.List<System.Collections.Generic.List<int>>();
        // With one or two values, each value becomes its own column of identical chips, smallest
        // value first; for 37 that gives [[1, 1], [5, 5, 5, 5, 5, 5, 5]].
        if (stackCounts.Count <= 2) {
            for (int i = 0; i < stackCounts.Count; i++) {
                stacks.Add(new System.Collections.Generic.List<int>());
                for (int j = 0; j < stackCounts[i]; j++) {
                    stacks[i].Add(stackValues[i]);
                }
            }
        } else if (stackCounts.Count == 3) {
                // Column 0 always starts with the smallest value. Whether the middle value joins
                // it or starts column 1 depends on which three-value layout was accepted, and the
                // largest value always goes to column 1.
                stacks.Add(new System.Collections.Generic.List<int>());
                for (int j = 0; j < stackCounts[0]; j++) {
                    stacks[0].Add(stackValues[0]);
                }

                // if, one stack
                int stackIndex = 0;
                if (!isThreeStacks) {
                    stackIndex = 1;
                    stacks.Add(new System.Collections.Generic.List<int>());
                }
                for (int j = 0; j < stackCounts[1]; j++) {
                    stacks[stackIndex].Add(stackValues[1]);
                }

                if (isThreeStacks) {
                    stacks.Add(new System.Collections.Generic.List<int>());
                }
                for (int j = 0; j < stackCounts[2]; j++) {
                    stacks[1].Add(stackValues[2]);
                }

                // Reversing puts the larger value of each mixed column at index 0, the bottom,
                // with the smaller value on top.
                stacks[0].Reverse();
                stacks[1].Reverse();
        } else if (stackCounts.Count == 4) {
            // Spilt the 4 stacks evenly
            for (int i = 0; i < 2; i++) {
                stacks.Add(new System.Collections.Generic.List<int>());
                // With four values, column 0 takes the two smallest values and column 1 the two
                // largest, each reversed so its larger value is at the bottom.
                for (int j = i * 2; j < (i + 1) * 2; j++) {
                    for (int k = 0; k < stackCounts[j]; k++) {
                        stacks[i].Add(stackValues[j]);
                    }
                }
                stacks[i].Reverse();
            }
        }

        // Make sure we dont have too many chips per stack
        foreach (System.Collections.Generic.List<int> stack in stacks) {
            // A column still over 15 chips is cut from the end. After the reversals, that drops
            // the top chips, which are then not drawn, and the cut is what gets cached.
            while (stack.Count > maxStackHeight) {
                stack.RemoveAt(stack.Count - 1);
            }
        }

        // Save the results and return them
        chipStackDict.Add(totalBetChips, stacks);
        return stacks;
    }

    // Returns the given amount with commas added for thousands, millions, etc.
    // A char limit will make sure that the number isn't too long.  If it is too long,
    // then only three letters will be displayed: first number, comma, k, m
    private string AddCommas(int amount, int charLimit = 0) {
        // Zero is answered before the cache is checked. Amounts below 1000, negatives included,
        // skip the loop and are cached as plain digits.
        if (amount == 0) {
            return "0"; // can't loop on 0
        }

        // Check the cache first
        string cacheKey = amount + "/" + charLimit;
        if (chipAmountDict.ContainsKey(cacheKey)) {
            return chipAmountDict[cacheKey];
        }

        string workingAmount = amount.ToString();
        if (amount >= 1000) {
            System.Text.StringBuilder workingBuilder = new System.Text.StringBuilder();
            // C#'s % keeps the dividend's sign, so numberCount starts at minus the size of the
            // leading digit group (0 when the length is a multiple of 3): -7 % 3 is -1 and -6 % 3
            // is 0. A comma follows each digit that brings numberCount to a multiple of 3 short of
            // maxCount. For "1234567", numberCount starts at -1 and maxCount is 6; commas follow
            // '1' (count 0) and '4' (count 3), and '7' reaches 6, giving "1,234,567".
            int numberCount = -workingAmount.Length % 3;
            int maxCount = workingAmount.Length + numberCount;
            foreach (char number in workingAmount) {
                workingBuilder.Append(number);
                numberCount += 1;
                // After any count of three (thousands blocks), check if we're at
                // the end of the string and print a character that represents the
                // number of thousands if it exceeds the char limit.
                // Otherwise, add a comma to mark a new section
                if (numberCount % 3 == 0 && numberCount != maxCount) {
                    // With a charLimit, once the text so far plus 5 exceeds the limit, the number
                    // is cut at this group boundary: 'M' when exactly six digits remain, 'K' when
                    // three remain. For example, 1234567 with charLimit 5 gives "1M". With
                    // charLimit 6 it gives "1,234K", because "1" plus 5 is not over 6, so that
                    // boundary still gets a comma.
                    if (charLimit != 0 && workingBuilder.Length + 5 > charLimit) {
                        if (maxCount - numberCount == 6) {
                            workingBuilder.Append('M');
                            break;
                        } else if (maxCount - numberCount == 3) {
                            workingBuilder.Append('K');
                            break;
                        }
                    } else {
                        workingBuilder.Append(',');
                    }
                }
            }
            workingAmount = workingBuilder.ToString();
        }

        // Save the result to the cache and return it
        chipAmountDict.Add(cacheKey, workingAmount);
        return workingAmount;
    }
    /// <summary>
    /// While the overlay opens, the popup center moves in a straight line from originPoint to
    /// mid-screen; overlayAlpha 0.5 puts it halfway. At 1 the exact screen center is used.
    /// </summary>
    private UnityEngine.Vector2 GetOverlayCenter() {
        UnityEngine.Vector2 trueCenter = new UnityEngine.Vector2(
            UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        if (overlayAlpha == 1f) {
            return trueCenter;
        } else {
            return UnityEngine.Vector2.Lerp(originPoint, trueCenter, overlayAlpha);
        }
    }

    /// <summary>
    /// Runs once per frame. Skins are reapplied and overlayAlpha eased in even while the screen is
    /// closed. Only while it is open does it advance the card flips, the turn-timer glow, the chip
    /// and pot slides, the finger animation and the demo sticker cycle, all timed with
    /// Time.deltaTime.
    /// </summary>
    public void Update() {
        reskinTime -= UnityEngine.Time.deltaTime;
        // The countdown restarts at 5 seconds after each ApplySkins, so skins are reapplied about
        // every five seconds.
        if (reskinTime <= 0f) {
            SYNETORGlobals.ApplySkins(pokerSkins);
            reskinTime = 5f;
        }
        // Animate our overlay popup if its open, or we're sit'd out and have sat in.  We do this
        // because its really annoying for this popup to keep popping out if a user is sitting out.
        if ((overlayOpen || (SYNETORGlobals.HasPlayer() && SYNETORGlobals.GetSitOut()))) {
            // overlayAlpha rises by 5 per second, so from 0 a popup reaches full size and the
            // screen center in about 0.2 seconds. With no overlay and no sitting-out player, it
            // snaps to 1.
            overlayAlpha = UnityEngine.Mathf.Clamp01(overlayAlpha + UnityEngine.Time.deltaTime * 5f);
        } else {
            overlayAlpha = 1f;
        }
        if (!isOpen) {
            return;
        }
        FindCardObjects();

        UnityEngine.Vector3 angles = UnityEngine.Vector3.zero;
        // flippedCards drives five cards: a flipped card turns from 180 to 0 degrees around z, and
        // an unflipped one from 0 to 180. angles carries the previous card's rotation, so a
        // flipped card after the first starts only once the card before it reads 0, which reveals
        // them one after another. Turning back has no such wait.
        for (int i = 0; i < 5; i++) {
            bool flip = false;
            float startFlip = 0f;
            float endFlip = 0f;
            UnityEngine.Vector3 tmpAngles = cardObjects[i].transform.localRotation.eulerAngles;
            if (flippedCards[i]) {
                if (tmpAngles.z != 0) {
                    if (i == 0 || angles.z == 0) {
                        flip = true;
                        startFlip = 180f;
                        endFlip = 0f;
                    }
                }
            } else {
                if (tmpAngles.z != 180) {
                    flip = true;
                    startFlip = 0f;
                    endFlip = 180f;
                }
            }
            if (flip) {
                // flippedCardTimes[i] runs from 0 to 1. cardFlipCurve maps it to the share of the
                // turn, and cardFlipHeightCurve maps it to a lift of up to 0.5 local units, so the
                // card rises and drops as it turns.
                float rotate = pokerAnims.cardFlipCurve.Evaluate(flippedCardTimes[i]);
                float bounce = pokerAnims.cardFlipHeightCurve.Evaluate(flippedCardTimes[i]);
                UnityEngine.Vector3 tmpPosition = cardObjects[i].transform.localPosition;
                tmpAngles.z = UnityEngine.Mathf.Lerp(startFlip, endFlip, rotate);
                tmpPosition.y = UnityEngine.Mathf.Lerp(0f, 0.5f, bounce);
                cardObjects[i].transform.localRotation = UnityEngine.Quaternion.Euler(tmpAngles);
                cardObjects[i].transform.localPosition = tmpPosition;
                // The flip sound plays only on the first frame of a flip, while the time is still
                // exactly 0.
                if (flippedCardTimes[i] == 0) {
                    pokerSounds.cardFlipSource.Play();
                }
                // A flip progresses at flippedRiverCardSpeed / cardFlipTime per second; a speed of
                // 1 and a cardFlipTime of 0.5 finish a flip in half a second. The clamp then holds
                // the time at 1.
                flippedCardTimes[i] = UnityEngine.Mathf.Clamp(flippedCardTimes[i]
                    + (UnityEngine.Time.deltaTime * flippedRiverCardSpeed / pokerAnims.cardFlipTime),
                    0f, 1f);
            }
            angles = tmpAngles;
        }

        if (isYourTurn) {
            timerChipGlowTime += UnityEngine.Time.deltaTime;
            // Subtracting one period wraps the glow time back into [0, timerChipTime) and carries
            // any leftover time into the next cycle.
            if (timerChipGlowTime >= pokerAnims.timerChipTime) {
                timerChipGlowTime -= pokerAnims.timerChipTime;
            }
        }
        // While fading, the chip, pot, finger and sticker animations below are frozen, not reset.
        if (isFading) {
            return;
        }
        if (SYNETORGlobals.IsCurrentRoundNewTurn() || isAnimatingPreConclusion) {
            float slideTime = pokerAnims.GetActualStackSlideTime();
            // stackSlide counts up to the actual slide time while a new turn or the pre-conclusion
            // step is on, and is zeroed otherwise. The chip sound plays only on its first frame,
            // and only if the round has turn bets.
            if (stackSlide < slideTime) {
                if (stackSlide == 0 && SYNETORGlobals.CurrentRoundHasTurnBets()) {
                    pokerSounds.moveChipsSource.Play();
                }
                stackSlide = UnityEngine.Mathf.Clamp(stackSlide
                    + UnityEngine.Time.deltaTime, 0f, slideTime);
            }
            // When the pre-conclusion slide completes, the conclusion starts with one zeroed slide
            // timer per player pot. The clamp above lets stackSlide land exactly on slideTime, so
            // this equality test is reached.
            if (isAnimatingPreConclusion && stackSlide == slideTime) {
                isAnimatingPreConclusion = false;
                isAnimatingConclusion = true;
                doneAnimatingConclusion = false;
                potSlides.Clear();
                for (int i = 0; i < playerPotsCount; i++) {
                    potSlides.Add(0f);
                }
            }
        } else {
            stackSlide = 0f;
        }
        if (isAnimatingConclusion) {
            // Pots slide one at a time: each frame only the first unfinished timer advances,
            // because of the break, and its sound plays as it starts. For example, with three pots
            // and a potSlideServerTime of 1, the last pot finishes about three seconds in.
            for (int i = 0; i < potSlides.Count; i++) {
                if (potSlides[i] < pokerAnims.potSlideServerTime) {
                    if (potSlides[i] == 0) {
                        pokerSounds.moveChipsSource.Play();
                    }
                    potSlides[i] = UnityEngine.Mathf.Clamp(potSlides[i]
                        + UnityEngine.Time.deltaTime, 0f, pokerAnims.potSlideServerTime
                    );
                    break;
                }
            }
            // doneAnimatingConclusion is set once the last pot's timer reaches the full time,
            // which, given the one-at-a-time order, means all pots are done.
            if (potSlides[potSlides.Count - 1] == pokerAnims.potSlideServerTime) {
                doneAnimatingConclusion = true;
            }
        }
        // Only finger-anim if not negative; -1f represents being off
        if (fingerAnimTime >= 0f) {
            // This wraps like the glow timer, and once started it stays at or above 0 here.
            fingerAnimTime += UnityEngine.Time.deltaTime;
            if (fingerAnimTime >= pokerAnims.fingerTime) {
                fingerAnimTime -= pokerAnims.fingerTime;
            }
        }
        // Without a server, the demo sticker advances every stickerTime seconds through ALLIN,
        // CALL, CHECK, FOLD, RAISE, BET, WINNER and back to ALLIN, each with its own sticker
        // texture. Any other action type leaves the sticker as it is, though the timer still
        // restarts.
        if (!SYNETORGlobals.IsUsingServer() && texturesLoaded) {
            guiDemoStickerTime += UnityEngine.Time.deltaTime;
            if (guiDemoStickerTime >= pokerAnims.stickerTime) {
                // Unlike the wrapping timers, this one restarts at 0 and drops any overshoot.
                guiDemoStickerTime = 0f;
                if (guiDemoActionType == SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.AllIn) {
                    guiDemoSticker = callSticker;
                    guiDemoActionType = SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Call;
                } else if (guiDemoActionType == SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Call) {
                    guiDemoSticker = checkSticker;
                    guiDemoActionType = SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Check;
                } else if (guiDemoActionType == SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Check) {
                    guiDemoSticker = foldSticker;
                    guiDemoActionType = SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Fold;
                } else if (guiDemoActionType == SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Fold) {
                    guiDemoSticker = raiseSticker;
                    guiDemoActionType = SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Raise;
                } else if (guiDemoActionType == SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Raise) {
                    guiDemoSticker = betSticker;
                    guiDemoActionType = SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Bet;
                } else if (guiDemoActionType == SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.Bet) {
                    guiDemoSticker = winnerSticker;
                    guiDemoActionType = SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.WINNER;
                } else if (guiDemoActionType == SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.WINNER) {
                    guiDemoSticker = allInSticker;
                    guiDemoActionType = SYNETOR.Online2.PokerEnums.RoundPokerPlayerActionType.AllIn;
                }
            }
        }
    }
}
