/*
 * Extends IRound with the state of one poker hand. That state covers RoundPokerPlayer entries
 * keyed by player ID, the bet limits and current bet, the current player and their timeout, the
 * dealer, the pots and the RoundPokerState. All of these are get-only except PokerState. The
 * methods that change the hand are Bet, Fold and FlipCards, and PeekCards returns a PlayingCard
 * array.
 */
using System.Collections.Generic;
using Lanlavel.Base;
using SYNETOR.Cards2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerEnums;
using SYNETOR.Online2.Roles;
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.PokerInterfaces
{
    public interface IRoundPoker : IRound
    {
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<InstanceID<IPlayer>, RoundPokerPlayer> Players {get;}
        [ReadAccess(typeof(PlayerRole))]
        int MinimumBet { get; }
        [ReadAccess(typeof(PlayerRole))]
        int MaximumBet { get; }
        [ReadAccess(typeof(PlayerRole))]
        InstanceID<IPlayer> CurrentPlayer { get; }
        [ReadAccess(typeof(PlayerRole))]
        System.DateTime CurrentPlayerTimeout {get;}
        [ReadAccess(typeof(PlayerRole))]
        int CurrentBet { get; }
        [ReadAccess(typeof(PlayerRole))]
        InstanceID<IPlayer> Dealer { get; }
        /// <summary>
        /// A list, so one round can hold several PokerPot entries.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        IList<PokerPot> Pots { get; }
        [ReadAccess(typeof(PlayerRole))]
        RoundPokerState PokerState { get; set; }


        [ExecuteAccess(typeof(PlayerRole))]
        bool Bet(int amount);
        [ExecuteAccess(typeof(PlayerRole))]
        bool Fold();
        [ExecuteAccess(typeof(PlayerRole))]
        PlayingCard[] PeekCards();
        [ExecuteAccess(typeof(PlayerRole))]
        bool FlipCards();
    }
}
