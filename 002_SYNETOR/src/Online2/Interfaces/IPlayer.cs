/*
 * Player account contract: identity, contact details, avatar, sit-out flag, login, email
 * verification, password reset, role listing, tournament lookups and favorite organizations.
 * Attributes split access among PlayerOwnerRole, AdminRole, PlayerRole and AnonymousRole, and
 * PlayerOwnerRole holds most of the write grants.
 */
namespace SYNETOR.Online2.Interfaces {
    using System.Collections.Generic;

    using SYNETOR.Online2.Attributes;
    using SYNETOR.Online2.DTO;
    using SYNETOR.Online2.Roles;

    public interface IPlayer : IUpgradeable {
        [ReadAccess(typeof(PlayerOwnerRole))]
        PlayerType PlayerType { get; }

        [ReadAccess(typeof(PlayerRole))]
        string Username { get; }

        [ReadWriteAccess(typeof(PlayerOwnerRole))]
        [ReadAccess(typeof(AdminRole))]
        string FirstName { get; set; }

        [ReadAccess(typeof(AdminRole))]
        [ReadWriteAccess(typeof(PlayerOwnerRole))]
        string LastName { get; set; }

        [ReadAccess(typeof(AdminRole))]
        [ReadWriteAccess(typeof(PlayerOwnerRole))]
        string PhoneNumber { get; set; }

        /// <summary>
        /// Unlike the other contact fields Email has only ReadAccess attributes; ChangeEmail and
        /// SetContactInfo are the owner-executable members that take an email.
        /// </summary>
        [ReadAccess(typeof(AdminRole))]
        [ReadAccess(typeof(PlayerOwnerRole))]
        string Email { get; set; }

        /// <summary>
        /// VerifiedEmail is writable under AdminRole and only readable under PlayerOwnerRole, so
        /// these attributes give the owner no write of it.
        /// </summary>
        [ReadAccess(typeof(PlayerOwnerRole))]
        [ReadWriteAccess(typeof(AdminRole))]
        bool VerifiedEmail { get; set; }

        /// <summary>
        /// SetContactInfo and ChangePassword are the two members executable under both
        /// PlayerOwnerRole and AdminRole.
        /// </summary>
        [ExecuteAccess(typeof(PlayerOwnerRole))]
        [ExecuteAccess(typeof(AdminRole))]
        bool SetContactInfo(
            string firstName,
            string lastName,
            string phoneNumber,
            string email);

        [ReadAccess(typeof(PlayerRole))]
        [ReadWriteAccess(typeof(PlayerOwnerRole))]
        string Avatar { get; set; }

        [ReadWriteAccess(typeof(PlayerOwnerRole))]
        [ReadAccess(typeof(PlayerRole))]
        string AvatarColor { get; set; }

        [ReadWriteAccess(typeof(PlayerOwnerRole))]
        bool SitOut { get; set; }

        /// <summary>
        /// Takes raw password bytes and returns a player ID; it is the only method here without an
        /// access attribute.
        /// </summary>
        InstanceID<IPlayer> Login(byte[] password);

        [ExecuteAccess(typeof(PlayerOwnerRole))]
        bool ChangeEmail(string email);

        [ExecuteAccess(typeof(PlayerOwnerRole))]
        bool SendVerificationEmail();

        /// <summary>
        /// VerifyEmail and ResetPassword take a uuid string and, like SendPasswordResetEmail, are
        /// executable under AnonymousRole.
        /// </summary>
        [ExecuteAccess(typeof(AnonymousRole))]
        bool VerifyEmail(string uuid);

        [ExecuteAccess(typeof(AdminRole))]
        [ExecuteAccess(typeof(PlayerOwnerRole))]
        bool ChangePassword(byte[] password);

        [ExecuteAccess(typeof(AnonymousRole))]
        bool SendPasswordResetEmail();

        [ExecuteAccess(typeof(AnonymousRole))]
        bool ResetPassword(string uuid, byte[] password);

        [ExecuteAccess(typeof(PlayerOwnerRole))]
        RoleDTO GetAllRoles();

        /// <summary>
        /// Both joinable queries take isInSpectatorMode; only this one also narrows by
        /// organization.
        /// </summary>
        [ExecuteAccess(typeof(PlayerOwnerRole))]
        IList<InstanceID<ITournament>> GetJoinableTournaments(
            InstanceID<IOrganization> organization,
            bool isInSpectatorMode);

        [ExecuteAccess(typeof(PlayerOwnerRole))]
        IList<InstanceID<ITournament>> GetAutoJoinableTournaments(
            bool isInSpectatorMode);

        /// <summary>
        /// Takes one tournament ID and returns IDs typed as ITournamentTable.
        /// </summary>
        [ExecuteAccess(typeof(PlayerOwnerRole))]
        IList<InstanceID<ITournamentTable>> GetWatchableITournamentTables(
            InstanceID<ITournament> tournamentID);

        /// <summary>
        /// Returns TournamentDTO values rather than IDs, as do the reserved and upcoming queries
        /// below.
        /// </summary>
        [ExecuteAccess(typeof(PlayerOwnerRole))]
        IList<TournamentDTO> GetViewableTournaments(
            int month,
            int year);

        [ExecuteAccess(typeof(PlayerOwnerRole))]
        IList<TournamentDTO> GetReservedTournaments();

        [ExecuteAccess(typeof(PlayerOwnerRole))]
        IList<TournamentDTO> GetUpcomingTournaments();

        /// <summary>
        /// Get-only; the add and remove methods below take an organization ID and report a bool.
        /// </summary>
        [ReadAccess(typeof(PlayerOwnerRole))]
        IList<InstanceID<IOrganization>> FavoriteOrganizations { get; }

        [ExecuteAccess(typeof(PlayerOwnerRole))]
        bool AddFavoriteOrganization(InstanceID<IOrganization> organization);

        [ExecuteAccess(typeof(PlayerOwnerRole))]
        bool RemoveFavoriteOrganization(InstanceID<IOrganization> organization);
    }
}
