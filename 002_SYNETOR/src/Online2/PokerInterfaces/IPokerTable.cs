/*
 * Extends ITable with poker seating state: the dealer, blinds and ante, a configuration, and a map
 * from player ID to PokerTablePlayer. OrderedPlayers is marked Computed and is get-only.
 * Cancelled, MoveDealerForward and AddWaitingPlayers carry no access attribute.
 */
using System.Collections.Generic;
using Lanlavel.Base;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.Roles;
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.PokerInterfaces 
{
    public interface IPokerTable : ITable
    {
        [ReadAccess(typeof(PlayerRole))]
        InstanceID<IPlayer> Dealer {get;set;}
        [ReadAccess(typeof(PlayerRole))]
        int SmallBlind {get;set;}
        [ReadAccess(typeof(PlayerRole))]
        int BigBlind {get;set;}
        [ReadAccess(typeof(PlayerRole))]
        int Ante {get;set;}
        [ReadAccess(typeof(PlayerRole))]
        PokerTableConfiguration Configuration { get; }
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<InstanceID<IPlayer>, PokerTablePlayer> Players {get;}
        [Computed]
        InstanceID<IPlayer>[] OrderedPlayers { get; }
        bool Cancelled { get; set; }

        void MoveDealerForward();
        /// <summary>
        /// Players and their chip counts come as two separate lists, together with the same
        /// moveDealerForward flag that ITournament.EndRound receives.
        /// </summary>
        void AddWaitingPlayers(IList<InstanceID<IPlayer>> playersToAdd, IList<int> playerChipsToAdd, bool moveDealerForward);
    }
}
