/*
 * Orders hand results by Strength, ascending. When strengths tie, the lower River ranks higher:
 * River 2 compares above River 3, because 3 − 2 = 1.
 */
using System;

namespace SYNETOR.Cards2.Poker {
    internal struct HitInfo : IComparable<HitInfo> {
        public ulong Mask;
        public int Strength;
        public int River;

        public HitInfo(ulong m, int s, int r) {
            Mask = m;
            Strength = s;
            River = r;
        }

        public int CompareTo(HitInfo hi) {
            int c = Strength - hi.Strength;
            if (c == 0) {
                c = hi.River - River;
            }
            return c;
        }
    }
}
