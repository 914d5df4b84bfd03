/*
 * Table contract: name, game, seated players keyed by ID, current round, configuration, owning
 * tournament and paused and completed flags, all readable under PlayerRole. Start, Boot and
 * EndRound carry no access attribute, while Quit is executable under PlayerRole.
 */
namespace SYNETOR.Online2.Interfaces {
    using System.Collections.Generic;
    using SYNETOR.Online2.Attributes;
    using SYNETOR.Online2.Roles;

    public interface ITable {
        [ReadAccess(typeof(PlayerRole))]
        string Name { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        InstanceID<IGame> Game { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        IDictionary<InstanceID<IPlayer>, TablePlayer> Players { get; }

        /// <summary>
        /// CurrentRound, Players and Configuration are get-only; the other properties can be set.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        InstanceID<IRound> CurrentRound { get; }

        [ReadAccess(typeof(PlayerRole))]
        TableConfiguration Configuration { get; }

        [ReadAccess(typeof(PlayerRole))]
        InstanceID<ITournament> Tournament { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        bool IsPaused { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        bool Completed { get; set; }

        bool Start();
        [ExecuteAccess(typeof(PlayerRole))]
        bool Quit();
        bool Boot(InstanceID<IPlayer> player);
        bool EndRound(InstanceID<IRound> round);
    }
}
