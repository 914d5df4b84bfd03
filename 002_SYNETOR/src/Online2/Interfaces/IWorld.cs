/*
 * Declares the world object: lists of game, tournament, organization and admin IDs, plus account
 * creation, login, organization lookup, player search and admin upkeep. It extends IUpgradeable,
 * so implementers also supply Upgrade. CreateUser, Login and PasswordResetViaEmail are tagged
 * AnonymousRole. Admin changes are split between AdminRole for AddAdmin and SuperAdminRole for
 * RemoveAdmin.
 */
using SYNETOR.Online2.Attributes;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Roles;
using Lanlavel.Base;
using System.Collections.Generic;


namespace SYNETOR.Online2.Interfaces
{
    public interface IWorld : IUpgradeable
    {
        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<IGame>> Games { get; }
        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<ITournament>> Tournaments { get; }
        [ReadAccess(typeof(ManagerRole))]
        IList<InstanceID<IPlayer>> Admins { get; set; }
        [ReadAccess(typeof(ManagerRole))]
        IList<InstanceID<IPlayer>> SuperAdmins { get; set; }
        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<IOrganization>> Organizations { get; set; }

        /// <summary>
        /// Passwords arrive as byte arrays, not strings, in CreateAI, CreateUser and Login.
        /// </summary>
        [ExecuteAccess(typeof(AdminRole))]
        InstanceID<IPlayer> CreateAI(string name, byte[] password);
        [ExecuteAccess(typeof(AnonymousRole))]
        InstanceID<IPlayer> CreateUser(string name, byte[] password, PlayerContactInfoDTO contactInfo);
        [ExecuteAccess(typeof(AnonymousRole))]
        InstanceID<IPlayer> Login(string username, byte[] password);
        [ExecuteAccess(typeof(AdminRole))]
        InstanceID<IOrganization> CreateOrganization(string name);
        [ExecuteAccess(typeof(PlayerRole))]
        IList<InstanceID<IOrganization>> GetManageableOrganizations();
        [ExecuteAccess(typeof(PlayerRole))]
        IList<InstanceID<IOrganization>> GetPlayableOrganizations();
        /// <summary>
        /// HasAdmin is the only member here with no access attribute.
        /// </summary>
        bool HasAdmin(InstanceID<IPlayer> player);
        [ExecuteAccess(typeof(AdminRole))]
        InstanceID<IPlayer> AddAdmin(InstanceID<IPlayer> player);
        [ExecuteAccess(typeof(SuperAdminRole))]
        InstanceID<IPlayer> RemoveAdmin(InstanceID<IPlayer> player);
        /// <summary>
        /// FindPlayer returns one ID and FindPlayers a list; FindPlayersFromCSV takes raw text
        /// instead of a pattern.
        /// </summary>
        [ExecuteAccess(typeof(PlayerRole))]
        InstanceID<IPlayer> FindPlayer(string searchPattern);
        [ExecuteAccess(typeof(PlayerRole))]
        IList<InstanceID<IPlayer>> FindPlayers(string searchPattern);
        [ExecuteAccess(typeof(PlayerRole))]
        IList<InstanceID<IPlayer>> FindPlayersFromCSV(string inputText);
        [ExecuteAccess(typeof(AdminRole))]
        bool UploadFullReport();
        [ExecuteAccess(typeof(AnonymousRole))]
        bool PasswordResetViaEmail(string email);
    }
}
