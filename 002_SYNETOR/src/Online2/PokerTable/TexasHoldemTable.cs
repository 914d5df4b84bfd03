/*
 * A poker table as the server pushes it, also seen as a plain ITable.
 */
using System.Collections.Generic;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerInterfaces;

namespace SYNETOR.Online2.PokerTable {
    /// <summary>
    /// The state of one poker table as fields; it also serves as an ITable, whose Players and
    /// Configuration members hand back views of the same data.
    /// </summary>
    public class TexasHoldemTable : IPokerTable {
        public InstanceID<IPlayer> Dealer { get; set; }
        public int SmallBlind { get; set; }
        public int BigBlind { get; set; }
        public int Ante { get; set; }
        public PokerTableConfiguration Configuration { get; set; }
        public IDictionary<InstanceID<IPlayer>, PokerTablePlayer> Players { get; set; }
        public InstanceID<IPlayer>[] OrderedPlayers { get; set; }
        public bool Cancelled { get; set; }
        public string Name { get; set; }
        public InstanceID<IGame> Game { get; set; }
        /// <summary>
        /// Each read wraps the current Players in a new DowncastedDictionary with values typed
        /// TablePlayer for ITable callers.
        /// </summary>
        IDictionary<InstanceID<IPlayer>, TablePlayer> ITable.Players {
            get { return new DowncastedDictionary<InstanceID<IPlayer>, TablePlayer, PokerTablePlayer>(Players); }
        }
        public InstanceID<IRound> CurrentRound { get; set; }
        /// <summary>
        /// Returns the same PokerTableConfiguration object, seen as its base class
        /// TableConfiguration.
        /// </summary>
        TableConfiguration ITable.Configuration { get { return Configuration; } }
        public InstanceID<ITournament> Tournament { get; set; }
        public bool IsPaused { get; set; }
        public bool Completed { get; set; }
        /// <summary>
        /// Each operation is virtual and throws the NotSupportedException from ServerSide.Only; on
        /// this class none of them moves the dealer, adds players or changes any field here.
        /// </summary>
        public virtual void MoveDealerForward() => throw ServerSide.Only();
        public virtual void AddWaitingPlayers(IList<InstanceID<IPlayer>> playersToAdd, IList<int> playerChipsToAdd, bool moveDealerForward) => throw ServerSide.Only();
        public virtual bool Start() => throw ServerSide.Only();
        public virtual bool Quit() => throw ServerSide.Only();
        public virtual bool Boot(InstanceID<IPlayer> player) => throw ServerSide.Only();
        public virtual bool EndRound(InstanceID<IRound> round) => throw ServerSide.Only();
    }
}
