/*
 * One hand of Texas Hold'em as the server pushes it: players, board, actions, pots and chat.
 */
using System;
using System.Collections.Generic;
using SYNETOR.Cards2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerEnums;
using SYNETOR.Online2.PokerInterfaces;

namespace SYNETOR.Online2.PokerTable {
    /// <summary>
    /// The state of one round, set field by field; each interface's Players view reads the single
    /// Players dictionary, and every operation below throws instead of acting.
    /// </summary>
    public class RoundTexasHoldem : IRoundTexasHoldem {
        public IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> Players { get; set; }
        public IList<PlayingCard> River { get; set; }
        /// <summary>
        /// Keyed by int rather than by player; each entry names its own Player.
        /// </summary>
        public IDictionary<int, RoundTexasHoldemActionEntry> Actions { get; set; }
        public int SmallBlind { get; set; }
        public int BigBlind { get; set; }
        public int Ante { get; set; }
        public bool FirstRaiseOccurred { get; set; }
        /// <summary>
        /// Each read wraps the current Players in a new DowncastedDictionary whose values are typed
        /// RoundPokerPlayer, so assigning Players changes what IRoundPoker callers see on their
        /// next read.
        /// </summary>
        IDictionary<InstanceID<IPlayer>, RoundPokerPlayer> IRoundPoker.Players {
            get { return new DowncastedDictionary<InstanceID<IPlayer>, RoundPokerPlayer, RoundTexasHoldemPlayer>(Players); }
        }
        public int MinimumBet { get; set; }
        public int MaximumBet { get; set; }
        public InstanceID<IPlayer> CurrentPlayer { get; set; }
        public DateTime CurrentPlayerTimeout { get; set; }
        public int CurrentBet { get; set; }
        public InstanceID<IPlayer> Dealer { get; set; }
        public IList<PokerPot> Pots { get; set; }
        public RoundPokerState PokerState { get; set; }
        /// <summary>
        /// Same wrapping as the IRoundPoker view, with values typed RoundPlayer for IRound callers.
        /// </summary>
        IDictionary<InstanceID<IPlayer>, RoundPlayer> IRound.Players {
            get { return new DowncastedDictionary<InstanceID<IPlayer>, RoundPlayer, RoundTexasHoldemPlayer>(Players); }
        }
        public InstanceID<ITable> Table { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public IList<string> ServerChat { get; set; }
        public IList<string> PlayerChat { get; set; }
        public bool Cancelled { get; set; }
        /// <summary>
        /// Bet through Boot are virtual and each throws the NotSupportedException built by
        /// ServerSide.Only, so calling them on this class fails rather than changing any of the
        /// fields above.
        /// </summary>
        public virtual bool Bet(int amount) => throw ServerSide.Only();
        public virtual bool Fold() => throw ServerSide.Only();
        public virtual PlayingCard[] PeekCards() => throw ServerSide.Only();
        public virtual bool FlipCards() => throw ServerSide.Only();
        public virtual bool Chat(string chatString) => throw ServerSide.Only();
        public virtual bool Quit() => throw ServerSide.Only();
        public virtual bool QuitPlayer(InstanceID<IPlayer> player) => throw ServerSide.Only();
        public virtual bool Boot(InstanceID<IPlayer> player) => throw ServerSide.Only();
    }
}
