/*
 * String comparers: a plain ordinal one and two that rank characters by a lookup table, comparing
 * position by position and then by length. DefaultAlphaComparer and PreferAlphaComparer only hand
 * their table to DictComparer, which does the comparing; a character missing from the table makes
 * Compare throw instead of falling back to another order.
 */
namespace Welvalia.Identity
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using JetBrains.Annotations;
    using Welvalia.Aspects;

    /// <summary>
    /// Orders by UTF-16 code unit values, so every uppercase letter sorts before every lowercase
    /// one, and digits sort before both.
    /// </summary>
    public class StringComparer : IComparer<string>
    {
        [NullParameterCheckAspect]
        public int Compare(string x, string y)
        {
            return string.CompareOrdinal(x, y);
        }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:File may only contain a single type", Justification = "All about string comparing")]
    public class DefaultAlphaComparer : DictComparer
    {
        /// <summary>
        /// Digits come first, then letters with each uppercase letter directly before its lowercase
        /// form, so "a" sorts before "B" although ordinal order puts "B" first.
        /// </summary>
        private static readonly Dictionary<char, int> Order = new Dictionary<char, int>()
        {
            { '0', 0 },
            { '1', 1 },
            { '2', 2 },
            { '3', 3 },
            { '4', 4 },
            { '5', 5 },
            { '6', 6 },
            { '7', 7 },
            { '8', 8 },
            { '9', 9 },
            { 'A', 10 },
            { 'a', 11 },
            { 'B', 12 },
            { 'b', 13 },
            { 'C', 14 },
            { 'c', 15 },
            { 'D', 16 },
            { 'd', 17 },
            { 'E', 18 },
            { 'e', 19 },
            { 'F', 20 },
            { 'f', 21 },
            { 'G', 22 },
            { 'g', 23 },
            { 'H', 24 },
            { 'h', 25 },
            { 'I', 26 },
            { 'i', 27 },
            { 'J', 28 },
            { 'j', 29 },
            { 'K', 30 },
            { 'k', 31 },
            { 'L', 32 },
            { 'l', 33 },
            { 'M', 34 },
            { 'm', 35 },
            { 'N', 36 },
            { 'n', 37 },
            { 'O', 38 },
            { 'o', 39 },
            { 'P', 40 },
            { 'p', 41 },
            { 'Q', 42 },
            { 'q', 43 },
            { 'R', 44 },
            { 'r', 45 },
            { 'S', 46 },
            { 's', 47 },
            { 'T', 48 },
            { 't', 49 },
            { 'U', 50 },
            { 'u', 51 },
            { 'V', 52 },
            { 'v', 53 },
            { 'W', 54 },
            { 'w', 55 },
            { 'X', 56 },
            { 'x', 57 },
            { 'Y', 58 },
            { 'y', 59 },
            { 'Z', 60 },
            { 'z', 61 }
        };

        public DefaultAlphaComparer()
            : base(Order)
        {
        }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:File may only contain a single type", Justification = "All about string comparing")]
    public class PreferAlphaComparer : DictComparer
    {
        /// <summary>
        /// The order of <see cref="DefaultAlphaComparer"/> with the letters ranked before the digits.
        /// </summary>
        private static readonly Dictionary<char, int> Order = "AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz0123456789"
            .Select((character, index) => new { character, index })
            .ToDictionary(entry => entry.character, entry => entry.index);

        /// <summary>
        /// Ranks are positions in the string, so 'A' is 0, 'Z' is 50 and '0' is 52; "Z1" therefore
        /// sorts before "0".
        /// </summary>
        public PreferAlphaComparer()
            : base(Order)
        {
        }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "All about string comparing")]
    public abstract class DictComparer : IComparer<string>
    {
        /// <summary>
        /// Maps each allowed character to its rank; only the differences between ranks matter, and
        /// only characters among its keys can be compared.
        /// </summary>
        private readonly Dictionary<char, int> order;

        [NullParameterCheckAspect]
        protected DictComparer(Dictionary<char, int> order)
        {
            this.order = order;
        }

        public int Compare([CanBeNull] string x, [CanBeNull] string y)
        {
            // Null sorts before any string and equals only another null.
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            if (y != null)
            {
                var minLen = x.Length;

                if (y.Length < minLen)
                {
                    minLen = y.Length;
                }

                for (var i = 0; i < minLen; i++)
                {
                    var xc = x[i];
                    var yc = y[i];

                    // Both characters are checked before the equality test, so an unknown
                    // character throws even where both strings hold it at that position, while
                    // characters past the shorter length are never checked.
                    if ((!this.order.Keys.Contains(xc)) || (!this.order.Keys.Contains(yc)))
                    {
                        throw new Exception(x + " not comparable to " + y);
                    }

                    if (xc != yc)
                    {
                        // The sign of the rank difference decides: with the default table, "a1"
                        // against "B" gives 11 - 12 = -1.
                        return this.order[xc] - this.order[yc];
                    }
                }

                if (x.Length == y.Length)
                {
                    return 0;
                }

                // A shorter string that is a prefix of the other sorts first: "ab" against "abc"
                // gives 2 - 3 = -1.
                return x.Length - y.Length;
            }

            // Reached only when y is null and x is not, so any string sorts after null.
            return 1;
        }
    }
}
