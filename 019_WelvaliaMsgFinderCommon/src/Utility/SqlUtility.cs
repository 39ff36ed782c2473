/*
 * Turns user search text into SQL LIKE patterns, mapping '*' to '%' and normalizing hex values to
 * a "0x" form.
 */
using System;

namespace Welvalia.MsgFinder.Common.Utility
{
    public class SqlUtility : ISqlUtility
    {
        public string ConvertWildcards(string text)
        {
            return text.Replace("*", "%");
        }

        public string ConvertHexSearchParam(string text)
        {
            var result = "0x";

            // Only a lowercase "0x" prefix is stripped, and the method always adds its own prefix
            // afterwards.
            if (text.StartsWith("0x"))
            {
                text = text.Substring(2);
            }

            text = text.ToUpper();

            if (text.IndexOf("*", StringComparison.Ordinal) != -1)
            {
                result += text;
            }
            else
            {
                // Exact values are padded to eight digits, so "ff" becomes "0x000000FF", while
                // "1a*" skips padding and becomes "0x1A%".
                result += text.PadLeft(8, '0');
            }

            return ConvertWildcards(result);
        }
    }
}
