/*
 * Declares the contract of a tournament object: its settings, registrations, reservations, tables,
 * rounds, break timing, skins and chat, plus the operations that directors, organizers and players
 * call on it. Tables, rounds, players, the game and the organization are referred to through
 * InstanceID<T> handles, not held directly. Members carry ReadAccess, ReadWriteAccess or
 * ExecuteAccess attributes that name a role type, and a few carry none. IRole.CanAccess takes an
 * instance ID and an AccessAttribute, so these tags are what a role check has to work from.
 */
using System;
using System.Collections.Generic;
using SYNETOR.Online2.Roles;
using SYNETOR.Online2.Attributes;
using Lanlavel.Base;

namespace SYNETOR.Online2.Interfaces
{
    public interface ITournament
    {
        [ReadAccess(typeof(PlayerRole))]
        InstanceID<IOrganization> Organization {get;set;}
        /// <summary>
        /// Visibility is writable by OrganizerRole, but the joinability, registration and spectator
        /// flags after it are writable by ManagerRole; all of them are readable by PlayerRole.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        bool IsVisibilityPublic { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(ManagerRole))]
        bool IsJoinabilityGlobal { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(ManagerRole))]
        bool IsRegistrationOpen { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(ManagerRole))]
        bool IsSpectatorJoinabilityGlobal { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(ManagerRole))]
        bool CanAnyoneSpectate { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        TournamentStatus Status {get ;set;}
        [ReadAccess(typeof(PlayerRole))]
        InstanceID<IGame> Game { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        string Name { get; set; }
        /// <summary>
        /// Keyed by player ID, so each player has at most one TournamentRegistration here;
        /// IPokerTournament redeclares this member with PokerTournamentRegistration values.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<InstanceID<IPlayer>, TournamentRegistration> Registrations{ get; }
        /// <summary>
        /// Get-only, so the list object itself cannot be replaced through this interface, only its
        /// contents changed.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<IPlayer>> Reservations {get;}
        /// <summary>
        /// These four player-count settings are readable by DirectorRole and writable by
        /// OrganizerRole; nothing in the interface ties IdealPlayersPerTable to MaxPlayersPerTable
        /// or ExpectedPlayers to MaxPlayers, so any bound between them is the implementer's to
        /// enforce.
        /// </summary>
        [ReadAccess(typeof(DirectorRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        int ExpectedPlayers { get; set; }
        [ReadAccess(typeof(DirectorRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        int MaxPlayers { get; set; }
        [ReadAccess(typeof(DirectorRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        int IdealPlayersPerTable { get; set; }
        [ReadAccess(typeof(DirectorRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        int MaxPlayersPerTable { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<ITournamentTable>> Tables { get; }
        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<ITournamentTable>> ActiveTables { get; }
        /// <summary>
        /// RegisterTime and AutoStart carry no access attribute, unlike the timing settings around
        /// them.
        /// </summary>
        TimeSpan RegisterTime { get; set; }
        bool AutoStart { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        bool AutoBreak { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        TimeSpan AutoBreakDuration{ get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        TimeSpan AutoBreakInterval { get; set; }
        /// <summary>
        /// AutoBreakNext is an absolute DateTime, while AutoBreakDuration and AutoBreakInterval are
        /// relative TimeSpans.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        DateTime AutoBreakNext{ get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        bool AutoResume { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        DateTime StartTime { get; set; }
        /// <summary>
        /// Marked Computed and get-only, so it cannot be set through this interface, unlike
        /// StartTime and Length.
        /// </summary>
        [Computed]
        [ReadAccess(typeof(PlayerRole))]
        TimeSpan TournamentTime { get; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        TimeSpan Length { get; set; }
        /// <summary>
        /// Typed as the base TableConfiguration; IPokerTournament declares a
        /// PokerTableConfiguration member of the same name that hides this one, so a poker
        /// implementation must supply both.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        TableConfiguration TableConfiguration{ get; set; }
        
        /// <summary>
        /// Rounds has no access attribute, unlike Tables and ActiveTables.
        /// </summary>
        IList<InstanceID<IRound>> Rounds { get; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        string Location { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        string WelcomeMessage { get; set; }
        /// <summary>
        /// Readable only under the DirectorRole tag and has no write tag.
        /// </summary>
        [ReadAccess(typeof(DirectorRole))]
        IList<string> ApprovedIPs { get; }
        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<IPlayer>> Leaderboard {get;}
        [ReadAccess(typeof(PlayerRole))]
        IList<string> TournamentChat { get; }
        [ReadAccess(typeof(DirectorRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        bool AutoBoot { get; set; }
        [ReadWriteAccess(typeof(OrganizerRole))]
        [ReadAccess(typeof(DirectorRole))]
        TimeSpan MaxIdleTime { get; set; }
        /// <summary>
        /// MaxSitOutTime has no access attribute, while MaxIdleTime above it is organizer-writable.
        /// </summary>
        TimeSpan MaxSitOutTime { get; set; }
        /// <summary>
        /// Holds a single TournamentEventHolder, not a list of events.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        TournamentEventHolder LastEvent { get; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        bool CanReserveSelf { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        string ReservationURL { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        string LogoSkin { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        string FloorSkin { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        string TableSkin { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        string CardBackSkin { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(OrganizerRole))]
        string CardFrontSkin { get; set; }

        //Methods

        [ExecuteAccess(typeof(DirectorRole))]
        bool ResetAutoBreak();
        [ExecuteAccess(typeof(OrganizerRole))]
        bool ResetProps();

        [ExecuteAccess(typeof(OrganizerRole))]
        bool Publish();
        [ExecuteAccess(typeof(DirectorRole))]
        bool StartRegistration();
        [ExecuteAccess(typeof(DirectorRole))]
        bool Pause(string description);
        [ExecuteAccess(typeof(DirectorRole))]
        bool Resume();
        [ExecuteAccess(typeof(DirectorRole))]
        bool RegisterIP();

        [ExecuteAccess(typeof(PlayerRole))]
        bool Join();
        [ExecuteAccess(typeof(DirectorRole))]
        bool AddPlayer(InstanceID<IPlayer> playerID);
        [ExecuteAccess(typeof(PlayerRole))]
        bool UpdateKey();
        [ExecuteAccess(typeof(DirectorRole))]
        bool Cancel();
        /// <summary>
        /// Carries no ExecuteAccess attribute; it takes the table and round, a map from dropped
        /// player ID to an int, and a moveDealerForward flag like the one
        /// IPokerTable.AddWaitingPlayers accepts.
        /// </summary>
        bool EndRound(InstanceID<ITable> table, InstanceID<IRound> round, IDictionary<InstanceID<IPlayer>, int> droppedPlayers, bool moveDealerForward);
        [ExecuteAccess(typeof(PlayerRole))]
        bool Chat(string chatString);
        [ExecuteAccess(typeof(DirectorRole))]
        bool BootPlayer(InstanceID<IPlayer> player);
        /// <summary>
        /// No access attribute; returns a handle to an IPlayerActionBook, not the book itself.
        /// </summary>
        InstanceID<IPlayerActionBook> GetPlayerActionBook();

        /// <summary>
        /// Takes no credentials, unlike IWorld.Login, and returns a player ID.
        /// </summary>
        [ExecuteAccess(typeof(PlayerRole))]
        InstanceID<IPlayer> Login();
        [ExecuteAccess(typeof(PlayerRole))]
        bool ReserveSelf();
        [ExecuteAccess(typeof(PlayerRole))]
        bool ReserveSelfRemove();
        [ExecuteAccess(typeof(DirectorRole))]
        IList<InstanceID<IPlayer>> ReserveList(IList<InstanceID<IPlayer>> playerList);
        [ExecuteAccess(typeof(DirectorRole))]
        bool RemoveReservation(InstanceID<IPlayer> player);

        [ExecuteAccess(typeof(PlayerRole))]
        string GetActiveOverTotalPlayers();
        /// <summary>
        /// Takes a long tick count, not a TimeSpan; for TimeSpan ticks at 10,000,000 per second, a
        /// 30-second timeout is 300,000,000.
        /// </summary>
        [ExecuteAccess(typeof(OrganizerRole))]
        bool SetPlayTimeout(long timeSpanTicks);
        [ExecuteAccess(typeof(OrganizerRole))]
        bool SetRoundTransitionTime(long timeSpanTicks);
        [ExecuteAccess(typeof(PlayerRole))]
        SYNETOR.Online2.DTO.TournamentDTO GetTournamentDTO(InstanceID<IPlayer> playerID);
        /// <summary>
        /// No access attribute and no arguments.
        /// </summary>
        bool CanSubscribe();
    }
}
