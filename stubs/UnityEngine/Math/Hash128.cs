// Stand-in for the Unity engine: UnityEngine.Hash128 (128-bit value written as 32 hex digits).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly ulong high;
        private readonly ulong low;

        private Hash128(ulong high, ulong low)
        {
            this.high = high;
            this.low = low;
        }

        public bool isValid { get { return high != 0 || low != 0; } }

        public static Hash128 Parse(string hashString)
        {
            ulong high = 0;
            ulong low = 0;
            int count = 0;
            while (hashString != null && count < 32 && count < hashString.Length)
            {
                int digit = Uri.IsHexDigit(hashString[count]) ? Uri.FromHex(hashString[count]) : -1;
                if (digit < 0)
                    break;
                if (count < 16)
                    high |= (ulong)digit << (60 - 4 * count);
                else
                    low |= (ulong)digit << (60 - 4 * (count - 16));
                count++;
            }
            return new Hash128(high, low);
        }

        public static bool operator ==(Hash128 lhs, Hash128 rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Hash128 lhs, Hash128 rhs)
        {
            return !lhs.Equals(rhs);
        }

        public bool Equals(Hash128 other)
        {
            return high == other.high && low == other.low;
        }

        public override bool Equals(object other)
        {
            return other is Hash128 && Equals((Hash128)other);
        }

        public override int GetHashCode()
        {
            return high.GetHashCode() ^ (low.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return high.ToString("x16", CultureInfo.InvariantCulture) + low.ToString("x16", CultureInfo.InvariantCulture);
        }
    }
}
