/*
 * Extends ITournament with poker settings: a blind schedule keyed by TimeSpan, a level duration,
 * an ante flag, a starting small blind, stack statistics and an auto-fold limit. It adds methods
 * to calculate blinds and set starting chips. TableConfiguration and Registrations are redeclared
 * with poker types, which hides the base members of the same names, so implementers must supply
 * both versions.
 */
using System;
using System.Collections.Generic;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.Roles;
using SYNETOR.Online2.Attributes;
using Lanlavel.Base;

namespace SYNETOR.Online2.PokerInterfaces 
{
    public interface IPokerTournament : ITournament
    {
        /// <summary>
        /// Keyed by TimeSpan, the same type as LevelDuration, LastBlindRaise and NextBlindRaise;
        /// each key is unique, so one Blind is stored per key.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<TimeSpan, Blind> Blinds { get; }
        [ReadAccess(typeof(PlayerRole))]
        PokerTableConfiguration TableConfiguration { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> Registrations { get; }
        [ReadWriteAccess(typeof(OrganizerRole))]
        [ReadAccess(typeof(DirectorRole))]
        TimeSpan LevelDuration { get; set; }
        /// <summary>
        /// Ante here is a bool, while IPokerTable.Ante and IRoundTexasHoldem.Ante are int amounts.
        /// </summary>
        [ReadWriteAccess(typeof(OrganizerRole))]
        [ReadAccess(typeof(PlayerRole))]
        bool Ante { get; set; }
        [ReadWriteAccess(typeof(OrganizerRole))]
        [ReadAccess(typeof(DirectorRole))]
        int StartingSmallBlind { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        TimeSpan LastBlindRaise { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        TimeSpan NextBlindRaise { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        int MaxStack { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        int MinStack { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        int MinStackRank { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        int AverageChips { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        int ForfeitedChips { get; set; }

        [ReadWriteAccess(typeof(OrganizerRole))]
        [ReadAccess(typeof(DirectorRole))]
        int MaxAutoFolds { get; set; }

        //Methods

        [ExecuteAccess(typeof(DirectorRole))]
        bool CalculateBlinds();
        [ExecuteAccess(typeof(DirectorRole))]
        bool RecalculateBlinds();
        [ExecuteAccess(typeof(OrganizerRole))]
        bool SetInitialChips(int val);

    }
}
