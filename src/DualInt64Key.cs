/*
 * Immutable pair of 64-bit integers, usable as a dictionary or sort key. Equality needs both parts
 * to match. Ordering compares the first part and then the second. All comparison and equality
 * operators route through CompareTo and Equals, so they always agree with those two methods.
 */
using System;

namespace RaldaNo
{
    public struct DualInt64Key : IComparable<DualInt64Key>, IEquatable<DualInt64Key>, IComparable
    {
        public long Key1 { get; }
        public long Key2 { get; }

        /// <summary>
        /// True only when both parts are negative; (-1, 5) is not empty.
        /// </summary>
        public bool IsEmpty => Key1 < 0 && Key2 < 0;
        
        public DualInt64Key(long key1, long key2)
        {
            Key1 = key1;
            Key2 = key2;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Multiply-add over both part hashes, so swapped pairs such as (1, 2) and (2, 1)
                // usually hash differently.
                var hash = 17;
                hash = hash * 23 + Key1.GetHashCode();
                hash = hash * 23 + Key2.GetHashCode();
                return hash;
            }
        }
        
        public int CompareTo(DualInt64Key other)
        {
            var compOne = Key1.CompareTo(other.Key1);
            // Lexicographic order: (1, 9) sorts before (2, 0), and (1, 3) sorts before (1, 4).
            return compOne != 0 ? compOne : Key2.CompareTo(other.Key2);
        }

        public int CompareTo(object obj)
        {
            // Any object that is not a DualInt64Key, null included, ranks below this key because
            // the result is 1.
            if (!(obj is DualInt64Key))
            {
                return 1;
            }
            return CompareTo((DualInt64Key) obj);
        }

        public bool Equals(DualInt64Key other)
        {
            // Both parts must be equal. Equal keys therefore also produce equal hash codes.
            return Equals(Key1, other.Key1) && Equals(Key2, other.Key2);
        }

        public override bool Equals(object obj)
        {
            if (obj is DualInt64Key)
            {
                return Equals((DualInt64Key) obj);
            }
            return false;
        }

        public static bool operator <(DualInt64Key lhs, DualInt64Key rhs)
        {
            return lhs.CompareTo(rhs) < 0;
        }

        public static bool operator <=(DualInt64Key lhs, DualInt64Key rhs)
        {
            return lhs.CompareTo(rhs) <= 0;
        }

        public static bool operator >(DualInt64Key lhs, DualInt64Key rhs)
        {
            return lhs.CompareTo(rhs) > 0;
        }

        public static bool operator >=(DualInt64Key lhs, DualInt64Key rhs)
        {
            return lhs.CompareTo(rhs) >= 0;
        }

        public static bool operator ==(DualInt64Key lhs, DualInt64Key rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(DualInt64Key lhs, DualInt64Key rhs)
        {
            return !lhs.Equals(rhs);
        }
    }
}
