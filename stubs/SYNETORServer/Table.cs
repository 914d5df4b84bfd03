/*
 * Stand-in for the game server: a plain Texas Hold'em table and its hands. Each hand takes the
 * ante and blinds of the tournament's schedule, deals two cards a seat with the project's Deck,
 * runs the betting turns with each player's timeout, deals the flop, turn and river, and gives
 * each pot to the best hand. House players act by themselves after a short pause; a human who
 * sits out or lets the timer run out checks when he can and folds when he cannot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlavel.Base;
using Newtonsoft.Json;
using SYNETOR.Actors.BaseClasses;
using SYNETOR.Cards2;
using SYNETOR.Cards2.Poker;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerEnums;
using SYNETOR.Online2.PokerInterfaces;

namespace SYNETOR.Actors.PokerTable
{
    /// <summary>
    /// With no hand running, the pause over and at least two seated, the table moves the dealer one
    /// seat and starts a round at the tournament's current blind. The round takes antes and blinds
    /// and deals two cards a seat. Advance then gives the turn to the next player still betting who
    /// is behind CurrentBet or has not acted, and a raise clears the acted set. Tick plays house
    /// players after a pause and checks or folds for humans who sit out or time out. Conclude
    /// splits bets by stake, so 100 all in against 300 and 300 gives pots of 300 and 400.
    /// </summary>
    public class TexasHoldemTable : SYNETOR.Online2.PokerTable.TexasHoldemTable
    {
        private readonly World world;
        private readonly PokerTournament tournament;
        private readonly List<string> deck;
        private readonly TournamentTable entry;
        private RoundTexasHoldem round;
        private DateTime nextRoundAt;
        private int dealerSeat = -1;

        [JsonIgnore]
        public InstanceID<ITable> ID;

        [JsonIgnore]
        public readonly List<InstanceID<IPlayer>> Seats = new List<InstanceID<IPlayer>>();

        public TexasHoldemTable(World world, PokerTournament tournament, string name, List<string> deck)
        {
            this.world = world;
            this.tournament = tournament;
            this.deck = deck;
            Name = name;
            Players = new Dictionary<InstanceID<IPlayer>, PokerTablePlayer>();
            OrderedPlayers = new InstanceID<IPlayer>[0];
            Configuration = tournament.TableConfiguration;
            Tournament = tournament.ID;
            world.Register(world.NewID("table"), this);
            ID = world.IDOf<ITable>(this, name);
            entry = new TournamentTable { Name = name, MaxNumberOfPlayers = tournament.MaxPlayersPerTable, Table = ID };
            world.Register(world.NewID("tournamenttable"), entry);
            var entryID = world.IDOf<ITournamentTable>(entry, name);
            tournament.Tables.Add(entryID);
            tournament.ActiveTables.Add(entryID);
        }

        public void Sit(InstanceID<IPlayer> player)
        {
            Seats.Add(player);
            Players[player] = new PokerTablePlayer();
            OrderedPlayers = Seats.ToArray();
        }

        public void Leave(InstanceID<IPlayer> player)
        {
            var seat = Seats.IndexOf(player);
            if (seat <= dealerSeat)
                dealerSeat--;
            Seats.Remove(player);
            Players.Remove(player);
            OrderedPlayers = Seats.ToArray();
        }

        public void Close()
        {
            Completed = true;
            entry.Closed = true;
        }

        public void Tick(DateTime now)
        {
            if (Completed)
                return;
            if (round != null && round.PokerState != RoundPokerState.Finalized)
                round.Tick(now);
            else if (now >= nextRoundAt && Seats.Count > 1)
                StartRound(now);
        }

        private void StartRound(DateTime now)
        {
            dealerSeat = (dealerSeat + 1) % Seats.Count;
            var blind = tournament.CurrentBlind();
            SmallBlind = blind.SmallBlind;
            BigBlind = blind.BigBlind;
            Ante = blind.Ante;
            Dealer = Seats[dealerSeat];
            round = new RoundTexasHoldem(world, this, Seats.ToList(), dealerSeat, blind, deck,
                Seats.ToDictionary(p => p, p => tournament.RegistrationOf(p).Chips), now);
            CurrentRound = round.ID;
        }

        public void HandEnded(DateTime now, IDictionary<InstanceID<IPlayer>, int> chips)
        {
            tournament.HandEnded(this, chips);
            nextRoundAt = now.AddSeconds(world.Timing.TurnTransitionSeconds);
        }
    }

    public class RoundTexasHoldem : SYNETOR.Online2.PokerTable.RoundTexasHoldem
    {
        private readonly World world;
        private readonly TexasHoldemTable table;
        private readonly List<InstanceID<IPlayer>> order;
        private readonly Dictionary<InstanceID<IPlayer>, PlayingCard[]> hole = new Dictionary<InstanceID<IPlayer>, PlayingCard[]>();
        private readonly HashSet<InstanceID<IPlayer>> acted = new HashSet<InstanceID<IPlayer>>();
        private readonly Deck deck;
        private readonly int dealer;
        private int lastRaise;
        private DateTime nextStepAt;

        [JsonIgnore]
        public InstanceID<IRound> ID;

        public RoundTexasHoldem(World world, TexasHoldemTable table, List<InstanceID<IPlayer>> order, int dealer, Blind blind,
            List<string> cheat, IDictionary<InstanceID<IPlayer>, int> chips, DateTime now)
        {
            this.world = world;
            this.table = table;
            this.order = order;
            this.dealer = dealer;
            var id = world.NewID("round");
            world.Register(id, this);
            ID = new InstanceID<IRound>(id, table.Name + " " + id);
            Table = table.ID;
            StartTime = now;
            Dealer = order[dealer];
            SmallBlind = blind.SmallBlind;
            BigBlind = blind.BigBlind;
            Ante = blind.Ante;
            Players = order.ToDictionary(p => p, p => new RoundTexasHoldemPlayer
            {
                Status = RoundPokerPlayerStatus.Betting,
                Index = order.IndexOf(p),
                Chips = chips[p],
                LastActionIndex = -1,
            });
            River = new List<PlayingCard>();
            Actions = new Dictionary<int, RoundTexasHoldemActionEntry>();
            Pots = new List<PokerPot>();
            ServerChat = new List<string>();
            PlayerChat = new List<string>();
            PokerState = RoundPokerState.Initialization;

            deck = new Deck(world.Random, ID, 1, Deck.Mode.Standard);
            if (cheat.Count > 0)
                deck.Cheat(cheat.ToArray());
            if (Ante > 0)
                foreach (var p in order)
                    Post(p, Ante, false, "Ante", now);
            var small = order.Count == 2 ? dealer : Next(dealer);
            Post(order[small], SmallBlind, true, "SmallBlind", now);
            Post(order[Next(small)], BigBlind, true, "BigBlind", now);
            CurrentBet = BigBlind;
            lastRaise = BigBlind;
            for (var card = 0; card < 2; card++)
                for (int i = 0, seat = Next(dealer); i < order.Count; i++, seat = (seat + 1) % order.Count)
                {
                    var p = order[seat];
                    if (card == 0)
                        hole[p] = new PlayingCard[2];
                    hole[p][card] = deck.Pick(p, Players[p].Index);
                }
            PokerState = RoundPokerState.Betting;
            Advance(Next(Next(small)), now);
        }

        private string NameOf(InstanceID<IPlayer> player)
        {
            return world.FindPlayer(player).Username;
        }

        private void Say(string action, InstanceID<IPlayer> player, DateTime now, params object[] more)
        {
            var line = new List<object> { "Action", action, "Time", now.Ticks };
            if (player != null)
                line.AddRange(new object[] { "UserIndex", Players[player].Index, "Username", NameOf(player) });
            line.AddRange(more);
            ServerChat.Add(Csv.Line(line.ToArray()));
        }

        private void Record(InstanceID<IPlayer> player, RoundPokerPlayerActionType action, DateTime now)
        {
            var index = Actions.Count;
            Actions[index] = new RoundTexasHoldemActionEntry { Action = action, Date = now, Player = player };
            if (player != null)
                Players[player].LastActionIndex = index;
        }

        private void Put(InstanceID<IPlayer> player, int amount, bool turn)
        {
            var p = Players[player];
            amount = Math.Min(amount, p.Chips);
            p.Chips -= amount;
            p.Bets += amount;
            if (turn)
                p.TurnBets += amount;
            if (p.Chips == 0)
                p.Status = RoundPokerPlayerStatus.AllIn;
        }

        private void Post(InstanceID<IPlayer> player, int amount, bool turn, string what, DateTime now)
        {
            Put(player, amount, turn);
            Record(player, RoundPokerPlayerActionType.ForcedBid, now);
            Say(what, player, now, "Amount", amount);
        }

        /// <summary>
        /// The next seat after the given one whose player is still in the hand.
        /// </summary>
        private int Next(int seat)
        {
            for (var i = 1; i <= order.Count; i++)
            {
                var next = (seat + i) % order.Count;
                if (Players[order[next]].Status != RoundPokerPlayerStatus.Folded)
                    return next;
            }
            return seat;
        }

        private bool MustAct(InstanceID<IPlayer> player)
        {
            var p = Players[player];
            if (p.Status != RoundPokerPlayerStatus.Betting)
                return false;
            if (p.TurnBets < CurrentBet)
                return true;
            var others = Players.Count(o => o.Key != player && o.Value.Status == RoundPokerPlayerStatus.Betting);
            return !acted.Contains(player) && others > 0;
        }

        /// <summary>
        /// Gives the turn to the first player from the given seat on who must act, or ends the
        /// betting turn, or the hand when one player is left.
        /// </summary>
        private void Advance(int from, DateTime now)
        {
            if (Players.Count(p => p.Value.Status != RoundPokerPlayerStatus.Folded) == 1)
            {
                Conclude(false, now);
                return;
            }
            for (var i = 0; i < order.Count; i++)
            {
                var player = order[(from + i) % order.Count];
                if (!MustAct(player))
                    continue;
                var p = Players[player];
                CurrentPlayer = player;
                CurrentPlayerTimeout = now.AddSeconds(world.Timing.PlayTimeoutSeconds);
                MinimumBet = Math.Min(CurrentBet - p.TurnBets + Math.Max(lastRaise, BigBlind), p.Chips);
                MaximumBet = p.Chips;
                nextStepAt = now.AddSeconds(world.Timing.HouseActSeconds);
                return;
            }
            CurrentPlayer = null;
            if (River.Count == 5)
            {
                Conclude(true, now);
                return;
            }
            PokerState = RoundPokerState.NewTurn;
            Record(null, RoundPokerPlayerActionType.NewTurn, now);
            nextStepAt = now.AddSeconds(world.Timing.TurnTransitionSeconds);
        }

        private void NextStreet(DateTime now)
        {
            deck.Bury();
            var street = River.Count == 0 ? "Flop" : River.Count == 3 ? "Turn" : "River";
            for (var i = River.Count == 0 ? 3 : 1; i > 0; i--)
                River.Add(deck.Pick(null, -1));
            Say(street, null, now, "Cards", string.Join(" ", River.Select(c => c.ToFriendlyString())));
            foreach (var p in Players.Values)
                p.TurnBets = 0;
            CurrentBet = 0;
            lastRaise = BigBlind;
            acted.Clear();
            PokerState = RoundPokerState.Betting;
            Advance(Next(dealer), now);
        }

        private InstanceID<IPlayer> Caller()
        {
            var player = Session.Current.Player.ID;
            if (PokerState != RoundPokerState.Betting || CurrentPlayer != player)
                new RuleException(PokerCode.NotYourTurn, "It is not your turn").ThrowBaseError();
            return player;
        }

        public override bool Bet(int amount)
        {
            Play(Caller(), amount, DateTime.UtcNow);
            return true;
        }

        public override bool Fold()
        {
            Play(Caller(), -1, DateTime.UtcNow);
            return true;
        }

        /// <summary>
        /// Puts amount more chips in (0 checks; -1 folds): a call, a bet or raise of at least
        /// MinimumBet, or all the player's chips.
        /// </summary>
        private void Play(InstanceID<IPlayer> player, int amount, DateTime now)
        {
            var p = Players[player];
            var call = Math.Min(CurrentBet - p.TurnBets, p.Chips);
            RoundPokerPlayerActionType action;
            if (amount < 0)
            {
                p.Status = RoundPokerPlayerStatus.Folded;
                action = RoundPokerPlayerActionType.Fold;
                amount = 0;
            }
            else if (amount >= p.Chips)
            {
                amount = p.Chips;
                action = RoundPokerPlayerActionType.AllIn;
            }
            else if (amount == call)
                action = call == 0 ? RoundPokerPlayerActionType.Check : RoundPokerPlayerActionType.Call;
            else if (amount > call && amount >= MinimumBet)
                action = CurrentBet == 0 ? RoundPokerPlayerActionType.Bet : RoundPokerPlayerActionType.Raise;
            else
            {
                new RuleException(PokerCode.InvalidBet, "A bet of " + amount + " is not allowed").ThrowBaseError();
                return;
            }
            Put(player, amount, true);
            var raise = p.TurnBets - CurrentBet;
            if (raise > 0)
            {
                if (raise >= lastRaise)
                    lastRaise = raise;
                CurrentBet = p.TurnBets;
                acted.Clear();
                FirstRaiseOccurred = true;
            }
            acted.Add(player);
            Record(player, action, now);
            Say(action.ToString(), player, now, "Amount", amount);
            Advance(order.IndexOf(player) + 1, now);
        }

        private void Conclude(bool showdown, DateTime now)
        {
            PokerState = showdown ? RoundPokerState.Concluding : RoundPokerState.ConcludingNoShow;
            CurrentPlayer = null;
            var inHand = Players.Where(p => p.Value.Status != RoundPokerPlayerStatus.Folded).Select(p => p.Key).ToList();
            var hands = showdown ? inHand.ToDictionary(p => p, p => HandRanking.Best(hole[p].Concat(River).ToList())) : null;
            if (showdown)
                foreach (var p in inHand)
                    Players[p].Cards = hole[p].ToList();

            // Each level of the stakes makes a pot among those who put in that much and did not fold.
            var left = Players.ToDictionary(p => p.Key, p => p.Value.Bets);
            var eligible = new List<List<InstanceID<IPlayer>>>();
            while (left.Values.Any(v => v > 0))
            {
                var inPot = left.Where(l => l.Value > 0 && inHand.Contains(l.Key)).Select(l => l.Key).ToList();
                var level = inPot.Count > 0 ? inPot.Min(p => left[p]) : left.Values.Where(v => v > 0).Min();
                var amount = 0;
                foreach (var p in left.Keys.ToList())
                {
                    var take = Math.Min(left[p], level);
                    amount += take;
                    left[p] -= take;
                }
                if (Pots.Count > 0 && (inPot.Count == 0 || inPot.SequenceEqual(eligible.Last())))
                    Pots.Last().Amount += amount;
                else
                {
                    Pots.Add(new PokerPot { Amount = amount, WinningCards = new List<PlayingCard>() });
                    eligible.Add(inPot);
                }
            }
            for (var i = 0; i < Pots.Count; i++)
            {
                var pot = Pots[i];
                var best = showdown ? eligible[i].Max(p => hands[p].Score) : 0;
                pot.Winners = eligible[i].Where(p => !showdown || hands[p].Score == best).ToList();
                pot.HandType = showdown ? hands[pot.Winners[0]].Type : HandType.Unknown;
                if (showdown)
                    pot.WinningCards = hands[pot.Winners[0]].Cards;
                for (var w = 0; w < pot.Winners.Count; w++)
                {
                    var share = pot.Amount / pot.Winners.Count + (w == 0 ? pot.Amount % pot.Winners.Count : 0);
                    Players[pot.Winners[w]].Chips += share;
                    Say(showdown ? "Win" : "WinNoShow", pot.Winners[w], now, "Amount", share, "HandType", pot.HandType);
                }
            }
            nextStepAt = now.AddSeconds(world.Timing.RoundTransitionSeconds);
        }

        public override PlayingCard[] PeekCards()
        {
            PlayingCard[] cards;
            if (!hole.TryGetValue(Session.Current.Player.ID, out cards))
                new RuleException(PokerCode.InvalidCard, "You have no cards in this hand").ThrowBaseError();
            return cards;
        }

        public override bool FlipCards()
        {
            var player = Session.Current.Player.ID;
            PeekCards();
            Players[player].Cards = hole[player].ToList();
            Say("ShowCards", player, DateTime.UtcNow);
            return true;
        }

        public override bool Chat(string chatString)
        {
            var player = Session.Current.Player;
            var index = Players.ContainsKey(player.ID) ? Players[player.ID].Index : -1;
            PlayerChat.Add(Csv.Line("Time", DateTime.UtcNow.Ticks, "UserIndex", index, "Username", player.Username) + ",Text," + chatString);
            return true;
        }

        public void Tick(DateTime now)
        {
            if (PokerState == RoundPokerState.Betting && CurrentPlayer != null)
            {
                var player = world.FindPlayer(CurrentPlayer);
                var p = Players[CurrentPlayer];
                var call = Math.Min(CurrentBet - p.TurnBets, p.Chips);
                if (player.PlayerType == PlayerType.AI)
                {
                    if (now >= nextStepAt)
                        Play(CurrentPlayer, HouseChoice(call, p.Chips), now);
                }
                else if (player.SitOut || now >= CurrentPlayerTimeout)
                    Play(CurrentPlayer, call == 0 ? 0 : -1, now);
            }
            else if (PokerState == RoundPokerState.NewTurn && now >= nextStepAt)
                NextStreet(now);
            else if ((PokerState == RoundPokerState.Concluding || PokerState == RoundPokerState.ConcludingNoShow) && now >= nextStepAt)
            {
                PokerState = RoundPokerState.Finalized;
                EndTime = now;
                table.HandEnded(now, Players.ToDictionary(p => p.Key, p => p.Value.Chips));
            }
        }

        /// <summary>
        /// A house player mostly checks or calls, sometimes bets or raises the least it may, and
        /// folds now and then when it has to pay.
        /// </summary>
        private int HouseChoice(int call, int chips)
        {
            var roll = world.Random.Next(100);
            if (call == 0)
                return roll < 75 ? 0 : MinimumBet;
            if (call >= chips)
                return roll < 50 ? chips : -1;
            return roll < 20 ? -1 : roll < 90 ? call : MinimumBet;
        }
    }
}
