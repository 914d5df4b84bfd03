/*
 * Stand-in for the game server: a poker tournament. Players register (Join), reserve a seat in a
 * future one, chat, and once it is live sit at tables filled with house players. Blinds rise on
 * the schedule from world.json; after each hand the registrations, leaderboard and chips follow
 * the tables. A player with no chips left has status Lost; the last player left has status Won.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SYNETOR.Actors.BaseClasses;
using SYNETOR.Online2;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerInterfaces;

namespace SYNETOR.Actors.PokerTable
{
    public class PokerTournament : SYNETOR.Online2.PokerTable.PokerTournament
    {
        private readonly World world;
        private readonly WorldFile.TournamentFile file;
        private readonly List<TexasHoldemTable> tables = new List<TexasHoldemTable>();

        [JsonIgnore]
        public InstanceID<ITournament> ID;

        public PokerTournament(World world, WorldFile.TournamentFile file, DateTime now)
        {
            this.world = world;
            this.file = file;
            var organization = (Organization)world.Find(file.Organization);
            Organization = world.IDOf(organization);
            Name = file.Name;
            Status = file.Status == "Live" ? TournamentStatus.Live
                : file.Status == "Registering" ? TournamentStatus.Registering : TournamentStatus.Published;
            StartTime = now.AddMinutes(file.StartInMinutes);
            Length = TimeSpan.FromMinutes(file.LengthMinutes);
            Location = file.Location;
            WelcomeMessage = file.WelcomeMessage;
            CanReserveSelf = file.CanReserveSelf;
            ReservationURL = file.ReservationURL;
            LogoSkin = file.LogoSkin;
            FloorSkin = file.FloorSkin;
            TableSkin = file.TableSkin;
            CardBackSkin = file.CardBackSkin;
            CardFrontSkin = file.CardFrontSkin;
            IsVisibilityPublic = true;
            CanAnyoneSpectate = true;
            IsRegistrationOpen = Status == TournamentStatus.Registering;
            MaxPlayersPerTable = file.SeatsPerTable;
            Blinds = file.Blinds.ToDictionary(b => TimeSpan.FromMinutes(b.AfterMinutes),
                b => new Blind { SmallBlind = b.SmallBlind, BigBlind = b.BigBlind, Ante = b.Ante });
            Ante = file.Blinds.Any(b => b.Ante > 0);
            Registrations = new Dictionary<InstanceID<IPlayer>, PokerTournamentRegistration>();
            Reservations = new List<InstanceID<IPlayer>>();
            Leaderboard = new List<InstanceID<IPlayer>>();
            TournamentChat = new List<string>();
            Tables = new List<InstanceID<ITournamentTable>>();
            ActiveTables = new List<InstanceID<ITournamentTable>>();
            LastEvent = new TournamentEventHolder();
            TableConfiguration = new PokerTableConfiguration
            {
                SmallestChip = 5,
                TurnTransitionTime = TimeSpan.FromSeconds(world.Timing.TurnTransitionSeconds),
                RoundTransitionTime = TimeSpan.FromSeconds(world.Timing.RoundTransitionSeconds),
                HasPlayTimeout = true,
                PlayTimeout = TimeSpan.FromSeconds(world.Timing.PlayTimeoutSeconds),
            };
            world.Register(world.NewID("tournament"), this);
            ID = world.IDOf<ITournament>(this, Name);

            foreach (var username in file.Registered)
                Register(world.FindPlayer(username), file.StartingChips);
            for (var i = 0; i < file.HousePlayers.Count; i++)
            {
                var house = world.AddPlayer(file.HousePlayers[i], Guid.NewGuid().ToString(),
                    new PlayerContactInfoDTO(file.HousePlayers[i], "", "", ""), PlayerType.AI);
                Register(house, i < file.HouseChips.Count && file.HouseChips[i] > 0 ? file.HouseChips[i] : file.StartingChips);
            }
            UpdateBlinds(now);
            if (Status == TournamentStatus.Live)
                Start();
        }

        public bool IsJoinable(bool spectator)
        {
            if (spectator)
                return (Status == TournamentStatus.Live || Status == TournamentStatus.Pause) && CanAnyoneSpectate;
            return Status == TournamentStatus.Registering || Status == TournamentStatus.Waiting ||
                Status == TournamentStatus.Live || Status == TournamentStatus.Pause;
        }

        public TournamentDTO ToDTO(InstanceID<IPlayer> player)
        {
            var organization = world.OrganizationOf(Organization);
            return new TournamentDTO
            {
                TournamentID = ID,
                TournamentName = Name,
                OrganizationName = organization.Name,
                Location = Location,
                ContactNumber = organization.ContactNumber,
                ContactEmail = organization.ContactEmail,
                ReservationURL = ReservationURL,
                StartTime = StartTime,
                Length = Length,
                Status = Status,
                CanReserveSelf = CanReserveSelf,
                IsReserved = Reservations.Contains(player),
            };
        }

        public Blind CurrentBlind()
        {
            return Blinds[LastBlindRaise];
        }

        public PokerTournamentRegistration RegistrationOf(InstanceID<IPlayer> player)
        {
            return Registrations[player];
        }

        private void Register(Player player, int chips)
        {
            Registrations[player.ID] = new PokerTournamentRegistration { Status = TournamentPlayerStatus.Waiting, Chips = chips };
            UpdateStandings();
        }

        private void Start()
        {
            Status = TournamentStatus.Live;
            IsRegistrationOpen = false;
            foreach (var player in Registrations.Keys.ToList())
                Seat(player);
        }

        private void Seat(InstanceID<IPlayer> player)
        {
            var registration = Registrations[player];
            if (registration.Status != TournamentPlayerStatus.Waiting)
                return;
            var table = tables.FirstOrDefault(t => !t.Completed && t.Seats.Count < MaxPlayersPerTable);
            if (table == null)
            {
                table = new TexasHoldemTable(world, this, "Table " + (tables.Count + 1), file.Deck);
                tables.Add(table);
            }
            table.Sit(player);
            registration.Status = TournamentPlayerStatus.Playing;
            registration.CurrentTable = table.ID;
            UpdateStandings();
        }

        public override bool Join()
        {
            var player = Session.Current.Player;
            if (!Registrations.ContainsKey(player.ID))
                Register(player, file.StartingChips);
            if (Status == TournamentStatus.Live)
                Seat(player.ID);
            return true;
        }

        public override bool UpdateKey()
        {
            var player = Session.Current.Player.ID;
            if (Status == TournamentStatus.Live && Registrations.ContainsKey(player))
                Seat(player);
            return true;
        }

        public override bool Chat(string chatString)
        {
            TournamentChat.Add(Csv.Line("Time", DateTime.UtcNow.Ticks, "Username", Session.Current.Player.Username) + ",Text," + chatString);
            return true;
        }

        public override bool ReserveSelf()
        {
            var player = Session.Current.Player.ID;
            if (CanReserveSelf && !Reservations.Contains(player))
                Reservations.Add(player);
            return CanReserveSelf;
        }

        public override bool ReserveSelfRemove()
        {
            return Reservations.Remove(Session.Current.Player.ID);
        }

        public override TournamentDTO GetTournamentDTO(InstanceID<IPlayer> playerID)
        {
            return ToDTO(playerID);
        }

        public void Tick(DateTime now)
        {
            if (Status == TournamentStatus.Registering && now >= StartTime)
                Start();
            if (Status != TournamentStatus.Live)
                return;
            UpdateBlinds(now);
            foreach (var table in tables.ToList())
                table.Tick(now);
        }

        private void UpdateBlinds(DateTime now)
        {
            // Whole seconds, so that the tournament changes, and is pushed, once a second and not each tick.
            TournamentTime = now > StartTime ? TimeSpan.FromSeconds(Math.Floor((now - StartTime).TotalSeconds)) : TimeSpan.Zero;
            var levels = Blinds.Keys.OrderBy(k => k).ToList();
            LastBlindRaise = levels.LastOrDefault(k => k <= TournamentTime);
            NextBlindRaise = levels.FirstOrDefault(k => k > TournamentTime);
            if (NextBlindRaise <= LastBlindRaise)
                NextBlindRaise = LastBlindRaise;
        }

        /// <summary>
        /// Takes the chips each player has after a hand; a player with none left is out.
        /// </summary>
        public void HandEnded(TexasHoldemTable table, IDictionary<InstanceID<IPlayer>, int> chips)
        {
            var left = Registrations.Count(r => r.Value.Status != TournamentPlayerStatus.Lost && (!chips.ContainsKey(r.Key) || chips[r.Key] > 0));
            foreach (var entry in chips)
            {
                var registration = Registrations[entry.Key];
                registration.Chips = entry.Value;
                if (entry.Value == 0)
                {
                    registration.Status = TournamentPlayerStatus.Lost;
                    registration.Ranking = left + 1;
                    table.Leave(entry.Key);
                }
            }
            var playing = Registrations.Where(r => r.Value.Status != TournamentPlayerStatus.Lost).ToList();
            if (playing.Count == 1)
            {
                playing[0].Value.Status = TournamentPlayerStatus.Won;
                Status = TournamentStatus.Finished;
                foreach (var t in tables)
                    t.Close();
                ActiveTables.Clear();
            }
            UpdateStandings();
        }

        private void UpdateStandings()
        {
            Leaderboard = Registrations.OrderBy(r => r.Value.Status == TournamentPlayerStatus.Lost ? r.Value.Ranking : 0)
                .ThenByDescending(r => r.Value.Chips).Select(r => r.Key).ToList();
            var rank = 0;
            foreach (var player in Leaderboard)
                if (Registrations[player].Status != TournamentPlayerStatus.Lost)
                    Registrations[player].Ranking = ++rank;
            var stacks = Registrations.Values.Where(r => r.Status != TournamentPlayerStatus.Lost).Select(r => r.Chips).ToList();
            MaxStack = stacks.DefaultIfEmpty().Max();
            MinStack = stacks.DefaultIfEmpty().Min();
            MinStackRank = rank;
            AverageChips = stacks.Count == 0 ? 0 : (int)stacks.Average();
        }
    }

    /// <summary>
    /// The comma-separated key,value lines of the chats, quoting a value that holds a comma.
    /// </summary>
    public static class Csv
    {
        public static string Line(params object[] pairs)
        {
            return string.Join(",", pairs.Select(p =>
            {
                var text = Convert.ToString(p, System.Globalization.CultureInfo.InvariantCulture);
                return text.IndexOfAny(new[] { ',', '"' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
            }));
        }
    }
}
