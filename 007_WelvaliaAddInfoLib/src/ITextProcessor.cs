using System.Collections.Generic;

namespace Welvalia.AddInfoLib
{
    /// <summary>
    /// Contravariant in the context, so a processor for a base context type also accepts derived
    /// contexts.
    /// </summary>
    public interface ITextProcessor<in TContext>
    {
        /// <summary>
        /// Takes a string that contains C/C++ style format specifiers and replaces these placeholders with
        /// the appropriate parameters that are reinterpreted as the types that the formats describe. A few
        /// additional format specifiers are also supported over the regular C/C++ specifiers. Use '%%' to
        /// escape the '%' character proper.
        ///     Specifers   MessageParameter Type                           Matching Result String Type
        ///     %c          number that represents a valid ascii character  "A"
        ///     %i          number representing signed integer              "-1023"
        ///     %u          number representing unsigned integer            "42"
        ///     %f          number representing an IEEE-754 single precision float "1.250000"
        ///     %[aw.\d*]f  same as %f, but specify precision (after '.') and/or length (before '.') 
        ///                 of resulting string
        ///     %x          number representing an hex value                "0xFFFFFFFE"
        ///     %a          4 bytes of unrestricted data                    "info++" 
        ///                 (character 0 is the first character of the resulting string)
        ///     %y          number representing a complete IEC variable     "%IX0.0.1" 
        ///     %z          same as %y, but replaces Input I with Output Q  "%QX0.0.1"    
        ///     %v          number containing 4 bytes of unrestricted data
        ///                 of which we extract the higher 2 bytes          "4660"
        ///     %w          number containing 4 bytes of unrestricted data
        ///                 of which we extract the lower 2 bytes           "22136"  
        ///     %m          number containing a huJumboId which can be resolved to a helptext  
        ///                 and will be replaced with that helptext
        ///     %t          number containing seconds since January 1st, 1970 replaced with DateTime     
        ///                 format specified by ISO 8601                    "1970-01-01T00:00:00"
        ///     %%          escape '%'  
        /// </summary>
        /// <param name="text">text string that contains at least one of the above listed format specifiers</param>
        /// <param name="parameters">array of 4 byte values that get reinterpreted as the appropriate datatypes specified by the format specifiers</param>
        /// <param name="context">Context passed on to the message text resolver when resolving %m.</param>
        /// <returns>copy of the text which has been stripped of all format specifiers and filled with appropriate text</returns>
        string ReplaceWildcards(string text, uint?[] parameters, TContext context);

        /// <summary>
        /// Returns one entry per placeholder that used ReplaceSafely, in text order, from the most
        /// recent ReplaceWildcards call. Before the first call it is null. Entries for %% and %_
        /// are absent, and an entry of "???" marks a missing or failed value.
        /// </summary>
        IList<string> GetReplacements();
    }
}
