/*
 * A 192-bit identifier held as three unsigned 64-bit words, whose lowest 16 bits act as a type
 * tag. An ID is made at random by CreateNew or derived from a string by Hash. It can also be
 * rebuilt from a 48-character hex string, a 24-byte buffer, a BinaryReader or a stream. Equality
 * and ordering compare l1, then l2, then l3 as unsigned numbers, and no method changes the words
 * after construction.
 */
#region Using Directives

using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace Lanlavel.Base
{
    [Serializable]
    [Immutable]
    [ReferenceLess]
    public struct ObjectID : IComparable<ObjectID>, IEquatable<ObjectID>
    {
        #region Public Constants

        /// <summary>
        /// Three words of 16 hex digits each: the exact length ToString produces and the minimum
        /// the string constructor accepts.
        /// </summary>
        public const int STRING_LENGTH = 48;
        public const int BYTE_LENGTH = 24;
        public const UInt16 HANDLE_TYPE = 0xFFFE;
        public const UInt16 SESSION_TYPE = 0xFFFF;

        #endregion

        #region Constants

        /// <summary>
        /// All three words are zero, the same as default(ObjectID), so IsNull and IsWild are both
        /// true for it.
        /// </summary>
        public static ObjectID Null = new ObjectID();

        /// <summary>
        /// Only l3 is set, so TypeID is the low 16 bits of 0x10001, which is 1, and IsWild is false
        /// because bit 16 is set.
        /// </summary>
        public static ObjectID OwnerUser = new ObjectID(0, 0, 0x10001);
        public static ObjectID OwnerGroup = new ObjectID(0, 0, 0x10002);
        #endregion

        #region Private Fields

        /// <summary>
        /// l1 is the most significant word for ordering and text output, and the low 16 bits of l3
        /// hold the type tag.
        /// </summary>
        private UInt64 l1, l2, l3;

        #endregion

        #region Constructors

        /// <summary>
        /// Parses the first 48 characters as three 16-digit hex words and ignores any extra
        /// characters. A null, short or non-hex string surfaces as ArgumentException rather than
        /// the underlying error.
        /// </summary>
        public ObjectID(string id)
        {
            try
            {
                l1 = UInt64.Parse(id.Substring(0, 16), NumberStyles.HexNumber);
                l2 = UInt64.Parse(id.Substring(16, 16), NumberStyles.HexNumber);
                l3 = UInt64.Parse(id.Substring(32, 16), NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                throw new ArgumentException("Invalid ObjectID");
            }
        }

        public ObjectID(UInt64 l1, UInt64 l2, UInt64 l3)
        {
            this.l1 = l1;
            this.l2 = l2;
            this.l3 = l3;
        }

        /// <summary>
        /// Reads 24 bytes from index in whatever byte order BinaryUtils.UInt64FromBytes uses.
        /// ToByteArray writes through BinaryUtils.ToBytes at the same offsets.
        /// </summary>
        public ObjectID(byte[] b, int index = 0)
        {
            l1 = BinaryUtils.UInt64FromBytes(b, index);
            l2 = BinaryUtils.UInt64FromBytes(b, index + 8);
            l3 = BinaryUtils.UInt64FromBytes(b, index + 16);
        }

        public ObjectID(ByteBuffer b, int index = 0)
        {
            l1 = BinaryUtils.UInt64FromBytes(b.Data, b.Offset + index);
            l2 = BinaryUtils.UInt64FromBytes(b.Data, b.Offset + index + 8);
            l3 = BinaryUtils.UInt64FromBytes(b.Data, b.Offset + index + 16);
        }

        /// <summary>
        /// Builds a type-only ID: l1 and l2 are zero and l3 equals type, so IsWild holds and TypeID
        /// returns type.
        /// </summary>
        public ObjectID(UInt16 type)
        {
            l1 = 0;
            l2 = 0;
            l3 = type;
        }
        #endregion

        #region Public Methods

        public byte[] ToByteArray()
        {
            byte[] b = new byte[BYTE_LENGTH];
            BinaryUtils.ToBytes(l1, b, 0);
            BinaryUtils.ToBytes(l2, b, 8);
            BinaryUtils.ToBytes(l3, b, 16);
            return b;
        }

        /// <summary>
        /// Writes into the caller's array at index and returns that same array, so the caller must
        /// leave 24 bytes of room.
        /// </summary>
        public byte[] ToByteArray(byte[] b, int index)
        {
            BinaryUtils.ToBytes(l1, b, index);
            BinaryUtils.ToBytes(l2, b, index + 8);
            BinaryUtils.ToBytes(l3, b, index + 16);
            return b;
        }

        /// <summary>
        /// For example, l3 = 0x0000ABCD1234FFFE gives TypeID 0xFFFE, which equals HANDLE_TYPE.
        /// </summary>
        public UInt16 TypeID { get { return (UInt16)(l3 & 0xFFFF); } }

        /// <summary>
        /// Always 48 uppercase hex characters, which the string constructor parses back to an equal
        /// ID.
        /// </summary>
        public override string ToString()
        {
            return l1.ToString("X16") + l2.ToString("X16") + l3.ToString("X16");
        }

        public bool IsNull
        {
            get
            {
                return l1 == 0 && l2 == 0 && l3 == 0;
            }
        }

        /// <summary>
        /// Only bits 16–31 of l3 are tested, so Null and every ID built by ObjectID(UInt16) are
        /// wild.
        /// </summary>
        public bool IsWild
        {
            get
            {
                return l1 == 0 && l2 == 0 && (l3 & 0xFFFF0000) == 0;
            }
        }

        /// <summary>
        /// Lexicographic: l2 decides only when l1 ties, and l3 only when both tie. CompareTo
        /// follows the same rule.
        /// </summary>
        public static bool operator <(ObjectID id1, ObjectID id2)
        {
            return id1.l1 == id2.l1 ? (id1.l2 == id2.l2 ? id1.l3 < id2.l3 : id1.l2 < id2.l2) : id1.l1 < id2.l1;
        }

        public static bool operator <=(ObjectID id1, ObjectID id2)
        {
            return id1.l1 == id2.l1 ? (id1.l2 == id2.l2 ? id1.l3 <= id2.l3 : id1.l2 <= id2.l2) : id1.l1 <= id2.l1;
        }

        public static bool operator >(ObjectID id1, ObjectID id2)
        {
            return id1.l1 == id2.l1 ? (id1.l2 == id2.l2 ? id1.l3 > id2.l3 : id1.l2 > id2.l2) : id1.l1 > id2.l1;
        }

        public static bool operator >=(ObjectID id1, ObjectID id2)
        {
            return id1.l1 == id2.l1 ? (id1.l2 == id2.l2 ? id1.l3 >= id2.l3 : id1.l2 >= id2.l2) : id1.l1 >= id2.l1;
        }

        public static bool operator ==(ObjectID id1, ObjectID id2)
        {
            return id1.l1 == id2.l1 && id1.l2 == id2.l2 && id1.l3 == id2.l3;
        }

        public static bool operator !=(ObjectID id1, ObjectID id2)
        {
            return id1.l1 != id2.l1 || id1.l2 != id2.l2 || id1.l3 != id2.l3;
        }

        public override bool Equals(object o)
        {
            if (o is ObjectID)
                return this == (ObjectID)o;
            else
                return false;
        }

        public bool Equals(ObjectID id2)
        {
            return l1 == id2.l1 && l2 == id2.l2 && l3 == id2.l3;
        }

        public int CompareTo(ObjectID o)
        {
            if (l1 == o.l1)
            {
                if (l2 == o.l2)
                {
                    if (l3 == o.l3)
                        return 0;
                    else
                        return l3 < o.l3 ? -1 : 1;
                }
                else
                    return l2 < o.l2 ? -1 : 1;
            }
            else
                return l1 < o.l1 ? -1 : 1;
        }

        /// <summary>
        /// XORs the three words together, then folds the 64-bit result into 32 bits, so equal IDs
        /// always hash equal.
        /// </summary>
        public override int GetHashCode()
        {
            UInt64 x = l1 ^ l2 ^ l3;
            return (int)(x >> 32) ^ (int)x;
        }

        #endregion

        #region Static Methods

        public static ObjectID CreateNew(UInt16 typeID)
        {
            return CreateNew(typeID, CryptoRandom.Instance);
        }

        /// <summary>
        /// The low 16 bits of the third random word are replaced by typeID, so TypeID returns
        /// typeID and the other 176 bits are random.
        /// </summary>
        public static ObjectID CreateNew(UInt16 typeID, CryptoRandom random)
        {
            return new ObjectID(random.NextUInt64(), random.NextUInt64(), (random.NextUInt64() & 0xFFFFFFFFFFFF0000) | typeID);
        }

        /// <summary>
        /// The same key and typeID always give the same ID. The 20-byte SHA-1 digest of the UTF-8
        /// key fills l1 from bytes 0–7 and l2 from bytes 8–15, both big-endian.
        /// </summary>
        public static ObjectID Hash(string key, UInt16 typeID)
        {
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(key));
            sha1.Dispose();

            UInt64 tl1 = hash[0];
            tl1 <<= 8; tl1 |= hash[1];
            tl1 <<= 8; tl1 |= hash[2];
            tl1 <<= 8; tl1 |= hash[3];
            tl1 <<= 8; tl1 |= hash[4];
            tl1 <<= 8; tl1 |= hash[5];
            tl1 <<= 8; tl1 |= hash[6];
            tl1 <<= 8; tl1 |= hash[7];

            UInt64 tl2 = hash[8];
            tl2 <<= 8; tl2 |= hash[9];
            tl2 <<= 8; tl2 |= hash[10];
            tl2 <<= 8; tl2 |= hash[11];
            tl2 <<= 8; tl2 |= hash[12];
            tl2 <<= 8; tl2 |= hash[13];
            tl2 <<= 8; tl2 |= hash[14];
            tl2 <<= 8; tl2 |= hash[15];

            UInt64 tl3 = hash[16];
            tl3 <<= 8; tl3 |= hash[17];
            tl3 <<= 8; tl3 |= hash[18];
            tl3 <<= 8; tl3 |= hash[19];
            // Shifting by 32 moves bytes 16–19 into the top half of l3. typeID fills bits 0–15 and
            // bits 16–31 stay zero.
            tl3 <<= 32; tl3 |= typeID;

            return new ObjectID(tl1, tl2, tl3);
        }

        /// <summary>
        /// Reads three UInt64 values in BinaryReader's little-endian order, matching
        /// Write(BinaryWriter); this path bypasses BinaryUtils.
        /// </summary>
        public static ObjectID Read(BinaryReader reader)
        {
            return new ObjectID()
            {
                l1 = reader.ReadUInt64(),
                l2 = reader.ReadUInt64(),
                l3 = reader.ReadUInt64(),
            };
        }

        public static ObjectID Read(Stream stream)
        {
            byte[] b = new byte[BYTE_LENGTH];
            int read = 0, count;
            // Stream.Read may return fewer bytes than asked, so the loop repeats until 24 bytes
            // arrive or it returns 0. A short stream raises EndOfStreamException.
            while (read < BYTE_LENGTH && (count = stream.Read(b, read, BYTE_LENGTH - read)) > 0)
                read += count;
            if (read < BYTE_LENGTH)
                throw new EndOfStreamException();
            return new ObjectID(b);
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(l1);
            writer.Write(l2);
            writer.Write(l3);
        }

        public void Write(Stream stream)
        {
            stream.Write(ToByteArray(), 0, BYTE_LENGTH);
        }
        #endregion
    }
}
