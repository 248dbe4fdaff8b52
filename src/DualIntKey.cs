/*
 * Immutable pair of 32-bit integers, usable as a dictionary or sort key. Equality needs both parts
 * to match. Ordering compares the first part and then the second. The comparison and equality
 * operators all delegate to CompareTo and Equals, so they stay consistent with each other.
 */
using System;

namespace RaldaNo
{
    public struct DualIntKey : IComparable<DualIntKey>, IEquatable<DualIntKey>, IComparable
    {
        public int Key1 { get; }
        public int Key2 { get; }

        public DualIntKey(int key1, int key2)
        {
            Key1 = key1;
            Key2 = key2;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Combines both part hashes by multiply-add, so (1, 2) and (2, 1) usually get
                // different hashes.
                var hash = 17;
                hash = hash * 23 + Key1.GetHashCode();
                hash = hash * 23 + Key2.GetHashCode();
                return hash;
            }
        }
        
        public int CompareTo(DualIntKey other)
        {
            var compOne = Key1.CompareTo(other.Key1);
            // Lexicographic order: (3, 7) sorts before (4, 0), and (3, 1) sorts before (3, 2).
            return compOne != 0 ? compOne : Key2.CompareTo(other.Key2);
        }

        public int CompareTo(object obj)
        {
            // Null and objects of any other type rank below this key because the result is 1.
            if (!(obj is DualIntKey))
            {
                return 1;
            }
            return CompareTo((DualIntKey) obj);
        }

        public bool Equals(DualIntKey other)
        {
            // True only when both parts are equal, which keeps Equals in line with GetHashCode.
            return Equals(Key1, other.Key1) && Equals(Key2, other.Key2);
        }

        public override bool Equals(object obj)
        {
            if (obj is DualIntKey)
            {
                return Equals((DualIntKey) obj);
            }
            return false;
        }

        public static bool operator <(DualIntKey lhs, DualIntKey rhs)
        {
            return lhs.CompareTo(rhs) < 0;
        }

        public static bool operator <=(DualIntKey lhs, DualIntKey rhs)
        {
            return lhs.CompareTo(rhs) <= 0;
        }

        public static bool operator >(DualIntKey lhs, DualIntKey rhs)
        {
            return lhs.CompareTo(rhs) > 0;
        }

        public static bool operator >=(DualIntKey lhs, DualIntKey rhs)
        {
            return lhs.CompareTo(rhs) >= 0;
        }

        public static bool operator ==(DualIntKey lhs, DualIntKey rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(DualIntKey lhs, DualIntKey rhs)
        {
            return !lhs.Equals(rhs);
        }
    }
}
