/*
 * Line-level helpers for text import parsers. They skip blank and "#" comment lines, recognise
 * header lines by prefix, parse numeric codes and unescape \\, \n and \t in text fields.
 */
using System;

namespace Welvalia.MsgFinder.API.Services.Import.Importers
{
    public class ParserHelper
    {
        public bool CanBeIgnored(string line)
        {
            return string.IsNullOrWhiteSpace(line) || line.StartsWith("#");
        }

        /// <summary>
        /// Returns true whenever the line starts with the title, even if it is malformed, so the
        /// caller treats the line as handled. The split stops at requiredPartCount, so the last
        /// part keeps the rest of the line, spaces included.
        /// </summary>
        public bool ParseHeaderLine(string title, string line, int requiredPartCount, IImportLog log, Action<string[]> parseAction)
        {
            if (!line.StartsWith(title))
            {
                return false;
            }

            var parts = line.Split(new[] { '\t', ' ' }, requiredPartCount, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != requiredPartCount)
            {
                log.LogWarning("Invalid header definition: " + line);
            }
            else
            {
                parseAction(parts);
            }

            return true;
        }

        /// <summary>
        /// Uses the same pattern with two parts. For a line "X de-DE", parts[1] is "de-DE".
        /// </summary>
        public bool ParseLanguage(string title, string line, IImportLog log, Action<string> parseAction)
        {
            if (!line.StartsWith(title))
            {
                return false;
            }

            var parts = line.Split(new[] { '\t', ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != 2)
            {
                log.LogWarning("Invalid language definition: " + line);
            }
            else
            {
                parseAction(parts[1]);
            }

            return true;
        }

        public long ParseCode(string value)
        {
            // Only the lowercase "0x" prefix selects base 16, so "0x1F" gives 31. Input that is
            // not a number throws FormatException.
            var isHex = value.StartsWith("0x");

            return isHex ? Convert.ToInt64(value, 16) : Convert.ToInt64(value);
        }

        public int? ParseOptionalNumber(string value)
        {
             var success = Int32.TryParse(value, out int result);

            return success ? (int?)result: null;

        }
        
        public string ConvertSpecialCharacters(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // Escaped backslashes are set aside first, so "\\n" ends up as a literal backslash
            // followed by n rather than as a newline.
            var convertedText = text.Replace(@"\\", "@@backslash@@");
            convertedText = convertedText.Replace(@"\n", "\n");
            convertedText = convertedText.Replace(@"\t", "\t");
            convertedText = convertedText.Replace("@@backslash@@", "\\");

            return convertedText;
        }
    }
}
