using System;
using System.IO;
using System.Text;

namespace Lanlavel.Base {
  /// <summary>
  ///   Collection of utility and helper methods for endian free data serialization.
  /// </summary>
  public abstract class BinaryUtils {
    /// <summary>
    ///   Serializes a two byte value into a buffer using
    ///   little endian byte ordering.
    /// </summary>
    /// <param name="l">Value to convert into an array of bytes.</param>
    /// <param name="b">Buffer to write the value to.</param>
    /// <param name="index">Index into the buffer to start the write at.</param>
    /// <returns>Returns the maniupulated buffer</returns>
    public static byte[] ToBytes(short l, byte[] b, int index = 0) {

      b[index]     = (byte)(l);
      b[index + 1] = (byte)(l >> 8);

      return b;
    }

    /// <summary>
    ///   Serializes a two byte value into a buffer using
    ///   little endian byte ordering.
    /// </summary>
    /// <param name="l">Value to convert into an array of bytes.</param>
    /// <param name="b">Buffer to write the value to.</param>
    /// <param name="index">Index into the buffer to start the write at.</param>
    /// <returns>Returns the maniupulated buffer</returns>
    public static byte[] ToBytes(ushort l, byte[] b, int index = 0) {
      b[index]     = (byte)(l);
      b[index + 1] = (byte)(l >> 8);

      return b;
    }

    /// <summary>
    ///   Serializes a four byte value into a buffer using
    ///   little endian byte ordering.
    /// </summary>
    /// <param name="l">Value to convert into an array of bytes.</param>
    /// <param name="b">Buffer to write the value to.</param>
    /// <param name="index">Index into the buffer to start the write at.</param>
    /// <returns>Returns the maniupulated buffer</returns>
    public static byte[] ToBytes(int l, byte[] b, int index = 0) {
      b[index]     = (byte)(l);
      b[index + 1] = (byte)(l >> 8);
      b[index + 2] = (byte)(l >> 16);
      b[index + 3] = (byte)(l >> 24);
      return b;
    }

    /// <summary>
    ///   Serializes a four byte value into a buffer using
    ///   little endian byte ordering.
    /// </summary>
    /// <param name="l">Value to convert into an array of bytes.</param>
    /// <param name="b">Buffer to write the value to.</param>
    /// <param name="index">Index into the buffer to start the write at.</param>
    /// <returns>Returns the maniupulated buffer</returns>
    public static byte[] ToBytes(uint l, byte[] b, int index = 0) {
      b[index]     = (byte)(l);
      b[index + 1] = (byte)(l >> 8);
      b[index + 2] = (byte)(l >> 16);
      b[index + 3] = (byte)(l >> 24);
      return b;
    }

    /// <summary>
    ///   Serializes a eight byte value into a buffer using
    ///   little endian byte ordering.
    /// </summary>
    /// <param name="l">Value to convert into an array of bytes.</param>
    /// <param name="b">Buffer to write the value to.</param>
    /// <param name="index">Index into the buffer to start the write at.</param>
    /// <returns>Returns the maniupulated buffer</returns>
    public static byte[] ToBytes(long l, byte[] b, int index = 0) {
      b[index + 0] = (byte)(l);
      b[index + 1] = (byte)(l >> 8);
      b[index + 2] = (byte)(l >> 16);
      b[index + 3] = (byte)(l >> 24);
      b[index + 4] = (byte)(l >> 32);
      b[index + 5] = (byte)(l >> 40);
      b[index + 6] = (byte)(l >> 48);
      b[index + 7] = (byte)(l >> 56);

      return b;
    }

    /// <summary>
    ///   Serializes a eight byte value into a buffer using
    ///   little endian byte ordering.
    /// </summary>
    /// <param name="l">Value to convert into an array of bytes.</param>
    /// <param name="b">Buffer to write the value to.</param>
    /// <param name="index">Index into the buffer to start the write at.</param>
    /// <returns>Returns the maniupulated buffer</returns>
    public static byte[] ToBytes(ulong l, byte[] b, int index = 0) {
      b[index + 0] = (byte)(l);
      b[index + 1] = (byte)(l >> 8);
      b[index + 2] = (byte)(l >> 16);
      b[index + 3] = (byte)(l >> 24);
      b[index + 4] = (byte)(l >> 32);
      b[index + 5] = (byte)(l >> 40);
      b[index + 6] = (byte)(l >> 48);
      b[index + 7] = (byte)(l >> 56);

      return b;
    }

    public static void ToStream(int l, Stream s) {
      var b = new byte[4];
      ToBytes(l, b);

      s.Write(b, 0, 4);
    }

    public static void ToStream(ulong l, Stream s) {
      var b = new byte[8];
      ToBytes(l, b);

      s.Write(b, 0, 8);
    }

    public static ulong UInt64FromBytes(byte[] b, int index) {
      var i1 = (uint)((b[index + 0])     |
                      (b[index + 1] << 8) |
                      (b[index + 2] << 16) |
                      (b[index + 3] << 24));
      var i2 = (uint)((b[index + 4])     | 
                      (b[index + 5] << 8) |
                      (b[index + 6] << 16) |
                      (b[index + 7] << 24));
      return ((ulong)i2 << 32) | i1;
    }


