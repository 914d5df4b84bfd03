/*
 * Round state: players keyed by ID, its table, start and end times, and server and player chat
 * lists, all readable under PlayerRole. Chat is executable under PlayerRole, while Cancelled,
 * Quit, QuitPlayer and Boot carry no access attribute.
 */
namespace SYNETOR.Online2.Interfaces {

    using System;
    using System.Collections.Generic;

    using SYNETOR.Online2.Attributes;
    using SYNETOR.Online2.Roles;

    public interface IRound {
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<InstanceID<IPlayer>, RoundPlayer> Players { get; }

        [ReadAccess(typeof(PlayerRole))]
        InstanceID<ITable> Table { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        DateTime StartTime { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        DateTime EndTime { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        IList<string> ServerChat { get; }

        [ReadAccess(typeof(PlayerRole))]
        IList<string> PlayerChat { get; }

        bool Cancelled { get; set; }

        [ExecuteAccess(typeof(PlayerRole))]
        bool Chat(string chatString);

        /// <summary>
        /// Quit takes no player, while QuitPlayer and Boot each take one player ID.
        /// </summary>
        bool Quit();
        bool QuitPlayer(InstanceID<IPlayer> player);
        bool Boot(InstanceID<IPlayer> player);
    }
}
