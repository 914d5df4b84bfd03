/*
 * Stand-in for the game server: the server's side of a player, an organization and a tournament
 * table. They reuse the client's classes, so their JSON is what the client reads, and add what
 * the server does when the client calls them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SYNETOR.Online2;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Actors.BaseClasses
{
    /// <summary>
    /// Server-side player that holds the World it looks things up in. Password changes go to the
    /// world, while contact fields and favourite organizations are stored on the object. The
    /// tournament queries filter the world's tournaments by organization and joinability, by start
    /// month and year, or by this player's ID among the reservations.
    /// </summary>
    public class Player : SYNETOR.Online2.BaseClasses.Player
    {
        private readonly World world;

        [JsonIgnore]
        public InstanceID<IPlayer> ID;

        public Player(World world, string username, PlayerType type)
        {
            this.world = world;
            Username = username;
            PlayerType = type;
            FavoriteOrganizations = new List<InstanceID<IOrganization>>();
        }

        public override bool ChangePassword(byte[] password)
        {
            world.SetPassword(this, Encoding.UTF8.GetString(password));
            return true;
        }

        public override bool SetContactInfo(string firstName, string lastName, string phoneNumber, string email)
        {
            FirstName = firstName;
            LastName = lastName;
            PhoneNumber = phoneNumber;
            Email = email;
            return true;
        }

        public override bool AddFavoriteOrganization(InstanceID<IOrganization> organization)
        {
            if (!FavoriteOrganizations.Contains(organization))
                FavoriteOrganizations.Add(world.IDOf(world.OrganizationOf(organization)));
            return true;
        }

        public override bool RemoveFavoriteOrganization(InstanceID<IOrganization> organization)
        {
            return FavoriteOrganizations.Remove(organization);
        }

        public override IList<InstanceID<ITournament>> GetJoinableTournaments(InstanceID<IOrganization> organization, bool isInSpectatorMode)
        {
            return world.Tournaments.Where(t => t.Organization == organization && t.IsJoinable(isInSpectatorMode)).Select(t => t.ID).ToList();
        }

        public override IList<InstanceID<ITournament>> GetAutoJoinableTournaments(bool isInSpectatorMode)
        {
            return world.Tournaments.Where(t => t.IsJoinable(isInSpectatorMode)).Select(t => t.ID).ToList();
        }

        public override IList<TournamentDTO> GetViewableTournaments(int month, int year)
        {
            return world.Tournaments.Where(t => t.StartTime.Month == month && t.StartTime.Year == year).Select(t => t.ToDTO(ID)).ToList();
        }

        public override IList<TournamentDTO> GetReservedTournaments()
        {
            return world.Tournaments.Where(t => t.Reservations.Contains(ID)).Select(t => t.ToDTO(ID)).ToList();
        }
    }

    public class Organization : SYNETOR.Online2.BaseClasses.Organization
    {
    }

    public class TournamentTable : SYNETOR.Online2.BaseClasses.TournamentTable
    {
    }
}
