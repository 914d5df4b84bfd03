/*
 * Plain objects that calls hand back to the client: a tournament as the calendar lists it, a skin
 * image, and a player's contact details.
 */
using System;
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Online2.DTO {
    public class TournamentDTO {
        /// <summary>
        /// Travels as one string, the ID with '|' and the alias when set, through
        /// InstanceIDConverter.
        /// </summary>
        public InstanceID<ITournament> TournamentID { get; set; }
        public string TournamentName { get; set; }
        public string OrganizationName { get; set; }
        public string Location { get; set; }
        public string ContactNumber { get; set; }
        public string ContactEmail { get; set; }
        public string ReservationURL { get; set; }
        /// <summary>
        /// In UTC.
        /// </summary>
        public DateTime StartTime { get; set; }
        public TimeSpan Length { get; set; }
        public TournamentStatus Status { get; set; }
        public bool CanReserveSelf { get; set; }
        public bool IsReserved { get; set; }
    }

    public class ImageDTO {
        public string CheckSum { get; set; }
        public string ImageURL { get; set; }
    }

    public class PlayerContactInfoDTO {
        /// <summary>
        /// The type has no parameterless constructor, so Newtonsoft.Json builds it by calling this
        /// one. It matches JSON property names to the parameter names without regard to case.
        /// </summary>
        public PlayerContactInfoDTO(string firstName, string lastName, string phoneNumber, string email) {
            FirstName = firstName;
            LastName = lastName;
            PhoneNumber = phoneNumber;
            Email = email;
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Has no members, so it carries no data beyond its type.
    /// </summary>
    public class RoleDTO {
    }

    public class CheckpointsDTO {
    }
}
