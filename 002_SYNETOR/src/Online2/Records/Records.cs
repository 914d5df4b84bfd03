/*
 * The state records that tables, rounds and tournaments hold for each player, blind level and
 * pot, written by their fields.
 */
using System;
using System.Collections.Generic;
using SYNETOR.Online2.PokerEnums;

namespace SYNETOR.Online2.Interfaces {
    /// <summary>
    /// Base of PokerTournamentRegistration; holds only the player's status in a tournament.
    /// </summary>
    [Serializable]
    public class TournamentRegistration {
        public TournamentPlayerStatus Status;
    }

    /// <summary>
    /// Empty base; PokerTablePlayer extends it, and ITable.Players hands table players out typed as
    /// this class.
    /// </summary>
    [Serializable]
    public class TablePlayer {
    }

    /// <summary>
    /// Empty base of the chain RoundPlayer, RoundPokerPlayer, RoundTexasHoldemPlayer;
    /// IRound.Players hands entries out typed as this class.
    /// </summary>
    [Serializable]
    public class RoundPlayer {
    }

    [Serializable]
    public class TableConfiguration {
    }

    [Serializable]
    public class TournamentEventHolder {
    }
}

namespace SYNETOR.Online2.PokerInterfaces {
    using SYNETOR.Cards2;
    using SYNETOR.Cards2.Poker;
    using SYNETOR.Online2.Interfaces;

    /// <summary>
    /// Carries the same three amounts that TexasHoldemTable and RoundTexasHoldem keep as separate
    /// properties.
    /// </summary>
    [Serializable]
    public class Blind {
        public int SmallBlind;
        public int BigBlind;
        public int Ante;
    }

    [Serializable]
    public class PokerTournamentRegistration : TournamentRegistration {
        public int Ranking;
        public int Chips;
        /// <summary>
        /// Refers to the table by its InstanceID rather than holding the table object.
        /// </summary>
        public InstanceID<ITable> CurrentTable;
    }

    [Serializable]
    public class PokerTablePlayer : TablePlayer {
    }

    [Serializable]
    public class RoundPokerPlayer : RoundPlayer {
    }

    /// <summary>
    /// The value type of RoundTexasHoldem.Players, where it is keyed by the player's InstanceID.
    /// </summary>
    [Serializable]
    public class RoundTexasHoldemPlayer : RoundPokerPlayer {
        public RoundPokerPlayerStatus Status;
        public int Index;
        public int Bets;
        public int TurnBets;
        public int Chips;
        public IList<PlayingCard> Cards;
        public int LastActionIndex;
    }

    [Serializable]
    public class RoundTexasHoldemActionEntry {
        public RoundPokerPlayerActionType Action;
        public DateTime Date;
        /// <summary>
        /// The acting player is named here by ID, since RoundTexasHoldem.Actions is keyed by int.
        /// </summary>
        public InstanceID<IPlayer> Player;
    }

    [Serializable]
    public class PokerPot {
        public HandType HandType;
        public int Amount;
        public IList<PlayingCard> WinningCards;
        /// <summary>
        /// A list, so one pot can name more than one winner.
        /// </summary>
        public IList<InstanceID<IPlayer>> Winners;
    }

    /// <summary>
    /// Extends TableConfiguration, which is empty, so every configuration value shown lives here.
    /// </summary>
    [Serializable]
    public class PokerTableConfiguration : TableConfiguration {
        public int SmallestChip;
        public TimeSpan TurnTransitionTime;
        public TimeSpan RoundTransitionTime;
        public bool HasPlayTimeout;
        public TimeSpan PlayTimeout;
    }
}
