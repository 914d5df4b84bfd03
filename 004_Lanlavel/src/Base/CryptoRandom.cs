/*
 * A Random subclass that draws its bits from RNGCryptoServiceProvider and is shared through a
 * lazily created singleton. Each method fetches fresh bytes under a lock on the provider and
 * converts them with BinaryUtils. It then masks or scales the result into the range the Random
 * method promises.
 */
using System;
using System.Security.Cryptography;

namespace Lanlavel.Base
{
    public class CryptoRandom : Random
    {
        private const double UINT_FRACTION = 1.0 / 0x100000000;
        public static CryptoRandom instance;

        private RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();

        protected CryptoRandom()
        {
        }

        public static CryptoRandom Instance
        {
            get
            {
                // Double-checked creation under a lock on the type, so concurrent first callers
                // end up with the same instance.
                if (instance == null)
                    lock (typeof(CryptoRandom))
                        if (instance == null)
                            instance = new CryptoRandom();
                return instance;
            }
        }

        #region Random Members

        public override int Next()
        {
            byte[] data = new byte[4];
            lock (this.provider)
                this.provider.GetBytes(data);
            // Masking off the top bit keeps the result in 0..int.MaxValue.
            return (int) BinaryUtils.UInt32FromBytes(data, 0) & int.MaxValue;
        }

        public virtual ulong NextUInt64()
        {
            byte[] data = new byte[8];
            lock (this.provider)
                this.provider.GetBytes(data);
            return BinaryUtils.UInt64FromBytes(data, 0);
        }

        public override int Next(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException();
            byte[] data = new byte[4];
            uint num;
            lock (this.provider)
                this.provider.GetBytes(data);
            num = BinaryUtils.UInt32FromBytes(data, 0);
            num &= int.MaxValue;
            // A bound of 0 returns 0 instead of dividing by zero; otherwise the modulo maps into
            // 0..index-1, e.g. 10 gives 0..9.
            return index == 0 ? 0 : (int) (num % index);
        }

        protected override double Sample()
        {
            byte[] data = new byte[4];
            lock (this.provider)
                this.provider.GetBytes(data);
            // Scales a 32-bit value by 1/2^32 into [0,1); e.g. 0x80000000 gives 0.5.
            return BinaryUtils.UInt32FromBytes(data, 0) * UINT_FRACTION;
        }

        #endregion
    }
}
