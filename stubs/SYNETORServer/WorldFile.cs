/*
 * Stand-in for the game server: the shape of world.json. Times are offsets from the moment the
 * stand-in starts, so the calendar always has tournaments around today.
 */
using System.Collections.Generic;
using SYNETOR.Online2.DTO;

namespace SYNETOR.Actors
{
    public class WorldFile
    {
        public TimingFile Timing = new TimingFile();
        public List<PlayerFile> Players = new List<PlayerFile>();
        public List<OrganizationFile> Organizations = new List<OrganizationFile>();
        public List<TournamentFile> Tournaments = new List<TournamentFile>();

        public class TimingFile
        {
            public double HouseActSeconds = 1;
            public double PlayTimeoutSeconds = 20;
            public double TurnTransitionSeconds = 1;
            public double RoundTransitionSeconds = 3;
        }

        public class PlayerFile
        {
            public string Username, Password, FirstName, LastName, PhoneNumber, Email, Avatar, AvatarColor;
        }

        public class OrganizationFile
        {
            public string ID, Name, ContactNumber, ContactEmail;
            public bool Inactive;
            public Dictionary<string, ImageDTO> LogoSkins = new Dictionary<string, ImageDTO>();
            public Dictionary<string, ImageDTO> FloorSkins = new Dictionary<string, ImageDTO>();
            public Dictionary<string, ImageDTO> TableSkins = new Dictionary<string, ImageDTO>();
            public Dictionary<string, ImageDTO> CardBackSkins = new Dictionary<string, ImageDTO>();
            public Dictionary<string, ImageDTO> CardFrontSkins = new Dictionary<string, ImageDTO>();
        }

        public class BlindFile
        {
            public double AfterMinutes;
            public int SmallBlind, BigBlind, Ante;
        }

        public class TournamentFile
        {
            public string Organization, Name, Location, ContactNumber, ContactEmail, ReservationURL, WelcomeMessage;
            /// <summary>
            /// Published (shown and reservable), Registering or Live.
            /// </summary>
            public string Status = "Published";
            public double StartInMinutes;
            public double LengthMinutes = 180;
            public int StartingChips = 5000;
            public bool CanReserveSelf;
            public int SeatsPerTable = 6;
            /// <summary>
            /// House players who play by themselves, each with its own stack (StartingChips when 0).
            /// </summary>
            public List<string> HousePlayers = new List<string>();
            public List<int> HouseChips = new List<int>();
            /// <summary>
            /// Players registered from the start.
            /// </summary>
            public List<string> Registered = new List<string>();
            public List<BlindFile> Blinds = new List<BlindFile>();
            public string LogoSkin = "", FloorSkin = "", TableSkin = "", CardBackSkin = "", CardFrontSkin = "";
            /// <summary>
            /// Cards dealt first in every round, for a table whose hands must come out the same.
            /// </summary>
            public List<string> Deck = new List<string>();
        }
    }
}
