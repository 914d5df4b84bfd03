/*
 * Plays the poker client through its menus against a local server loaded with "game-world.json",
 * then checks what the screen draws, what the dealer chat says and the state held in
 * SYNETORGlobals. Each test drives the client with newline-separated script commands passed to Do,
 * such as "click Raise\nwait 10", and polls with WaitFor or WaitUntil. The small helpers read
 * button labels and chat text from Engine.Drawn. Reflection reaches private fields of Server,
 * Session and SYNETORGlobals so that subscriptions and push updates can be checked directly.
 * GameScreenTests calls private helpers of ETPGGameScreen and the menu bar without a server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SYNETOR.Actors;
using SYNETOR.Client2.Poker;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerInterfaces;
using SYNETOR.Online2.PokerTable;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace SYNETOR.Tests
{
    /// <summary>
    /// The game screen, played from the menus against the server stand-in. In the first hand of
    /// "Table Play" the player sits at Table 1 with Ada and Bix and acts first.
    /// </summary>
    public class GameTests : ClientTests
    {
        /// <summary>
        /// The same world file is loaded again by name when a test restarts the server, so both
        /// servers hold the same tournaments and players.
        /// </summary>
        public GameTests() : base("game-world.json")
        {
        }

        /// <summary>
        /// The label of the call button, such as "Call / 50".
        /// </summary>
        private static string CallLabel()
        {
            // Takes the most recently drawn text that begins with "Call" and a newline, and joins
            // its two lines with " / ", so "Call\n50" becomes "Call / 50". Last throws if no call
            // button is drawn.
            return Engine.Drawn.Last(d => d.Value.StartsWith("Call\n")).Value.Replace("\n", " / ");
        }

        /// <summary>
        /// The label of the button that checks, or else calls (a check sticker is no button).
        /// </summary>
        private static string CheckOrCallLabel()
        {
            // Needs an exact "Check" label to choose checking; any other case falls back to
            // CallLabel.
            return Engine.Drawn.Any(d => d.Value == "Check") ? "Check" : CallLabel();
        }

        private static string DealerChat()
        {
            // Opens the dealer tab and returns every drawn text joined by newlines, not just the
            // chat, so callers search the whole screen for the dealer's lines.
            Do("click Dealer\nwait 3");
            return string.Join("\n", Engine.Drawn.Select(d => d.Value));
        }

        private static bool CardFaceUp(int card)
        {
            // Unity reports euler angles in the range 0 to 360, so a card turned to 180 degrees
            // reads as face down. GameObject.Find returns null for a missing card, and this line
            // then throws.
            return GameObject.Find("Card" + card).transform.localRotation.eulerAngles.z < 1f;
        }

        private IEnumerable<string> Subscriptions()
        {
            // Reads the server's private session list, because the test checks server-side
            // subscriptions that the client cannot see.
            var sessions = (IEnumerable)typeof(Server).GetField("sessions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server);
            // The list is built inside the lock on the world, so the sessions are read while the
            // lock is held. The key of each subscription pair is returned, which the tests compare
            // with round and table IDs. The same key from two sessions appears twice.
            lock (Server.World)
                return sessions.Cast<Session>().SelectMany(s => ((Dictionary<KeyValuePair<string, string>, string>)typeof(Session)
                    .GetField("subscriptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s)).Keys.Select(k => k.Key)).ToList();
        }

        private static object Global(string name)
        {
            // Reads a private static field of SYNETORGlobals by name, which lets tests reach
            // proxies and instances that have no public getter.
            return typeof(SYNETORGlobals).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void TheTableFillsAndTheBoardTurns()
        {
            // With confirmations off, each check or call below acts on the first click and no
            // dialog appears.
            SYNETORGlobals.SetConfirmationsEnabled(false);
            Join("Table Play");
            // The tests treat the "All in" button as the sign that it is the player's turn.
            Assert.True(WaitFor("All in"));
            var screen = Do("show gui");
            // The opponents' stacks, 4,975 and 4,950, fit 5,000 less the 25 and 50 blinds.
            foreach (var shown in new[] { "demo", "5,000", "Ada", "4,975", "Bix", "4,950", "Blinds 25/50", "(TimerChip)", "(DealerButton)" })
                Assert.Contains(shown, screen);
            Assert.False(CardFaceUp(1));

            // On each poll, this checks or calls if it is the player's turn. It stops once card 3
            // is face up, with a limit of 30.
            Assert.True(WaitUntil(() =>
            {
                if (Shows("All in"))
                    Do("click " + CheckOrCallLabel() + "\nwait 3");
                return CardFaceUp(3);
            }, 30));
            // Card 4 still face down shows that the flop was dealt but the turn was not.
            Assert.False(CardFaceUp(4));
            Assert.Contains("The flop:", DealerChat());
        }

        [Fact]
        public void ActionsGoThroughTheirConfirmationUntilItIsTurnedOff()
        {
            Join("Table Play");
            Assert.True(WaitFor("All in"));
            // A raise opens its confirmation at 100; one press of the plus button moves it to 150.
            Do("click Raise\nwait 10");
            Assert.True(Shows("Raise 100?"));
            Do("click (PlusOff)\nwait 3");
            Assert.True(Shows("Raise 150?"));
            Do("click Confirm\nwait 10");
            Assert.Contains("demo raises by 150.", DealerChat());

            Assert.True(WaitFor("All in", 20));
            Do("click " + CheckOrCallLabel() + "\nwait 10");
            // This time the confirmation offers to turn itself off. The global flag must read
            // false right after that choice, before the notice is dismissed.
            Assert.True(Shows("Confirm, never ask"));
            Do("click Confirm, never ask\nwait 10");
            Assert.True(Shows("Confirmations are off."));
            Assert.False(SYNETORGlobals.GetConfirmationsEnabled());
            Do("click OK\nwait 10");
            // The action still plays after confirmations are turned off.
            Assert.Matches("demo (checks|calls)", DealerChat());

            Assert.True(WaitFor("All in", 20));
            Do("click All in\nwait 10");
            // With confirmations off, going all in acts at once and shows no "Go all in with"
            // prompt.
            Assert.False(Shows("Go all in with"));
            Assert.Contains("demo is all in with", DealerChat());
        }

        [Fact]
        public void APreselectedActionPlaysWhenTheTurnComes()
        {
            Join("Table Play");
            Assert.True(WaitFor("All in"));
            // Calls through its confirmation so the hand moves on and the preselection buttons
            // appear while the others act.
            Do("click " + CallLabel() + "\nwait 10\nclick Confirm\nwait 3");
            foreach (var preselected in new[] { "Call any", "Check/Fold" })
            {
                // Either preselection can resolve two ways, depending on whether a bet faces the
                // player when the turn comes.
                var played = preselected == "Call any" ? "demo (calls|checks)" : "demo (checks|folds)";
                // Counts the matching lines in what is drawn now, without clicking the dealer tab
                // again. It relies on the tab opened by DealerChat just below.
                Func<int> count = () => Regex.Matches(string.Join("\n", Engine.Drawn.Select(d => d.Value)), played).Count;
                Assert.True(WaitFor(preselected, 20));
                // The count before the preselection is clicked, so only a newly played action
                // makes the wait below succeed.
                var before = Regex.Matches(DealerChat(), played).Count;
                Do("click " + preselected + "\nwait 10\nclick Confirm\nwait 3");
                Assert.True(WaitUntil(() => count() > before, 15));
            }
        }

        [Fact]
        public void PeekingShowsTheCardsAndShowingThemTellsTheTable()
        {
            Join("Table Play");
            Assert.True(WaitFor("All in"));
            // True when a card front is drawn at y 620, the row this test checks for the player's
            // revealed cards.
            Func<bool> faceUp = () => Engine.Drawn.Any(d => d.Value.StartsWith("(CardFront") && d.Key.y == 620f);
            Assert.False(faceUp());
            // Clicks a fixed screen point, which this test expects to reveal the cards.
            Engine.Click(new Vector2(990f, 664f));
            Frames(10);
            Assert.True(faceUp());
            // Clicking a drawn card front hides the cards again.
            Do("click " + Engine.Drawn.Last(d => d.Value.StartsWith("(CardFront")).Value + "\nwait 10");
            Assert.False(faceUp());
            // The menu's click is used: it does not reach the cards under it.
            Do("click Menu\nwait 10\nclick Settings\nwait 10");
            Assert.True(Shows("Confirmations"));
            Assert.False(faceUp());
            Do("click OK\nwait 10");

            Do("click Fold\nwait 10\nclick Confirm");
            // Folding with "Show my cards" still on prompts the player to show the folded hand.
            Assert.True(WaitFor("Show your cards to the table?", 20));
            Do("wait 10\nclick Confirm\nwait 10");
            Assert.Contains("demo shows the cards.", DealerChat());
        }

        [Fact]
        public void ChatsReachTheTableAndTheTournament()
        {
            Join("Table Play");
            // The first line is sent with the Send button and the second with the Return key, so
            // both ways of sending are covered.
            Do("click Chat\nwait 3\nclick {}\ntype imgui Hello table\nwait 3\nclick Send\nwait 1s");
            Assert.True(Shows("demo: Hello table"));
            Do("click Tournament\nwait 3\ntype imgui Hello all\nwait 3\nkey Return\nwait 1s");
            Assert.True(Shows("demo: Hello all"));
            // The table line is hidden on the tournament tab, so each tab shows its own messages.
            Assert.False(Shows("demo: Hello table"));
            // The dealer chat still carries the blind posts, which fit the 50 shown on the first
            // screen.
            Assert.Contains("Bix posts the big blind of 50.", DealerChat());
        }

        [Fact]
        public void SittingOutFromTheCornerOrTheMenu()
        {
            Join("Table Play");
            Do("click Sit out\nwait 10");
            Assert.True(WaitFor("You are sitting out."));
            Do("click I'm back\nwait 1s");
            Assert.False(Shows("You are sitting out."));
            Assert.False(SYNETORGlobals.GetSitOut());
            Do("click Menu\nwait 10\nclick Sit out\nwait 10");
            Assert.True(WaitFor("You are sitting out."));
            Assert.True(SYNETORGlobals.GetSitOut());
        }

        [Fact]
        public void TheInGameMenuOpensEachOverlay()
        {
            Join("Table Play");
            Do("click Menu\nwait 10\nclick Blind schedule\nwait 10");
            Assert.True(Shows("Small blind"));
            Do("click OK\nwait 10\nclick Menu\nwait 10\nclick Leaderboard\nwait 10");
            Assert.True(Shows("Chips"));
            Assert.True(Shows("Ada"));
            Do("click OK\nwait 10");

            Assert.True(WaitFor("All in"));
            // Folding ends the hand for the player, and the dealer tab then shows who won, which
            // fills the last-hand overlay.
            Do("click Fold\nwait 10\nclick Confirm\nwait 3\nclick Dealer");
            Assert.True(WaitFor(" wins ", 20));
            Do("wait 10\nclick Menu\nwait 10\nclick Last hand\nwait 10");
            Assert.True(Shows("Main pot:"));
            Assert.True(Shows("Board"));
            Do("click OK\nwait 10");

            Do("click Menu\nwait 10\nclick Settings\nwait 10");
            // Each setting's "Off" button is found by matching the y of its row label, because
            // every row draws its own "Off".
            foreach (var row in new[] { "Hide my cards", "Confirmations", "Show my cards" })
            {
                var label = Engine.Drawn.First(d => d.Value == row).Key;
                Engine.Click(Engine.Drawn.First(d => d.Value == "Off" && d.Key.y == label.y).Key.center);
                Frames(3);
            }
            Assert.False(SYNETORGlobals.GetAutoHideCardsEnabled());
            Assert.False(SYNETORGlobals.GetConfirmationsEnabled());
            Assert.False(SYNETORGlobals.GetShowCardsEnabled());
            // The slider is the first drawn text that starts with "<". Clicking a quarter of its
            // width from its left edge sets the master volume to 0.25, to two decimals.
            var slider = Engine.Drawn.First(d => d.Value.StartsWith("<")).Key;
            Engine.Click(new Vector2(slider.x + slider.width / 4f, slider.center.y));
            Frames(3);
            Assert.Equal(0.25f, PosPrefsManager.GetAudioMaster(), 2);
            var sounds = Object.FindObjectOfType<ETPGSounds>();
            // The fold sound's source volume must already equal its base volume times the full
            // effects volume, so a change in the settings reaches the audio source without a
            // restart.
            Assert.Equal(sounds.foldVolume * PosPrefsManager.GetFullSFXVolume(), sounds.foldSource.volume, 3);
            Do("click OK\nwait 10");

            // Waits 40 so the FPS counter has time to draw a reading with two decimals.
            Do("click Menu\nwait 10\nclick Show FPS\nwait 40");
            Assert.Contains(Engine.Drawn, d => Regex.IsMatch(d.Value, @"^\d+\.\d\d$"));
            Do("click Menu\nwait 10\nclick Hide FPS\nwait 3\nclick Menu\nwait 10\nclick Return to the game\nwait 3");
            Assert.False(PosPrefsManager.GetDisplayFPS());
            Assert.False(Shows("Return to the game"));

            Do("click Menu\nwait 10\nclick Exit to the main menu\nwait 10");
            Assert.True(Shows("Leave the table for the main menu?"));
            Do("click Confirm\nwait 2s");
            Assert.Equal("Splash", Engine.SceneName);
        }

        [Fact]
        public void ASpectatorWatchesAndSwitchesTables()
        {
            // The second argument joins as a spectator, so no action buttons such as "All in"
            // appear.
            Join("Table Play", true);
            Assert.True(WaitFor("Bix"));
            Assert.False(Shows("All in"));
            Do("click Switch table\nwait 10");
            Assert.True(Shows("[Table 2]"));
            Do("click [Table 2]\nwait 1s");
            // Switching tables updates the spectator table name in the globals, and the drawn
            // players change from Bix to Cleo.
            Assert.Equal("Table 2", SYNETORGlobals.GetSpectatorTableName());
            Assert.True(WaitFor("Cleo"));
            Assert.False(Shows("Bix"));
        }

        [Fact]
        public void WinningTheLastHandGivesThePotAndTheWinScreen()
        {
            Join("Sprint");
            Assert.True(Shows("Registration is open."));
            Assert.True(WaitFor("Hank"));
            Assert.True(WaitFor("All in", 20));
            Do("click " + CallLabel() + "\nwait 10\nclick Confirm");
            // The winning pot and hand are drawn on the table before the dealer chat reports them,
            // and only then does the win screen load.
            Assert.True(WaitFor("200 ONE PAIR"));
            Assert.Contains("demo wins 200 with One pair.", DealerChat());
            Assert.True(WaitUntil(() => Engine.SceneName == "WinScreen"));
            Do("wait 1s\npress WinScreenInit.MainMenu\nwait 2s");
            Assert.Equal("Splash", Engine.SceneName);
        }

        [Fact]
        public void LosingEveryChipLeadsToTheLoseScreenAndItsSpectate()
        {
            Join("Last Chance");
            Assert.True(WaitFor("All in", 20));
            Do("click All in\nwait 10\nclick Confirm");
            Assert.True(WaitUntil(() => Engine.SceneName == "LoseScreen"));
            // Spectating from the lose screen returns to the game scene in spectator mode,
            // watching a table without the player.
            Do("wait 1s\npress LoseScreenInit.Spectate\nwait 3s");
            Assert.Equal("MainGame", Engine.SceneName);
            Assert.True(SYNETORGlobals.IsSpectatorMode());
            Assert.True(WaitFor("Jules"));
            Assert.False(Shows("demo"));
        }

        [Fact]
        public void ALostConnectionReconnectsToTheTournamentOrLogsOut()
        {
            Start();
            // Remembering the password is turned on before joining, so after the later log out the
            // login panel still holds "demo".
            Do("press ETPGMainMenu2.ToggleRememberPassword");
            Join("Table Play");
            // The port is kept so the new server listens where the client reconnects.
            var port = Server.Port;
            Server.Dispose();
            Assert.True(WaitFor("The connection to the server was lost."));
            Server = new Server(port, LanlavelNetTests.Data("game-world.json"));
            Do("click Reconnect\nwait 2s");
            // Reconnecting must bring back both the game scene and the tournament, with the same
            // tournament name.
            Assert.True(WaitUntil(() => Engine.SceneName == "MainGame" && SYNETORGlobals.HasTournament(), 15));
            Assert.Equal("Table Play", SYNETORGlobals.GetTournamentName());

            // With the server gone for good, logging out is the way back to the splash scene.
            Server.Dispose();
            Assert.True(WaitFor("Log out"));
            Do("click Log out\nwait 2s");
            Assert.Equal("Splash", Engine.SceneName);
            Assert.Contains("logInUsernameField [demo]", Do("show logInPanel"));
        }

        [Fact]
        public void AutoPlayActsByItself()
        {
            Start();
            // Auto play is set before joining, so the client acts without any click from the test.
            SYNETORGlobals.SetAutoPlay(true);
            Join("Table Play");
            Do("click Dealer\nwait 3");
            // Any action line by "demo" within 10 shows that auto play acted.
            Assert.True(WaitUntil(() => Regex.IsMatch(string.Join("\n", Engine.Drawn.Select(d => d.Value)), "demo (checks|calls|bets|raises|folds|is all in)"), 10));
        }

        [Fact]
        public void LeavingATableOrARoundEndsTheirSubscriptions()
        {
            Start();
            LogIn();
            // The table is taken from the server's record of the player's registration and set on
            // the client by hand, without going through the menus.
            var demo = Server.World.FindPlayer("demo").ID;
            var table = Server.World.Tournaments.First(t => t.Name == "Table Play").RegistrationOf(demo).CurrentTable;
            SYNETORGlobals.SetTable(table);
            // UpdatePokerTable is called on each poll, because one call may return before the
            // table has arrived.
            Assert.True(WaitUntil(() => { SYNETORGlobals.UpdatePokerTable(); return SYNETORGlobals.HasPokerTable(); }));
            SYNETORGlobals.UpdateCurrentRound();
            Assert.True(WaitUntil(() => SYNETORGlobals.HasCurrentRound(true)));

            // The table's round ends with no next one: the round is kept as the last, then dropped.
            var round = SYNETORGlobals.GetCurrentRoundID();
            ((SYNETORProxy<IPokerTable>)Global("PokerTable")).SetObject(new TexasHoldemTable());
            SYNETORGlobals.UpdateCurrentRound();
            SYNETORGlobals.UpdateCurrentRound();
            // The frames let the unsubscription reach the server before its sessions are read.
            Frames(10);
            Assert.DoesNotContain(round, Subscriptions());

            // Clearing the client's table must also end the server-side subscription to that
            // table.
            SYNETORGlobals.SetTable(null);
            Frames(10);
            Assert.DoesNotContain(table.ID, Subscriptions());
        }

        [Fact]
        public void AnUpdateOfTheLastRoundSubscribesItsOwnPlayers()
        {
            Start();
            LogIn();
            var ada = Server.World.FindPlayer("Ada").ID;
            var dov = Server.World.FindPlayer("Dov").ID;
            // The current round holds Ada and the last round, "round-b", has no object yet, so the
            // push below is the first data for the last round.
            var current = new SYNETORProxy<IRoundTexasHoldem>("round-a", "a");
            current.SetObject(new RoundTexasHoldem { Players = new Dictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> { { ada, new RoundTexasHoldemPlayer() } } });
            typeof(SYNETORGlobals).GetField("CurrentRound", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, current);
            typeof(SYNETORGlobals).GetField("LastRound", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new SYNETORProxy<IRoundTexasHoldem>("round-b", "b"));

            // PushUpdate is a private nested type, so the update is built and filled through
            // reflection.
            var updateType = typeof(SYNETORGlobals).GetNestedType("PushUpdate", BindingFlags.NonPublic);
            var update = Activator.CreateInstance(updateType);
            updateType.GetField("ObjectID").SetValue(update, "round-b");
            updateType.GetField("TypeName").SetValue(update, typeof(IRoundTexasHoldem).ToString());
            updateType.GetField("Object").SetValue(update, new RoundTexasHoldem { Players = new Dictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> { { dov, new RoundTexasHoldemPlayer() } } });
            // Runs the private push handler on the instance held in the static "self" field, as if
            // the server had pushed the update.
            typeof(SYNETORGlobals).GetMethod("ProcessPushEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Global("self"), new[] { update });

            var subscribed = (IDictionary<InstanceID<IPlayer>, SYNETORProxy<IPlayer>>)Global("SubscribedPlayers");
            // After the last round's update, the subscribed players are the ones in that update,
            // Dov, and not Ada from the current round.
            Assert.True(subscribed.ContainsKey(dov));
            Assert.False(subscribed.ContainsKey(ada));
        }
    }
}

namespace SYNETOR.Tests
{
    /// <summary>
    /// Checks ETPGGameScreen and ETPGMenuBar one piece at a time, calling their private helpers
    /// directly instead of playing a hand.
    /// </summary>
    public class GameScreenTests : ScriptTests
    {
        private static object Call(object target, string method, params object[] arguments)
        {
            // Finds a private instance method by name. Invoke wraps any exception it throws in a
            // TargetInvocationException.
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
        }

        [Fact]
        public void ChipStacksHoldTheWholeAmountAndAmountsFollowTheirLimit()
        {
            var screen = new GameObject("screen").AddComponent<ETPGGameScreen>();
            var stacks = (List<List<int>>)Call(screen, "GetChipStacks", 6430);
            // The split into chip stacks must add back to the whole amount, 6430, so no chips are
            // lost.
            Assert.Equal(6430, stacks.SelectMany(s => s).Sum());
            Assert.Equal(0f, (float)Call(screen, "GetChipStacksHeight", 3, 10f));
            Assert.Equal("1,234,567", Call(screen, "AddCommas", 1234567, 0));
            // The same amount is written in full with a second argument of 0, and shortened to
            // "1M" with 5.
            Assert.Equal("1M", Call(screen, "AddCommas", 1234567, 5));
        }

        [Fact]
        public void TheTimerGlowsAtTheSpeedOfTime()
        {
            // The scene runs with no server and is built by the example player's scene builder.
            // Two short frames let it start before its screen is looked up.
            SYNETORGlobals.SetUsingServer(false);
            Engine.SceneBuilder = Examples.Player.Scenes.Build;
            Engine.LoadScene("MainGame");
            Engine.Frame(0.01f);
            Engine.Frame(0.01f);
            var screen = Object.FindObjectOfType<ETPGGameScreen>();
            typeof(ETPGGameScreen).GetField("isYourTurn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, true);
            var glow = typeof(ETPGGameScreen).GetField("timerChipGlowTime", BindingFlags.NonPublic | BindingFlags.Instance);
            glow.SetValue(screen, 0f);
            Engine.Frame(0.1f);
            // One frame of 0.1 seconds while it is the player's turn moves the glow time from 0 to
            // 0.1, so the glow advances with frame time.
            Assert.Equal(0.1f, (float)glow.GetValue(screen), 4);
        }

        [Fact]
        public void TheLastHandOverlayWithoutAHandJustCloses()
        {
            var menuBar = ETPGMenuBar.Create();
            menuBar.Reset();
            // With no hand recorded after Reset, drawing the last-hand overlay closes it.
            menuBar.DrawLastHand();
            Assert.False(menuBar.IsOverlayOpen());
        }
    }
}
