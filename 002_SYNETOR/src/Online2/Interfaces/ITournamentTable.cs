/*
 * Describes one tournament table: a name, a seat limit, a closed flag and the InstanceID of the
 * underlying ITable, all readable by PlayerRole.
 */
using SYNETOR.Online2.Roles;
using SYNETOR.Online2.Attributes;
using Lanlavel.Base;

namespace SYNETOR.Online2.Interfaces
{
    public interface ITournamentTable
    {
        [ReadAccess(typeof(PlayerRole))]
        string Name { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        int MaxNumberOfPlayers { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        InstanceID<ITable> Table { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        bool Closed { get; set; }
    }

}
