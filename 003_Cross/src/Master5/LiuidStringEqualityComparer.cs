using System.Collections.Generic;

namespace Cross.Master5
{
    /// <summary>
    /// Equality comparer for LIUID strings
    /// </summary>
    public sealed class LiuidStringEqualityComparer : EqualityComparer<string>
    {
        private const int Multiplier = 89;

        public override bool Equals(string x, string y)
        {
            // A null or empty string counts as equal only to another null or empty string.
            return string.IsNullOrEmpty(x) ? string.IsNullOrEmpty(y) : x.Equals(y);
        }

        public override int GetHashCode(string obj)
        {
            var hash = 0;

            if(obj == null)
            {
                return 0;
            }

            var length = obj.Length;

            if(length <= 0)
            {
                return hash;
            }

            var first = obj[0];
            var last = obj[length - 1];
            // The hash uses only the first and last characters and the length, e.g. "ab" gives 89
            // * (97 + 2) + 98 + 2 = 8911.
            var firstPlusLength = first + length;

            hash = Multiplier * firstPlusLength + last + length;
            return hash;
        }
    }
}
