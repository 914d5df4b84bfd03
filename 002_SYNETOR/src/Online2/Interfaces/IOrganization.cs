/*
 * Organization contract covering contact details, usage-license counts, member lists per role,
 * tournament creation and listing, login, and named image skins; it extends IUpgradeable. The
 * attributes on each member declare which role may read, write or execute it, and a few members
 * carry none.
 */
namespace SYNETOR.Online2.Interfaces {
    using System.Collections.Generic;

    using SYNETOR.Online2.Attributes;
    using SYNETOR.Online2.DTO;
    using SYNETOR.Online2.Roles;

    public interface IOrganization : IUpgradeable {
        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(ManagerRole))]
        string Name { get; set; }

        /// <summary>
        /// Inactive is writable under AdminRole, while Name and the contact fields are writable
        /// under ManagerRole; PlayerRole may only read any of them.
        /// </summary>
        [ReadWriteAccess(typeof(AdminRole))]
        [ReadAccess(typeof(PlayerRole))]
        bool Inactive { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(ManagerRole))]
        string ContactNumber { get; set; }

        [ReadWriteAccess(typeof(ManagerRole))]
        [ReadAccess(typeof(PlayerRole))]
        string ContactEmail { get; set; }

        /// <summary>
        /// Both license counts are readable under DirectorRole, and no write attribute is declared
        /// for either.
        /// </summary>
        [ReadAccess(typeof(DirectorRole))]
        int UsageLicensesAvailable { get; set; }

        [ReadAccess(typeof(DirectorRole))]
        int UsageLicensesTotal { get; set; }

        /// <summary>
        /// One int per tournament ID; unlike its neighbours this map carries no access attribute.
        /// </summary>
        IDictionary<InstanceID<ITournament>, int>
            UsageLicenseMap { get; set; }

        /// <summary>
        /// The Add and Remove methods below each take and return a player ID; manager changes need
        /// AdminRole, organizer changes ManagerRole and director changes OrganizerRole.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<IPlayer>> Managers { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<IPlayer>> Organizers { get; set; }

        [ReadAccess(typeof(PlayerRole))]
        IList<InstanceID<IPlayer>> Directors { get; set; }

        /// <summary>
        /// Get-only, and with no access attribute.
        /// </summary>
        IList<InstanceID<ITournament>> ActiveTournaments { get; }

        /// <summary>
        /// CreateAITournament and CreateTournament share one signature, a name plus a game ID, and
        /// both return a tournament ID under OrganizerRole.
        /// </summary>
        [ExecuteAccess(typeof(OrganizerRole))]
        InstanceID<ITournament> CreateAITournament(
            string name,
            InstanceID<IGame> game);

        [ExecuteAccess(typeof(OrganizerRole))]
        InstanceID<ITournament> CreateTournament(
            string name,
            InstanceID<IGame> game);

        /// <summary>
        /// Returns an organization ID rather than the resulting license count.
        /// </summary>
        [ExecuteAccess(typeof(AdminRole))]
        InstanceID<IOrganization> AddUsageLicenses(int count);

        /// <summary>
        /// Four parameterless queries under DirectorRole, each returning a list of tournament IDs.
        /// </summary>
        [ExecuteAccess(typeof(DirectorRole))]
        IList<InstanceID<ITournament>> GetEditableTournaments();

        [ExecuteAccess(typeof(DirectorRole))]
        IList<InstanceID<ITournament>> GetManageableTournaments();

        [ExecuteAccess(typeof(DirectorRole))]
        IList<InstanceID<ITournament>> GetAllManageableTournaments();

        [ExecuteAccess(typeof(DirectorRole))]
        IList<InstanceID<ITournament>> GetRestorableTournaments();

        /// <summary>
        /// Both logins return a player ID under PlayerRole; LoginForTournament also takes the
        /// calling tournament's ID.
        /// </summary>
        [ExecuteAccess(typeof(PlayerRole))]
        InstanceID<IPlayer> Login();

        [ExecuteAccess(typeof(PlayerRole))]
        InstanceID<IPlayer> LoginForTournament(
            InstanceID callingTournament);

        [ExecuteAccess(typeof(PlayerRole))]
        bool HasMember(InstanceID<IPlayer> user);

        [ExecuteAccess(typeof(AdminRole))]
        InstanceID<IPlayer> AddManager(InstanceID<IPlayer> user);

        [ExecuteAccess(typeof(ManagerRole))]
        InstanceID<IPlayer> AddOrganizer(InstanceID<IPlayer> user);

        [ExecuteAccess(typeof(OrganizerRole))]
        InstanceID<IPlayer> AddDirector(InstanceID<IPlayer> user);

        [ExecuteAccess(typeof(AdminRole))]
        InstanceID<IPlayer> RemoveManager(InstanceID<IPlayer> user);

        [ExecuteAccess(typeof(ManagerRole))]
        InstanceID<IPlayer> RemoveOrganizer(InstanceID<IPlayer> user);

        [ExecuteAccess(typeof(OrganizerRole))]
        InstanceID<IPlayer> RemoveDirector(InstanceID<IPlayer> user);

        /// <summary>
        /// ConsumeUsageLicense and RefundUsageLicense take a tournament ID, report a bool and carry
        /// no access attribute.
        /// </summary>
        bool ConsumeUsageLicense(InstanceID<ITournament> tournamentID);

        bool RefundUsageLicense(InstanceID<ITournament> tournamentID);

        /// <summary>
        /// The five skin dictionaries are keyed by skin name with ImageDTO values, are get-only and
        /// readable under PlayerRole; the Set and Delete methods below take a skin name, Set also
        /// an ImageDTO, run under ManagerRole and return bool.
        /// </summary>
        [ReadAccess(typeof(PlayerRole))]
        IDictionary<string, ImageDTO> LogoSkins { get; }

        [ReadAccess(typeof(PlayerRole))]
        IDictionary<string, ImageDTO> FloorSkins { get; }

        [ReadAccess(typeof(PlayerRole))]
        IDictionary<string, ImageDTO> TableSkins { get; }

        [ReadAccess(typeof(PlayerRole))]
        IDictionary<string, ImageDTO> CardBackSkins { get; }

        [ReadAccess(typeof(PlayerRole))]
        IDictionary<string, ImageDTO> CardFrontSkins { get; }

        [ExecuteAccess(typeof(ManagerRole))]
        bool SetLogoSkin(
            string skinName,
            ImageDTO skinDTO);

        [ExecuteAccess(typeof(ManagerRole))]
        bool SetFloorSkin(
            string skinName,
            ImageDTO skinDTO);

        [ExecuteAccess(typeof(ManagerRole))]
        bool SetTableSkin(
            string skinName,
            ImageDTO skinDTO);

        [ExecuteAccess(typeof(ManagerRole))]
        bool SetCardBackSkin(
            string skinName,
            ImageDTO skinDTO);

        [ExecuteAccess(typeof(ManagerRole))]
        bool SetCardFrontSkin(
            string skinName,
            ImageDTO skinDTO);

        [ExecuteAccess(typeof(ManagerRole))]
        bool DeleteLogoSkin(
            string skinName);

        [ExecuteAccess(typeof(ManagerRole))]
        bool DeleteFloorSkin(
            string skinName);

        [ExecuteAccess(typeof(ManagerRole))]
        bool DeleteTableSkin(
            string skinName);

        [ExecuteAccess(typeof(ManagerRole))]
        bool DeleteCardBackSkin(
            string skinName);

        [ExecuteAccess(typeof(ManagerRole))]
        bool DeleteCardFrontSkin(
            string skinName);
    }
}
