using System;
using System.Globalization;

namespace Lanlavel.Base {
  /// <summary>
  ///   Describes a 16 byte unique identifier.
  /// </summary>
  [Serializable]
  [ReferenceLess]
  [Immutable]
  public struct VersionID: IComparable<VersionID> {
    static public VersionID Null = new VersionID();
    static public VersionID Latest = new VersionID(UInt64.MaxValue, UInt64.MaxValue);

    /// <summary>
    ///   The string length of the hex id, a 16 byte [128bit] unique identifier.
    /// </summary>
    public const int STRING_LENGTH = 32;
    /// <summary>
    ///   The byte length of the id, a 16 byte [128bit] unique identifier.
    /// </summary>
    public const int BYTE_LENGTH = 16;

    private ulong l1;
    private ulong l2;

    /// <summary>
    ///   Creates a data version id from a string.
    /// </summary>
    /// <param name="id">String description of the data version id [general 32 hex character]
    ///   string.</param>
    public VersionID(string id) {
      this.l1     = ulong.Parse(id.Substring(0, 16), NumberStyles.HexNumber);
      this.l2     = ulong.Parse(id.Substring(16, 16), NumberStyles.HexNumber);
    }

    /// <summary>
    ///   Creates a data version id from a byte array.
    /// </summary>
    /// <param name="data">Byte array with a data version id.</param>
    /// <param name="index">Byte array index.</param>
    public VersionID(Byte[] data, int index = 0) {
      l1 = BinaryUtils.UInt64FromBytes(data, index);
      l2 = BinaryUtils.UInt64FromBytes(data, index + 8);
    }

    /// <summary>
    ///   Creates a data version id from a ByteBuffer.
    /// </summary>
    /// <param name="data">Byte array with a data version id.</param>
    /// <param name="index">Byte array index.</param>
    public VersionID(ByteBuffer data, int index = 0) {
      l1 = BinaryUtils.UInt64FromBytes(data.Data, data.Offset + index);
      l2 = BinaryUtils.UInt64FromBytes(data.Data, data.Offset + index + 8);
    }

    /// <summary>
    ///   Creates a data version id from its two halves.
    /// </summary>
    /// <param name="l1">High half of the data version id.</param>
    /// <param name="l2">Low half of the data version id.</param>
    public VersionID(ulong l1, ulong l2) {
      this.l1 = l1;
      this.l2 = l2;
    }

    /// <summary>
    ///   Returns the byte array representation of a data version id.
    /// </summary>
    /// <returns>Byte array of a data version id.</returns>
    public byte[] ToByteArray() {
      var b = new byte[BYTE_LENGTH];

      BinaryUtils.ToBytes(l1, b, 0);
      BinaryUtils.ToBytes(l2, b, 8);

      return b;
    }

    /// <summary>
    ///   Returns the byte array representation of a data version id.
    /// </summary>
    /// <returns>Byte array of a data version id.</returns>
    public byte[] ToByteArray(byte[] b, int index) {
      BinaryUtils.ToBytes(l1, b, index);
      BinaryUtils.ToBytes(l2, b, index + 8);

      return b;
    }

    /// <summary>
    ///   String version of the id. Contains 128 bits [32 Hex Characters].
    /// </summary>
    /// <returns>String representation of the version id.</returns>
    public override string ToString(){
      return l1.ToString("X16") + l2.ToString("X16");
    }

    public bool IsNull {
      get{ return l1 == 0 && l2 == 0; }
    }

    public static bool operator< (VersionID id1, VersionID id2) {
      if(id1.l1 == id2.l1)
        return id1.l2 < id2.l2;
      return id1.l1 < id2.l1;
    }

    public static bool operator<= (VersionID id1, VersionID id2) {
      if(id1.l1 == id2.l1)
        return id1.l2 <= id2.l2;
      return id1.l1 <= id2.l1;
    }

    public static bool operator> (VersionID id1, VersionID id2) {
      if(id1.l1 == id2.l1)
        return id1.l2 > id2.l2;
      return id1.l1 > id2.l1;
    }

    public static bool operator>= (VersionID id1, VersionID id2) {
      if(id1.l1 == id2.l1)
        return id1.l2 >= id2.l2;
      return id1.l1 >= id2.l1;
    }

    public static bool operator== (VersionID id1, VersionID id2) {
      return id1.l1 == id2.l1 && id1.l2 == id2.l2;
    }

    public static bool operator!= (VersionID id1, VersionID id2) {
      return id1.l1 != id2.l1 || id1.l2 != id2.l2;
    }

    public static VersionID operator- (VersionID id1, TimeSpan ts) {
      return new VersionID(id1.l1 - (ulong)ts.Ticks, id1.l2);
    }

    public override bool Equals(object o) {
      if(o is VersionID)
        return this == (VersionID)o;
      return false;
    }

    public override int GetHashCode() {
      var h = l1 ^ l2;
      return (int)(h >> 32) ^ (int)h;
    }

    public bool IsLatest {
      get{ return l1 == UInt64.MaxValue && l2 == UInt64.MaxValue; }
    }

    public int CompareTo(VersionID o) {
      if(l1 == o.l1) {
        if(l2 == o.l2)
          return 0;
        return l2 < o.l2 ? -1 : 1;
      }
      return l1 < o.l1 ? -1 : 1;
    }
  }
}
