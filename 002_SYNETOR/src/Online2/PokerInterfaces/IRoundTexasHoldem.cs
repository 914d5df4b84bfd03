/*
 * Narrows IRoundPoker for Texas Hold'em. It redeclares Players with RoundTexasHoldemPlayer values,
 * which hides the base member. It adds a River card list, a map of action entries keyed by int,
 * settable blinds and ante, and a FirstRaiseOccurred flag.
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
    public interface IRoundTexasHoldem : IRoundPoker
    {
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> Players {get;}
        [ReadAccess(typeof(PlayerRole))]
        IList<PlayingCard> River {get;}
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<int, RoundTexasHoldemActionEntry> Actions { get; }
        [ReadAccess(typeof(PlayerRole))]
        int SmallBlind { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        int BigBlind { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        int Ante { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        bool FirstRaiseOccurred { get; set; }
    }
}
