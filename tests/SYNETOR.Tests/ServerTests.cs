/*
 * End-to-end tests that run a Server started on port 0 with data from world.json and talk to it
 * through the client's SYNETORMessageQueue. Wait turns callback-style calls into blocking ones and
 * rethrows server errors. Login sends pushed snapshots and patches into a PushedState, and tests
 * poll that state with WaitFor until it matches. Each test gets its own server and state. Dispose
 * clears the queue's connection and then stops the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lanlavel.Base.Errors;
using SYNETOR.Actors;
using SYNETOR.Client2.Poker;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerEnums;
using SYNETOR.Online2.PokerInterfaces;
using SYNETOR.Online2.RPCTypes;
using Xunit;

namespace SYNETOR.Tests
{
    /// <summary>
    /// Keeps the last pushed state of each subscribed object, as the client does.
    /// </summary>
    sealed class PushedState
    {
        /// <summary>
        /// Keyed by object ID followed by type name, so the same ID pushed under two types is kept
        /// apart.
        /// </summary>
        readonly Dictionary<string, string> json = new Dictionary<string, string>();

        public void Push(PushEvent e)
        {
            // Locked because pushes can arrive while a test thread is reading.
            lock (json)
                json[e.ObjectID + e.TypeName] = e.Json;
        }

        public void Patch(PushPatchEvent e)
        {
            // A patch applies to the last full text stored for that key, so a Push must have
            // arrived first or the indexer throws.
            lock (json)
                json[e.ObjectID + e.TypeName] = e.Patch.Apply(json[e.ObjectID + e.TypeName]);
        }

        /// <summary>
        /// Returns null until something has been pushed for this ID and type. The type part of the
        /// key uses typeof(T), which matches pushed TypeName values written with Type.ToString.
        /// </summary>
        public T Get<T>(string id) where T : class
        {
            string text;
            lock (json)
                if (!json.TryGetValue(id + typeof(T), out text))
                    return null;
            // Rewrites SYNETOR.Actors names in the JSON to SYNETOR.Online2 so the types named in
            // the text resolve here.
            return (T)ClientJsonHelper.Instance.DeserializeObject(text.Replace("SYNETOR.Actors", "SYNETOR.Online2"));
        }

        /// <summary>
        /// Polls up to 400 times at 25 ms, about ten seconds, decoding a fresh copy each time.
        /// </summary>
        public T WaitFor<T>(string id, Func<T, bool> condition) where T : class
        {
            for (var i = 0; i < 400; i++)
            {
                var o = Get<T>(id);
                if (o != null && condition(o))
                    return o;
                Thread.Sleep(25);
            }
            throw new TimeoutException("No push of " + typeof(T).Name + " " + id + " as expected");
        }
    }

    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the server choose its port; tests read it back from server.Port.
        /// </summary>
        readonly Server server = new Server(0, LanlavelNetTests.Data("world.json"));
        readonly PushedState state = new PushedState();

        /// <summary>
        /// Blocks up to ten seconds for the callback. A returned error is rethrown with Wrap, which
        /// tests catch as ErrorWrapperException.
        /// </summary>
        static T Wait<T>(Action<Action<T, IError>> start)
        {
            var done = new ManualResetEventSlim();
            T value = default(T);
            IError error = null;
            start((v, e) => { value = v; error = e; done.Set(); });
            Assert.True(done.Wait(10000), "no answer");
            if (error != null)
                throw error.Wrap();
            return value;
        }

        InstanceID<IPlayer> Login(string password)
        {
            // Passing state.Push and state.Patch routes every later push for this connection into
            // state.
            return Wait<InstanceID<IPlayer>>(done => SYNETORMessageQueue.Login("localhost:" + server.Port, "demo", password,
                server.Logger, done, state.Push, state.Patch));
        }

        static bool Ended(IRoundTexasHoldem round)
        {
            // Any of the three closing states counts as a finished hand.
            return round.PokerState == RoundPokerState.Concluding || round.PokerState == RoundPokerState.ConcludingNoShow || round.PokerState == RoundPokerState.Finalized;
        }

        static void Subscribe<T>(string id)
        {
            // Waits for the server to acknowledge the subscription; pushes for this ID and type
            // follow after that.
            Wait<object>(done => SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(id, typeof(T)), e => done(null, e))));
        }

        [Fact]
        public void ThePlayerLogsInToTheStandIn()
        {
            // A wrong password comes back as a generic "Server Error" with the reason in Details.
            var wrong = Assert.Throws<ErrorWrapperException>(() => Login("guess"));
            Assert.Equal("Server Error", wrong.Error.Message);
            Assert.Contains("Invalid username or password", wrong.Error.Details);

            var player = Login("demo");
            Assert.Equal("demo", player.Alias);
            Subscribe<IPlayer>(player.ID);
            Assert.Equal("Dana", state.WaitFor<IPlayer>(player.ID, p => true).FirstName);
        }

        [Fact]
        public void ThePlayerPlaysAHandThroughProxies()
        {
            var me = Login("demo");
            // Single expects exactly one auto-joinable tournament in the loaded world.
            var tournamentID = Wait<IList<InstanceID<ITournament>>>(done => SYNETORMessageQueue.AddToOutbox(
                new SYNETORProxy<IPlayer>(me).Call(p => p.GetAutoJoinableTournaments(false), done))).Single();
            var tournament = new SYNETORProxy<IPokerTournament>(tournamentID.ID, tournamentID.Alias);
            Assert.True(Wait<bool>(done => SYNETORMessageQueue.AddToOutbox(tournament.Call(t => t.Join(), done))));

            Subscribe<IPokerTournament>(tournamentID.ID);
            // Joining doesn't seat the player at once, so the test waits for a pushed registration
            // that names a table.
            var table = state.WaitFor<IPokerTournament>(tournamentID.ID, t => t.Registrations[me].CurrentTable != null).Registrations[me].CurrentTable;
            Subscribe<IPokerTable>(table.ID);
            InstanceID<IRound> roundID = null;
            var before = MyTurn(table, me, ref roundID);
            var cards = Wait<SYNETOR.Cards2.PlayingCard[]>(done => SYNETORMessageQueue.AddToOutbox(Round(roundID).Call(r => r.PeekCards(), done)));
            Assert.Equal(2, cards.Length);
            Assert.All(cards, c => Assert.True(c.Visible));

            var mine = before.Players[me];
            // The amount to call is the round's current bet minus what this player has already bet
            // this turn.
            var call = before.CurrentBet - mine.TurnBets;
            // One chip more than a call is refused by the server.
            var tooSmall = Assert.Throws<ErrorWrapperException>(() => Wait<bool>(done => SYNETORMessageQueue.AddToOutbox(Round(roundID).Call(r => r.Bet(call + 1), done))));
            Assert.Contains("not allowed", tooSmall.Error.Details);
            Assert.True(Wait<bool>(done => SYNETORMessageQueue.AddToOutbox(Round(roundID).Call(r => r.Bet(call), done))));
            var after = state.WaitFor<IRoundTexasHoldem>(roundID.ID, r => r.Players[me].LastActionIndex > mine.LastActionIndex);
            var action = after.Actions[after.Players[me].LastActionIndex].Action;
            // Betting exactly the call is recorded as Call, or as Check when nothing was owed.
            Assert.Contains(action, new[] { RoundPokerPlayerActionType.Call, RoundPokerPlayerActionType.Check });
            Assert.Contains(after.ServerChat, line => line.StartsWith("Action," + action + ","));
            // Chips drop by exactly the call amount.
            Assert.Equal(mine.Chips - call, after.Players[me].Chips);

            MyTurn(table, me, ref roundID);
            Assert.True(Wait<bool>(done => SYNETORMessageQueue.AddToOutbox(Round(roundID).Call(r => r.Fold(), done))));
            // Once the player folds, the hand ends without a showdown.
            var ended = state.WaitFor<IRoundTexasHoldem>(roundID.ID, Ended);
            Assert.Equal(RoundPokerPlayerStatus.Folded, ended.Players[me].Status);
            Assert.Equal(RoundPokerState.ConcludingNoShow, ended.PokerState);
            // Every chip bet ends up in a pot, and the folded player wins none of the first pot.
            Assert.Equal(ended.Players.Values.Sum(p => p.Bets), ended.Pots.Sum(p => p.Amount));
            Assert.DoesNotContain(me, ended.Pots[0].Winners);
            // A second fold after the hand ended is refused.
            var notMine = Assert.Throws<ErrorWrapperException>(() => Wait<bool>(done => SYNETORMessageQueue.AddToOutbox(Round(roundID).Call(r => r.Fold(), done))));
            Assert.Contains("not your turn", notMine.Error.Details);
            // Waits until the table moves on from this round.
            state.WaitFor<IPokerTable>(table.ID, t => t.CurrentRound != roundID);
        }

        static SYNETORProxy<IRoundTexasHoldem> Round(InstanceID<IRound> id)
        {
            return new SYNETORProxy<IRoundTexasHoldem>(id.ID, id.Alias);
        }

        /// <summary>
        /// Follows the table's hands until it is the player's turn to bet.
        /// </summary>
        IRoundTexasHoldem MyTurn(InstanceID<ITable> table, InstanceID<IPlayer> me, ref InstanceID<IRound> roundID)
        {
            // Checks at most 20 hands. When there is no round yet, or the known one has ended, it
            // waits for the table to name a different round and subscribes to it. It then waits
            // until the player is to act or the hand ends. roundID is updated through ref, so the
            // caller sends bets to the round that was found.
            for (var hand = 0; hand < 20; hand++)
            {
                if (roundID == null || Ended(state.Get<IRoundTexasHoldem>(roundID.ID)))
                {
                    var last = roundID;
                    roundID = state.WaitFor<IPokerTable>(table.ID, t => t.CurrentRound != null && t.CurrentRound != last).CurrentRound;
                    Subscribe<IRoundTexasHoldem>(roundID.ID);
                }
                var round = state.WaitFor<IRoundTexasHoldem>(roundID.ID, r => r.CurrentPlayer == me || Ended(r));
                if (!Ended(round))
                    return round;
            }
            throw new TimeoutException("Never the player's turn");
        }

        public void Dispose()
        {
            SYNETORMessageQueue.ClearConnection();
            server.Dispose();
        }
    }
}