    /// <summary>
    ///   Deserializes a little endian eight byte value into a local Int64.
    ///   Contains no boundary checks. The caller has to ensure the buffer is
    ///   longer enough or the retrieved value may be corrupted.
    /// </summary>
    /// <param name="b">Buffer to read the value from.</param>
    /// <param name="index">Index into the buffer to start the read at.</param>
    /// <returns>A eight byte value converted from the byte array.</returns>
    public static long Int64FromBytes(byte[] b, int index) {
      var i1 = (uint)((b[index + 0])     |
                      (b[index + 1] << 8) |
                      (b[index + 2] << 16) |
                      (b[index + 3] << 24));
      var i2 = (uint)((b[index + 4])     | 
                      (b[index + 5] << 8) |
                      (b[index + 6] << 16) |
                      (b[index + 7] << 24));
            return ((long)i2 << 32) | i1;
          }

    public static long Int64FromBytes(ByteBuffer buffer) {
      var b     = buffer.Data;
      var index = buffer.Offset;

       var i1 = (uint)((b[index + 0])     |
                       (b[index + 1] << 8) |
                       (b[index + 2] << 16) |
                       (b[index + 3] << 24));
       var i2 = (uint)((b[index + 4])     | 
                       (b[index + 5] << 8) |
                       (b[index + 6] << 16) |
                       (b[index + 7] << 24));

      return ((long)i2 << 32) | i1;
    }

    /// <summary>
    ///   Deserializes a little endian four byte value into a local UInt32.
    ///   Contains no boundary checks. The caller has to ensure the buffer is
    ///   longer enough or the retrieved value may be corrupted.
    /// </summary>
    /// <param name="b">Buffer to read the value from.</param>
    /// <param name="index">Index into the buffer to start the read at.</param>
    /// <returns>A four byte value converted from the byte array.</returns>
    public static uint UInt32FromBytes(byte[] b, int index) {
      return (uint)(((b[index + 0])      |
                     (b[index + 1] << 8) |
                     (b[index + 2] << 16) |
                     (b[index + 3] << 24)));
    }

    public static ushort UInt16FromBytes(byte[] b, int index) {
      return (ushort)((b[index + 0] | (b[index + 1] << 8)));
    }

    public static ushort UInt16FromBytes(ByteBuffer buffer) {
      var b     = buffer.Data;
      var index = buffer.Offset;

      return (ushort)((b[index + 0] | (b[index + 1] << 8)));
    }

    public static uint UInt32FromBytes(ByteBuffer buffer) {
      var b     = buffer.Data;
      var index = buffer.Offset;

      return (uint)(((b[index + 0])      |
                     (b[index + 1] << 8) |
                     (b[index + 2] << 16) |
                     (b[index + 3] << 24)));
    }

    /// <summary>
    ///   Deserializes a little endian four byte value into a local Int32.
    ///   Contains no boundary checks. The caller has to ensure the buffer is
    ///   longer enough or the retrieved value may be corrupted.
    /// </summary>
    /// <param name="b">Buffer to read the value from.</param>
    /// <param name="index">Index into the buffer to start the read at.</param>
    /// <returns>A four byte value converted from the byte array.</returns>
    public static int Int32FromBytes(byte[] b, int index) {
      return ((b[index + 0])      |
              (b[index + 1] << 8) |
              (b[index + 2] << 16)|
              (b[index + 3] << 24));
    }

    public static int Int32FromBytes(ByteBuffer buffer) {
      var b     = buffer.Data;
      var index = buffer.Offset;

      return ((b[index + 0])      |
              (b[index + 1] << 8) |
              (b[index + 2] << 16)|
              (b[index + 3] << 24));
    }

    public static uint UInt32FromStream(Stream stream) {
      var b = new byte[4];

      if(stream.Read(b, 0, 4) == 4)
        return UInt32FromBytes(b, 0);

      throw new EndOfStreamException();
    }

    public static int Int32FromStream(Stream stream) {
      var b = new byte[4];

      if(stream.Read(b, 0, 4) == 4)
        return Int32FromBytes(b, 0);

      throw new EndOfStreamException();
    }
    public static bool Equals(byte[] b1, byte[] b2) {
      if(ReferenceEquals(b1, b2))
        return true;
      if(b1 == null || b2 == null)
        return false;
      if(b1.Length != b2.Length)
        return false;

      for(int i = 0, e = b1.Length; i < e; ++i) {
        if(b1[i] != b2[i])
          return false;
      }

      return true;
    }

    public static int Hash(byte[] b) {
      var i = 0;
      var h = 0;

      while(i <= b.Length - 4) {
        h ^= Int32FromBytes(b, i);
        i += 4;
      }

      return h;
    }

    public static string ToString(byte[] b) {
      if(b == null || b.Length == 0)
        return "";

      return ToString(b, 0, b.Length);
    }

    public static string ToString(byte[] b, int index, int count) {
      var hex = new StringBuilder(b.Length * 2);
      var c   = new StringBuilder();
      var l   = 0;

      hex.Append("  ");
      for(var end = index + count; index < end; ++index, ++l) {
        var    cx = (char)b[index];
        if(cx < ' ' || cx >= 127)
          cx = '.';
        c.Append(cx);

        hex.AppendFormat("{0:x2}", b[index]);
        if(l == 16) {
          hex.Append(' ');
          hex.Append(c);
          hex.Append("\r\n  ");
          c = new StringBuilder();
          l = -1;
        }
      }

      if(l != 16 && l != 0) {
        while(l <= 16) {
          hex.Append("  ");
          ++l;
        }

        hex.Append(' ');
        hex.Append(c);
        hex.Append("\r\n");
      }

      return hex.ToString();
    }
  }
}
