/*
 * A player as the server pushes it. Its operations run on the server, through a proxy.
 */
using System.Collections.Generic;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Online2.BaseClasses {
    public class Player : IPlayer {
        /// <summary>
        /// Any settable property here can be sent to the server with
        /// SYNETORProxy&lt;IPlayer&gt;.SetProperty. Its expression must read the property directly,
        /// so that its body is a MemberExpression. The request carries the member name, its
        /// declaring type's name and the value as given.
        /// </summary>
        public PlayerType PlayerType { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public bool VerifiedEmail { get; set; }
        public string Avatar { get; set; }
        public string AvatarColor { get; set; }
        public bool SitOut { get; set; }
        public IList<InstanceID<IOrganization>> FavoriteOrganizations { get; set; }
        public virtual bool SetContactInfo(string firstName, string lastName, string phoneNumber, string email) => throw ServerSide.Only();
        /// <summary>
        /// Takes the password as bytes, the same form SYNETORMessageQueue makes for the world's
        /// Login by UTF-8 encoding the string. A five-letter ASCII password becomes five bytes.
        /// </summary>
        public virtual InstanceID<IPlayer> Login(byte[] password) => throw ServerSide.Only();
        public virtual bool ChangeEmail(string email) => throw ServerSide.Only();
        public virtual bool SendVerificationEmail() => throw ServerSide.Only();
        public virtual bool VerifyEmail(string uuid) => throw ServerSide.Only();
        public virtual bool ChangePassword(byte[] password) => throw ServerSide.Only();
        public virtual bool SendPasswordResetEmail() => throw ServerSide.Only();
        public virtual bool ResetPassword(string uuid, byte[] password) => throw ServerSide.Only();
        public virtual RoleDTO GetAllRoles() => throw ServerSide.Only();
        public virtual IList<InstanceID<ITournament>> GetJoinableTournaments(InstanceID<IOrganization> organization, bool isInSpectatorMode) => throw ServerSide.Only();
        public virtual IList<InstanceID<ITournament>> GetAutoJoinableTournaments(bool isInSpectatorMode) => throw ServerSide.Only();
        public virtual IList<InstanceID<ITournamentTable>> GetWatchableITournamentTables(InstanceID<ITournament> tournamentID) => throw ServerSide.Only();
        /// <summary>
        /// Month and year are read out of the call expression when the request is built. For a call
        /// written as p.GetViewableTournaments(m, y), the request's Arguments hold the values m and
        /// y had at that moment, in parameter order.
        /// </summary>
        public virtual IList<TournamentDTO> GetViewableTournaments(int month, int year) => throw ServerSide.Only();
        public virtual IList<TournamentDTO> GetReservedTournaments() => throw ServerSide.Only();
        public virtual IList<TournamentDTO> GetUpcomingTournaments() => throw ServerSide.Only();
        /// <summary>
        /// The organization's InstanceID equals any other InstanceID with the same ID, whatever its
        /// alias.
        /// </summary>
        public virtual bool AddFavoriteOrganization(InstanceID<IOrganization> organization) => throw ServerSide.Only();
        public virtual bool RemoveFavoriteOrganization(InstanceID<IOrganization> organization) => throw ServerSide.Only();
        public virtual void Upgrade() => throw ServerSide.Only();
    }
}
