/*
 * Represents a card as an integer ID and derives its kind, colour and value from that number, with
 * a negative ID meaning a face-down card. Within each block of 64 IDs, 0–51 are the standard cards
 * in four runs of 13, and 52 and 53 are the two jokers. Every property reduces the ID modulo 64
 * first, so cards from several decks decode the same way. IDFromString turns text tags into IDs,
 * and a card dealt from a deck also records its round, owner and position, which take part in
 * equality.
 */
using System;

using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Cards2 {
    [Serializable]
    public class PlayingCard : IEquatable<PlayingCard> {
        public PlayingCard(string cardTag) {
            ID = IDFromString(cardTag);
        }
        public PlayingCard(int cardID, InstanceID<IRound> roundID, InstanceID<IPlayer> owner, int ownerIndex) {
            ID = cardID;
            RoundID = roundID;
            OwnerID = owner;
            OwnerIndex = ownerIndex;
        }
        public PlayingCard(int cardID) {
            ID = cardID;
        }

        private int p_id;
        public int ID {
            get { return p_id; }
            protected set { p_id = value; }
        }

        private InstanceID<IRound> p_roundID;
        public InstanceID<IRound> RoundID {
            get { return p_roundID; }
            protected set { p_roundID = value; }
        }

        private InstanceID<IPlayer> p_owner;
        public InstanceID<IPlayer> OwnerID {
            get { return p_owner; }
            protected set { p_owner = value; }
        }

        private int p_ownerIndex;
        public int OwnerIndex {
            get { return p_ownerIndex; }
            protected set { p_ownerIndex = value; }
        }

        /// <summary>
        /// Any non-negative ID counts as face-up; -1, produced from the tag "X", marks a hidden
        /// card.
        /// </summary>
        public bool Visible {
            get { return (ID >= 0); }
        }

        /// <summary>
        /// Reads Value, so a hidden or out-of-range ID throws InvalidCardException instead of
        /// returning false.
        /// </summary>
        public bool Wildcard {
            get { return (Value == CardValue.Joker); }
        }

        public CardKind Kind {
            get {
                int id = ID;
                if (id < 0) {
                    throw new InvalidCardException();
                }
                // Drops the deck number that Deck adds (64 per deck), so 104 becomes 40. After
                // this, IDs above 53 throw, and 52 or 53 give Other.
                id %= 64;
                if (id > 53) {
                    throw new InvalidCardException();
                } else if (id > 52) {
                    return CardKind.Other;
                }
                // Each kind covers 13 consecutive IDs, e.g. 40 / 13 = 3.
                return (CardKind)(id / 13);
            }
        }

        public CardColor Color {
            get {
                int id = ID;
                if (id < 0) {
                    throw new InvalidCardException();
                }
                id %= 64;
                if (id == 52) {
                    return CardColor.Black;
                } else if (id == 53) {
                    return CardColor.Red;
                } else if (id > 53) {
                    throw new InvalidCardException();
                } else if (id < 26) {
                    return CardColor.Black;
                } else {
                    return CardColor.Red;
                }
            }
        }

        public CardValue Value {
            get {
                int id = ID;
                if (id < 0) {
                    throw new InvalidCardException();
                }
                id %= 64;
                if (id == 52 || id == 53) {
                    return CardValue.Joker;
                } else if (id > 53) {
                    throw new InvalidCardException();
                }
                // The rank is the position within its run of 13, e.g. 40 % 13 = 1, the same offset
                // that IDFromString adds for '3'.
                return (CardValue)(id % 13);
            }
        }

        #region String parsing
        /// <summary>
        /// Reads the first character as the rank and the second as the kind. "X" gives -1, "EB" and
        /// "ER", the black and the red joker as ToString writes them, give 52 and 53, and any other pair gives the kind base plus the rank offset, e.g.
        /// "3H" = 39 + 1 = 40. Characters after the second are ignored, and a tag shorter than two
        /// characters throws IndexOutOfRangeException.
        /// </summary>
        public static int IDFromString(string tag) {
            if (tag == "X") {
                return -1;
            }
            char f = tag[0];
            char k = tag[1];
            if (f == 'E') {
                if (k == 'B') {
                    return 52;
                } else if (k == 'R') {
                    return 53;
                }
                throw new InvalidCardException("Invalid card " + tag);
            }
            int kind;
            if (k == 'S') {
                kind = 0;
            } else if (k == 'C') {
                kind = 13;
            } else if (k == 'D') {
                kind = 26;
            } else if (k == 'H') {
                kind = 39;
            } else {
                throw new InvalidCardException("Invalid kind tag: " + k);
            }
            if (f == '2') {
                return kind + 0;
            } else if (f == '3') {
                return kind + 1;
            } else if (f == '4') {
                return kind + 2;
            } else if (f == '5') {
                return kind + 3;
            } else if (f == '6') {
                return kind + 4;
            } else if (f == '7') {
                return kind + 5;
            } else if (f == '8') {
                return kind + 6;
            } else if (f == '9') {
                return kind + 7;
            } else if (f == 'T') {
                return kind + 8;
            } else if (f == 'J') {
                return kind + 9;
            } else if (f == 'Q') {
                return kind + 10;
            } else if (f == 'K') {
                return kind + 11;
            } else if (f == 'A') {
                return kind + 12;
            }
            throw new InvalidCardException();
        }
        
        public override string ToString() {
            int id = ID;
            if (id < 0) {
                return "X";
            }
            CardValue value = Value;
            if (value == CardValue.Joker) {
                // A joker is written as "E" plus the first letter of its colour name.
                return "E" + Color.ToString()[0];
            } else if ((int)value < 8) {
                return ((int)(value + 2)).ToString() + Kind.ToString()[0];
            }
            return value.ToString()[0].ToString() + Kind.ToString()[0];
        }

        public string ToFriendlyString() {
            int id = ID;
            if (id < 0) {
                return "<Turned over>";
            }
            CardValue value = Value;
            if (value == CardValue.Joker) {
                return Color + " Joker";
            }
            return string.Format("{0} of {1}", value, Kind);
        }
        #endregion

        public override bool Equals(object obj) {
            if (obj is PlayingCard) {
                return Equals((PlayingCard)obj);
            }
            return false;
        }
        /// <summary>
        /// Cards are equal only when ID, round, owner and owner index all match, so the same face
        /// dealt to different players or rounds compares unequal.
        /// </summary>
        public virtual bool Equals(PlayingCard card) {
            return ID == card.ID &&
                RoundID == card.RoundID &&
                OwnerID == card.OwnerID &&
                OwnerIndex == card.OwnerIndex;
        }

        /// <summary>
        /// Hashing on ID alone stays consistent with Equals, since equal cards always share an ID.
        /// </summary>
        public override int GetHashCode() {
            return ID.GetHashCode();
        }
    }
}
