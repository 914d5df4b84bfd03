/*
 * A table of a tournament as spectators see it: its name, size and the table it shows.
 */
using System.Collections.Generic;
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Online2.BaseClasses {
    public class TournamentTable : ITournamentTable {
        public string Name { get; set; }
        public int MaxNumberOfPlayers { get; set; }
        public InstanceID<ITable> Table { get; set; }
        public bool Closed { get; set; }
    }
}
