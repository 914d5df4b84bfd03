/*
 * A value-type view over part of a byte array, given by Offset and Length, with equality and
 * hashing based on the bytes it covers. SubBuffer returns a new view, while Slice moves a caller's
 * variable forward in place. Neither copies bytes, so every view shares, and sees changes to, the
 * underlying array.
 */
using System;
using System.IO;

namespace Lanlavel.Base
{
    public struct ByteBuffer : IEquatable<ByteBuffer>
    {
        public byte[] Data;
        public int Offset;
        public int Length;

        /// <summary>
        /// A null array gives an empty view whose IsNull is true.
        /// </summary>
        public ByteBuffer(byte[] data)
        {
            this.Data = data;
            this.Offset = 0;
            this.Length = data != null ? data.Length : 0;
        }

        public ByteBuffer(byte[] data, int offset, int length)
        {
            this.Data = data;
            this.Offset = offset;
            this.Length = length;
        }

        /// <summary>
        /// GetBuffer exposes the stream's internal array, which can be longer than the data; Length
        /// limits the view to the stream's length.
        /// </summary>
        public ByteBuffer(MemoryStream stream)
        {
            this.Data = stream.GetBuffer();
            this.Offset = 0;
            this.Length = (int) stream.Length;
        }

        public override int GetHashCode()
        {
            // Seeds with the length and folds in each byte as hash*31+b, letting int overflow
            // wrap; e.g. bytes {1,2}: 2 → 63 → 1955.
            int hash = this.Length;
            for (int i = this.Offset, end = this.Offset + this.Length; i < end; i++)
                hash = hash * 31 + this.Data[i];
            return hash;
        }

        public override Boolean Equals(object obj)
        {
            if (obj is ByteBuffer)
                return this.Equals((ByteBuffer) obj);
            return false;
        }

        public byte this[int index]
        {
            get
            {
                if (index < 0) throw new IndexOutOfRangeException();
                if (index >= this.Length) throw new IndexOutOfRangeException();
                return this.Data[this.Offset + index];
            }
        }

        public Boolean Equals(ByteBuffer other)
        {
            // Fast path: two views of the same array with the same bounds are equal without a
            // scan.
            if (ReferenceEquals(other.Data, this.Data) && other.Offset == this.Offset && other.Length == this.Length)
                return true;
            if (other.Length != this.Length)
                return false;
            int ia = this.Offset;
            byte[] b = other.Data;
            // Walks both views in step from their own offsets, so equal content at different
            // positions or in different arrays compares equal.
            for (int ib = other.Offset, ibEnd = ib + this.Length; ib < ibEnd; ia++, ib++)
                if (this.Data[ia] != b[ib])
                    return false;
            return true;
        }

        /// <summary>
        /// The offset counts from the view's start and may equal Length, which gives an empty view;
        /// e.g. Offset 4, Length 10, offset 3 gives Offset 7, Length 7.
        /// </summary>
        public ByteBuffer SubBuffer(int offset)
        {
            if (offset < 0 || offset > this.Length)
                throw new InvalidOperationException("Invalid offset");
            return new ByteBuffer(this.Data, this.Offset + offset, this.Length - offset);
        }

        /// <summary>
        /// Takes the buffer by ref because a struct passed by value would only change a copy.
        /// </summary>
        public static void Slice(ref ByteBuffer buffer, int offset)
        {
            if (offset < 0 || offset > buffer.Length)
                throw new InvalidOperationException("Invalid offset");
            buffer.Offset += offset;
            buffer.Length -= offset;
        }

        public bool IsNull { get { return this.Data == null; } }

        /// <summary>
        /// The stream is not writable and wraps the same array rather than a copy.
        /// </summary>
        public MemoryStream ToStream() { return new MemoryStream(this.Data, this.Offset, this.Length, false); }
    }
}
