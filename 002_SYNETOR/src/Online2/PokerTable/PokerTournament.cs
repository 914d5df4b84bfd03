/*
 * A poker tournament as the server pushes it: status, schedule, blinds, registrations, tables
 * and chat. Its operations run on the server, through a proxy.
 */
using System;
using System.Collections.Generic;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerInterfaces;

namespace SYNETOR.Online2.PokerTable {
    public class PokerTournament : IPokerTournament {
        public IDictionary<TimeSpan, Blind> Blinds { get; set; }
        public PokerTableConfiguration TableConfiguration { get; set; }
        /// <summary>
        /// Keyed by player InstanceID, written as one wire string per key by InstanceIDConverter
        /// and matched by ID alone. ITournament sees this same property through the explicit
        /// Registrations below.
        /// </summary>
        public IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> Registrations { get; set; }
        public TimeSpan LevelDuration { get; set; }
        public bool Ante { get; set; }
        public int StartingSmallBlind { get; set; }
        public TimeSpan LastBlindRaise { get; set; }
        public TimeSpan NextBlindRaise { get; set; }
        public int MaxStack { get; set; }
        public int MinStack { get; set; }
        public int MinStackRank { get; set; }
        public int AverageChips { get; set; }
        public int ForfeitedChips { get; set; }
        public int MaxAutoFolds { get; set; }
        public InstanceID<IOrganization> Organization { get; set; }
        public bool IsVisibilityPublic { get; set; }
        public bool IsJoinabilityGlobal { get; set; }
        public bool IsRegistrationOpen { get; set; }
        public bool IsSpectatorJoinabilityGlobal { get; set; }
        public bool CanAnyoneSpectate { get; set; }
        public TournamentStatus Status { get; set; }
        public InstanceID<IGame> Game { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Each read builds a new DowncastedDictionary around whatever Registrations holds at that
        /// moment. This lets a caller that knows only ITournament see PokerTournamentRegistration
        /// values typed as TournamentRegistration.
        /// </summary>
        IDictionary<InstanceID<IPlayer>, TournamentRegistration> ITournament.Registrations {
            get { return new DowncastedDictionary<InstanceID<IPlayer>, TournamentRegistration, PokerTournamentRegistration>(Registrations); }
        }
        public IList<InstanceID<IPlayer>> Reservations { get; set; }
        public int ExpectedPlayers { get; set; }
        public int MaxPlayers { get; set; }
        public int IdealPlayersPerTable { get; set; }
        public int MaxPlayersPerTable { get; set; }
        /// <summary>
        /// Both lists hold TournamentTable IDs. Each TournamentTable points at its ITable through
        /// its Table property and carries a Closed flag.
        /// </summary>
        public IList<InstanceID<ITournamentTable>> Tables { get; set; }
        public IList<InstanceID<ITournamentTable>> ActiveTables { get; set; }
        public TimeSpan RegisterTime { get; set; }
        public bool AutoStart { get; set; }
        public bool AutoBreak { get; set; }
        public TimeSpan AutoBreakDuration { get; set; }
        public TimeSpan AutoBreakInterval { get; set; }
        public DateTime AutoBreakNext { get; set; }
        public bool AutoResume { get; set; }
        public DateTime StartTime { get; set; }
        public TimeSpan TournamentTime { get; set; }
        public TimeSpan Length { get; set; }
        /// <summary>
        /// The getter hands out the PokerTableConfiguration as its base type, and the setter casts
        /// it back. Assigning a TableConfiguration that is not a PokerTableConfiguration throws
        /// InvalidCastException, while null is stored as null.
        /// </summary>
        TableConfiguration ITournament.TableConfiguration {
            get { return TableConfiguration; }
            set { TableConfiguration = (PokerTableConfiguration)value; }
        }
        public IList<InstanceID<IRound>> Rounds { get; set; }
        public string Location { get; set; }
        public string WelcomeMessage { get; set; }
        public IList<string> ApprovedIPs { get; set; }
        public IList<InstanceID<IPlayer>> Leaderboard { get; set; }
        public IList<string> TournamentChat { get; set; }
        public bool AutoBoot { get; set; }
        public TimeSpan MaxIdleTime { get; set; }
        public TimeSpan MaxSitOutTime { get; set; }
        public TournamentEventHolder LastEvent { get; set; }
        public bool CanReserveSelf { get; set; }
        public string ReservationURL { get; set; }
        public string LogoSkin { get; set; }
        public string FloorSkin { get; set; }
        public string TableSkin { get; set; }
        public string CardBackSkin { get; set; }
        public string CardFrontSkin { get; set; }
        /// <summary>
        /// Every method from here down throws whatever ServerSide.Only() returns. A client reaches
        /// these methods through SYNETORProxy&lt;IPokerTournament&gt;.Call, whose request names the
        /// method and the type that declares it. For a method inherited from another interface,
        /// that is the other interface.
        /// </summary>
        public virtual bool CalculateBlinds() => throw ServerSide.Only();
        public virtual bool RecalculateBlinds() => throw ServerSide.Only();
        public virtual bool SetInitialChips(int val) => throw ServerSide.Only();
        public virtual bool ResetAutoBreak() => throw ServerSide.Only();
        public virtual bool ResetProps() => throw ServerSide.Only();
        public virtual bool Publish() => throw ServerSide.Only();
        public virtual bool StartRegistration() => throw ServerSide.Only();
        public virtual bool Pause(string description) => throw ServerSide.Only();
        public virtual bool Resume() => throw ServerSide.Only();
        public virtual bool RegisterIP() => throw ServerSide.Only();
        public virtual bool Join() => throw ServerSide.Only();
        public virtual bool AddPlayer(InstanceID<IPlayer> playerID) => throw ServerSide.Only();
        public virtual bool UpdateKey() => throw ServerSide.Only();
        public virtual bool Cancel() => throw ServerSide.Only();
        /// <summary>
        /// The four arguments are read in order from the call expression. The droppedPlayers map
        /// uses InstanceID keys, which InstanceIDConverter writes as wire strings so the map fits
        /// in a JSON object.
        /// </summary>
        public virtual bool EndRound(InstanceID<ITable> table, InstanceID<IRound> round, IDictionary<InstanceID<IPlayer>, int> droppedPlayers, bool moveDealerForward) => throw ServerSide.Only();
        public virtual bool Chat(string chatString) => throw ServerSide.Only();
        public virtual bool BootPlayer(InstanceID<IPlayer> player) => throw ServerSide.Only();
        public virtual InstanceID<IPlayerActionBook> GetPlayerActionBook() => throw ServerSide.Only();
        public virtual InstanceID<IPlayer> Login() => throw ServerSide.Only();
        public virtual bool ReserveSelf() => throw ServerSide.Only();
        public virtual bool ReserveSelfRemove() => throw ServerSide.Only();
        public virtual IList<InstanceID<IPlayer>> ReserveList(IList<InstanceID<IPlayer>> playerList) => throw ServerSide.Only();
        public virtual bool RemoveReservation(InstanceID<IPlayer> player) => throw ServerSide.Only();
        public virtual string GetActiveOverTotalPlayers() => throw ServerSide.Only();
        /// <summary>
        /// Takes ticks, not a TimeSpan. One tick is 100 nanoseconds, so a 30-second timeout is
        /// TimeSpan.FromSeconds(30).Ticks, which is 300,000,000.
        /// </summary>
        public virtual bool SetPlayTimeout(long timeSpanTicks) => throw ServerSide.Only();
        /// <summary>
        /// Also in ticks: 5 seconds is 50,000,000.
        /// </summary>
        public virtual bool SetRoundTransitionTime(long timeSpanTicks) => throw ServerSide.Only();
        public virtual TournamentDTO GetTournamentDTO(InstanceID<IPlayer> playerID) => throw ServerSide.Only();
        /// <summary>
        /// Called through the proxy, R is bool. The callback gets either the bool or an error,
        /// including the error made when the answer cannot be deserialized as bool.
        /// </summary>
        public virtual bool CanSubscribe() => throw ServerSide.Only();
    }
}
