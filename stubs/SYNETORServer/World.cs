/*
 * Stand-in for the game server: its world, read from world.json beside the program. It holds the
 * players, organizations and tournaments, finds any object by its ID, and answers IWorld's calls:
 * Login, CreateUser, PasswordResetViaEmail (which only logs the mail that would go out) and
 * GetPlayableOrganizations. Dates in the file are offsets from now.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lanlavel.Base;
using Lanlavel.Base.Errors;
using Lanlavel.Base.Interfaces;
using Newtonsoft.Json;
using SYNETOR.Actors.BaseClasses;
using SYNETOR.Actors.PokerTable;
using SYNETOR.Online2;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerInterfaces;

namespace SYNETOR.Actors
{
    public class World
    {
        public readonly ILogger Logger;
        public readonly Random Random = new Random();
        public readonly WorldFile.TimingFile Timing;
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Organization> Organizations = new List<Organization>();
        public readonly List<PokerTournament> Tournaments = new List<PokerTournament>();
        private int lastID;

        private World(WorldFile file, ILogger logger)
        {
            Logger = logger;
            Timing = file.Timing;
            Register(ID.Global<IWorld>().ID, this);
            foreach (var p in file.Players)
                AddPlayer(p.Username, p.Password, new PlayerContactInfoDTO(p.FirstName, p.LastName, p.PhoneNumber, p.Email), PlayerType.Human, p.Avatar, p.AvatarColor);
            foreach (var o in file.Organizations)
            {
                var organization = new Organization
                {
                    Name = o.Name,
                    Inactive = o.Inactive,
                    ContactNumber = o.ContactNumber,
                    ContactEmail = o.ContactEmail,
                    LogoSkins = o.LogoSkins,
                    FloorSkins = o.FloorSkins,
                    TableSkins = o.TableSkins,
                    CardBackSkins = o.CardBackSkins,
                    CardFrontSkins = o.CardFrontSkins,
                };
                Register(o.ID, organization);
                Organizations.Add(organization);
            }
            var now = DateTime.UtcNow;
            foreach (var t in file.Tournaments)
                Tournaments.Add(new PokerTournament(this, t, now));
        }

        public static World Load(string path, ILogger logger)
        {
            return new World(JsonConvert.DeserializeObject<WorldFile>(File.ReadAllText(path, Encoding.UTF8)), logger);
        }

        public string NewID(string kind)
        {
            return kind + "-" + (++lastID);
        }

        public void Register(string id, object o)
        {
            objects[id] = o;
        }

        public object Find(string id)
        {
            object o;
            if (!objects.TryGetValue(id, out o))
                new BaseError("No object " + id, ErrorType.TargetNotFound).Throw();
            return o;
        }

        public InstanceID<T> IDOf<T>(object o, string alias)
        {
            return new InstanceID<T>(objects.First(kv => kv.Value == o).Key, alias);
        }

        public Player FindPlayer(InstanceID<IPlayer> id)
        {
            return (Player)Find(id.ID);
        }

        public Player FindPlayer(string username)
        {
            return players[username];
        }

        public Player AddPlayer(string username, string password, PlayerContactInfoDTO contact, PlayerType type, string avatar = "", string avatarColor = "")
        {
            var player = new Player(this, username, type)
            {
                FirstName = contact.FirstName,
                LastName = contact.LastName,
                PhoneNumber = contact.PhoneNumber,
                Email = contact.Email,
                Avatar = avatar ?? "",
                AvatarColor = avatarColor ?? "",
            };
            Register(NewID("player"), player);
            player.ID = IDOf<IPlayer>(player, username);
            players[username] = player;
            passwords[username] = password;
            return player;
        }

        public void SetPassword(Player player, string password)
        {
            passwords[player.Username] = password;
        }

        public Organization OrganizationOf(InstanceID<IOrganization> id)
        {
            return (Organization)Find(id.ID);
        }

        public InstanceID<IOrganization> IDOf(Organization organization)
        {
            return IDOf<IOrganization>(organization, organization.Name);
        }

        public void Tick(DateTime now)
        {
            foreach (var tournament in Tournaments)
                tournament.Tick(now);
        }

        // IWorld, as the client calls it.

        public InstanceID<IPlayer> Login(string username, byte[] password)
        {
            Player player;
            string expected;
            if (!players.TryGetValue(username, out player) || !passwords.TryGetValue(username, out expected) ||
                expected != Encoding.UTF8.GetString(password) || player.PlayerType != PlayerType.Human)
                new BaseError("Invalid username or password", ErrorType.InvalidPassword).Throw();
            Session.Current.Player = player;
            return player.ID;
        }

        public InstanceID<IPlayer> CreateUser(string name, byte[] password, PlayerContactInfoDTO contactInfo)
        {
            if (string.IsNullOrWhiteSpace(name) || players.ContainsKey(name))
                new BaseError("The username " + name + " is taken", ErrorType.AlreadyExists).Throw();
            return AddPlayer(name, Encoding.UTF8.GetString(password), contactInfo, PlayerType.Human).ID;
        }

        public bool PasswordResetViaEmail(string email)
        {
            var player = players.Values.FirstOrDefault(p => p.PlayerType == PlayerType.Human &&
                (string.Equals(p.Username, email, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase)));
            if (player == null)
                new BaseError("No player " + email, ErrorType.InvalidUserName).Throw();
            Logger.Info(ObjectID.Null, "Mail to {0} <{1}>: a link to reset the password of {2} would go out now", player.FirstName, player.Email, player.Username);
            return true;
        }

        public IList<InstanceID<IOrganization>> GetPlayableOrganizations()
        {
            return Organizations.Where(o => !o.Inactive).Select(IDOf).ToList();
        }
    }
}
