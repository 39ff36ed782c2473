/*
 * Expands printf-like placeholders in a message text by reading packed 32-bit parameters and
 * rendering each one as text. The public ReplaceWildcards resets the list of replacement values
 * and starts a recursion. Each level finds the first placeholder, keeps the text before it,
 * dispatches on the specifier to a formatter, and recurses on the rest with the parameter index
 * either advanced or kept. Most formatters go through ReplaceSafely, which substitutes "???" for a
 * missing, null or failing parameter and appends each emitted value to LatestReplacementValues in
 * left-to-right order. %m hands the parameter and the caller's context to the injected message
 * text resolver.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Welvalia.AddInfoLib
{
    public class TextProcessor<TContext> : ITextProcessor<TContext>
    {
        /// <summary>
        /// Used for %i, %f, %v, %w and parameterized floats; the default "en" culture gives '.' as
        /// the decimal separator.
        /// </summary>
        private readonly CultureInfo _cultureInfo;

        /// <summary>
        /// Indexed by the low 4 bits of an IEC parameter. It has 8 entries, so indices 8 to 15
        /// throw, and ReplaceSafely turns that into "???". Entries ' ', 'C' and 'S' have no case in
        /// ExtractIECData and end up as an empty address.
        /// </summary>
        private static readonly char[] IecTypes = { ' ', 'L', 'Q', 'I', 'M', 'C', 'S', 'D' };
        /// <summary>
        /// Size letter indexed by bits 4 to 7 of an IEC parameter. It has 14 entries, so size
        /// values 14 and 15 throw and yield "???".
        /// </summary>
        private static readonly char[] IecSizes = { ' ', 'X', 'B', 'B', 'W', 'W', 'D', 'D', 'D', 'D', 'D', 'G', 'D', 'Z' };
        /// <summary>
        /// Matches one placeholder: a single specifier letter, '_' or '%', or an 'f' optionally
        /// preceded by width and/or precision, such as "5f", ".3f" or "08.2f". 's' is accepted here
        /// but has no case in ReplaceKnownWildcards.
        /// </summary>
        private static readonly Regex wildcardPattern = new Regex(@"%(?<wildcard>[aciuyzxvwmst%_]|(?:(?:\d*\.)?\d+)?f)");
        /// <summary>
        /// Applied to the wildcard group of a parameterized float: width is the digits before '.',
        /// or all the digits when there is no '.', and precision is the digits after '.'.
        /// </summary>
        private static readonly Regex floatFormatPattern = new Regex(@"(?<width>\d+)?(\.(?<precision>\d+))?f");

        /// <summary>
        /// A new list is assigned on every public ReplaceWildcards call, so it only reflects the
        /// most recent call; ReplaceSafely fills it.
        /// </summary>
        public IList<string> LatestReplacementValues { get; private set; }

        public IMessageTextResolver<TContext> MessageTextResolver { get; }

        public TextProcessor(IMessageTextResolver<TContext> messageTextResolver, CultureInfo argCultureInfo = null)
        {
            _cultureInfo = argCultureInfo ?? new CultureInfo("en");

            MessageTextResolver = messageTextResolver;
        }

        public string ReplaceWildcards(string text, uint?[] parameters, TContext context)
        {
            // Must be created before recursing, because ReplaceSafely appends to it.
            LatestReplacementValues = new List<string>();
            return ReplaceWildcards(text, parameters, 0, context);
        }

        public IList<string> GetReplacements() => LatestReplacementValues;

        const string UnknownFormat = "???";

        /// <summary>
        /// Each call handles only the first placeholder of text and passes the remainder to a
        /// deeper call. Replacement output is therefore never scanned again, and recursion depth
        /// grows with the number of placeholders.
        /// </summary>
        string ReplaceWildcards(string text, uint?[] parameters, int currentParameter, TContext context)
        {
            var match = wildcardPattern.Match(text);
            if (!match.Success)
            {
                return text;
            }

            var matchedWildcard = match.Groups["wildcard"].Value;
            var preMatch = text.Substring(0, match.Index);
            var postMatch = text.Substring(match.Index + match.Length);

            // special case: '%%' escapes to '%'
            if (matchedWildcard == "%")
            {
                // An escaped percent consumes no parameter and records no replacement value.
                return preMatch + "%" + ReplaceWildcards(postMatch, parameters, currentParameter, context);
            }

            // early exit 1: no parameters
            if (parameters == null || parameters.Length == 0)
            {
                // With no parameters every placeholder, %_ included, becomes "???", and nothing is
                // recorded in LatestReplacementValues.
                return preMatch + UnknownFormat + ReplaceWildcards(postMatch, parameters, currentParameter, context);
            }

            // A one-character wildcard is a plain specifier, including a bare "f"; longer ones can
            // only be a width/precision float.
            if (matchedWildcard.Length == 1)
            {
                return ReplaceKnownWildcards(preMatch, matchedWildcard, postMatch, parameters, currentParameter, context);
            }

            // The lambda indexes parameters only after ReplaceSafely has checked the index and
            // null, so an out-of-range index yields "???" instead of an exception.
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => FormatAsParameterizedFloat(matchedWildcard, parameters[currentParameter]), context);
        }

        string ReplaceKnownWildcards(string preMatch, string match, string postMatch, uint?[] parameters,
            int currentParameter, TContext context)
        {
            switch (match)
            {
                case "a": return FormatAsMax4ByteString(preMatch, postMatch, parameters, currentParameter, context);
                case "c": return FormatAsCharacter(preMatch, postMatch, parameters, currentParameter, context);
                case "i": return FormatAsSignedInteger(preMatch, postMatch, parameters, currentParameter, context);
                case "u": return FormatAsUnsignedInteger(preMatch, postMatch, parameters, currentParameter, context);
                case "f": return FormatAsSinglePrecisionFloat(preMatch, postMatch, parameters, currentParameter, context);
                case "x": return FormatAsHexCode(preMatch, postMatch, parameters, currentParameter, context);
                case "y": return ExtractIECDataAndFormat(preMatch, postMatch, parameters, currentParameter, context);
                case "z": return ExtractIECDataAndFormatWithTypeQForI(preMatch, postMatch, parameters, currentParameter, context);
                case "m": return InsertMessageCode(preMatch, postMatch, parameters, currentParameter, context);
                case "_": return IgnoreCurrentParameter(preMatch, postMatch, parameters, currentParameter, context);
                case "t": return FormatAsDateTime(preMatch, postMatch, parameters, currentParameter, context);
                case "v": return ExtractHigher2BytesAsInteger(preMatch, postMatch, parameters, currentParameter, context);
                case "w": return ExtractLower2BytesAsInteger(preMatch, postMatch, parameters, currentParameter, context);
            }
            // Reached by 's', which the pattern accepts: it emits "???" without consuming a
            // parameter.
            return UnknownReplacement(preMatch, postMatch, parameters, currentParameter, context);
        }

        string FormatAsMax4ByteString(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            // Checked here as well because the decoding below reads Value before ReplaceSafely
            // runs.
            if (currentParameter >= parameters.Length || !parameters[currentParameter].HasValue)
            {
                return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                    () => UnknownFormat, context);
            }
            // Reinterprets the bits as int and renders them as hex without leading zeros; each
            // pair of hex digits then becomes one character, most significant byte first. Example:
            // 0x41424344 gives "41424344" and then "ABCD".
            var lookup = BitConverter.ToInt32(BitConverter.GetBytes(parameters[currentParameter].Value), 0).ToString("X");
            // A "00" in the hex text ends the string, for example 0x41420000 gives "41420000", is
            // cut to "4142" and becomes "AB".
            var firstCharInvalid = lookup.IndexOf("00", StringComparison.Ordinal);
            if (firstCharInvalid >= 0)
            {
                lookup = lookup.Substring(0, firstCharInvalid);
            }

            var wordBuilder = new StringBuilder();
            // Integer division walks the hex text in two-digit pairs.
            for (var char_pos = 0; char_pos < lookup.Length / 2; char_pos++)
            {
                wordBuilder.Append(CharFromHexString(lookup.Substring(char_pos * 2, 2)));
            }
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => wordBuilder.ToString(), context);
        }

        string FormatAsCharacter(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => ToCharacterAsString(parameters[currentParameter]), context);
        }

        /// <summary>
        /// Casts the raw value to a character, for example 65 becomes "A".
        /// </summary>
        string ToCharacterAsString(uint? parameter) => ((char)GetRequiredValue(parameter)).ToString();

        string CharFromHexString(string parameter)
        {
            // Two hex digits give 0 to 255, so only 0 maps to "???".
            int asciiValue = Convert.ToInt32(parameter, 16);
            return 0 < asciiValue && asciiValue < 256
                ? ((char) asciiValue).ToString()
                : UnknownFormat;
        }

        string FormatAsSignedInteger(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => ToInt32(parameters[currentParameter]).ToString(_cultureInfo), context);
        }

        /// <summary>
        /// Reinterprets the unsigned bits as two's complement, for example 0xFFFFFFFE becomes -2.
        /// </summary>
        int ToInt32(uint? parameter) => BitConverter.ToInt32(BitConverter.GetBytes(GetRequiredValue(parameter)), 0);

        string FormatAsUnsignedInteger(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => parameters[currentParameter]?.ToString(), context);
        }

        string FormatAsSinglePrecisionFloat(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            // Reinterprets the bits as an IEEE-754 single, for example 0x3FA00000 is 1.25 and
            // prints as "1.250000" with exactly six decimals.
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => ToSingle(parameters[currentParameter]).ToString("0.000000", _cultureInfo), context);
        }

        float ToSingle(uint? parameter) => BitConverter.ToSingle(BitConverter.GetBytes(GetRequiredValue(parameter)), 0);

        string FormatAsHexCode(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            // X8 pads to eight hex digits, for example 0xFFFFFFFE gives "0xFFFFFFFE" and 255 gives
            // "0x000000FF".
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => "0x" + string.Format("{0:X8}", ToInt32(parameters[currentParameter])), context);
        }

        string ExtractIECDataAndFormat(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            // The leading "%" is always added; for an unhandled type FormatIECVars returns "", so
            // the result is just "%".
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => "%" + FormatIECVars(ExtractIECData(GetRequiredValue(parameters[currentParameter]))), context);
        }

        private uint GetRequiredValue(uint? parameter)
        {
            // Inside the replacement lambdas this exception is caught by ReplaceSafely and shown
            // as "???".
            if (!parameter.HasValue)
                throw new InvalidOperationException("No value specified for parameter");

            return parameter.Value;
        }

        string ExtractIECDataAndFormatWithTypeQForI(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () =>
                {
                    var iecData = ExtractIECData(GetRequiredValue(parameters[currentParameter]));
                    // Only input addresses change; L and Q addresses keep their letter.
                    if (iecData["type"] == 73) // do only handle input ('I') special
                        iecData["type"] = 81; // convert to ascii 'Q'
                    return "%" + FormatIECVars(iecData);
                }, context);
        }

        Dictionary<string, uint> ExtractIECData(uint input)
        {
            var iec = new Dictionary<string, uint> { { "type", (uint)IecTypes[input & 0xf] } };
            switch (iec["type"])
            {
                case 68: // D
                case 77: // M
                    iec["section"] = (input >> 24) & 0xFF;
                    iec["offset"] = (input >> 8) & 0xFFFF;
                    iec["module"] = iec["offset"];
                    iec["size"] = (input >> 4) & 0xF;
                    break;
                case 73: // I
                case 76: // L
                case 81: // Q
                    iec["line"] = (input >> 24) & 0xFF;
                    iec["module"] = (input >> 16) & 0xFF;
                    iec["offset"] = iec["module"];
                    iec["channel"] = (input >> 8) & 0xFF;
                    iec["size"] = (input >> 4) & 0xF;
                    break;
                default:
                    iec["type"] = 32; // ' ' marks that no IEC data was extracted
                    break;
            }
            return iec;
        }

        string FormatIECVars(Dictionary<string, uint> iecData)
        {
            switch (iecData["type"])
            {
                case 68: // D
                case 77: // M
                    // Example: type 'M', size index 4, section 2 and module 300 give "MW2.300".
                    return ((char)iecData["type"]) + IecSizes[iecData["size"]].ToString() + iecData["section"] + "." + iecData["module"];
                case 73: // I
                case 76: // L
                case 81: // Q
                    return ((char)iecData["type"]) + IecSizes[iecData["size"]].ToString() + iecData["line"] + "." + iecData["module"] + "." + iecData["channel"];
                default:
                    return ""; // for failed ExtractIECData
            }
        }

        string InsertMessageCode(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => MessageTextResolver.ResolveText(GetRequiredValue(parameters[currentParameter]), context), context);
        }

        string IgnoreCurrentParameter(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            // %_ outputs nothing and records nothing; it only advances to the next parameter.
            return preMatch + ReplaceWildcards(postMatch, parameters, currentParameter + 1, context);
        }

        string FormatAsDateTime(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, true,
                () => DateTimeFromSeconds(ToInt32(parameters[currentParameter])), context);
        }

        string DateTimeFromSeconds(int seconds)
        {
            // the runtime uses 1970 as epoch starting point
            DateTime startTimePoint = new DateTime(1970, 1, 1);
            // Example: 86400 seconds gives "1970-01-02T00:00:00".
            return $"{startTimePoint.AddSeconds(seconds):yyyy-MM-ddTHH:mm:ss}";
        }

        string ExtractHigher2BytesAsInteger(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            // skipParameter is false, so %v, %w and the following placeholder all read the same
            // parameter. "%v %w" therefore splits one value: 0x12345678 gives "4660 22136". The
            // shift is arithmetic, so a set high bit gives a negative number.
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, false,
                () => (ToInt32(parameters[currentParameter]) >> 16).ToString(_cultureInfo), context);
        }

        string ExtractLower2BytesAsInteger(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            // The mask keeps the result in 0 to 65535.
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, false,
                () => (ToInt32(parameters[currentParameter]) & 0xffff).ToString(_cultureInfo), context);
        }

        string UnknownReplacement(string preMatch, string postMatch, uint?[] parameters, int currentParameter, TContext context)
        {
            // Keeps the parameter index, so the next placeholder reads the same parameter.
            return ReplaceSafely(preMatch, postMatch, parameters, currentParameter, false,
                () => UnknownFormat, context);
        }

        string ReplaceSafely(string preMatch, string postMatch, uint?[] parameters, int currentParameter, bool skipParameter, Func<string> replacementFunction, TContext context)
        {
            string matchText;
            // check that value exists
            if (currentParameter >= parameters.Length || !parameters[currentParameter].HasValue)
            {
                matchText = UnknownFormat;
            }
            else
            {
                try
                {
                    matchText = replacementFunction();
                }
                catch (Exception)
                {
                    // Any exception from decoding or from the message text resolver degrades to
                    // "???" instead of failing the whole text.
                    matchText = UnknownFormat;
                }
            }
            // Recorded before recursing, so the list order matches the left-to-right order of the
            // placeholders.
            LatestReplacementValues.Add(matchText);
            // skipParameter decides whether the next placeholder reads the next parameter or the
            // same one.
            return preMatch + matchText + ReplaceWildcards(postMatch, parameters, currentParameter + (skipParameter ? 1 : 0), context);
        }

        string FormatAsParameterizedFloat(string formatString, uint? data)
        {
            if (!data.HasValue)
            {
                return UnknownFormat;
            }

            var matchedFormatSpecifier = floatFormatPattern.Match(formatString);
            var widthGroup = matchedFormatSpecifier.Groups["width"];
            var precisionGroup = matchedFormatSpecifier.Groups["precision"];

            // The default width of 1 means no padding.
            var width = widthGroup.Success && widthGroup.Value.Length > 0
                ? Convert.ToInt32(widthGroup.Value)
                : 1;
            var precision = precisionGroup.Success && precisionGroup.Value.Length > 0
                ? Convert.ToInt32(precisionGroup.Value)
                : 6;

            // A leading zero in the width selects '0' padding; otherwise spaces are used.
            var padWithZero = widthGroup.Value.StartsWith("0");

            // Example: 0x3FA00000 with "8.2f" formats 1.25 as "1.25" and pads it to "    1.25",
            // while "08.2f" gives "00001.25".
            var replacement = (ToSingle(data)).ToString("0." + new string('0', precision), _cultureInfo);
            replacement = padWithZero ? replacement.PadLeft(width, '0') : replacement.PadLeft(width);
            return replacement;
        }
    }
}
