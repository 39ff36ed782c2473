/*
 * Maps a reader state word, given as an unsigned integer, to named flags. Each of the twelve state
 * names has an int constant, a string constant holding the same name, and a member of the flags
 * enum Values whose value is taken from that int constant. StateEnum ORs together the enum members
 * whose bits are set in the word. StateEnumString joins the matching names with " | ". Both
 * methods test the bits in the same ascending order, treat a word of zero as SCARD_STATE_UNAWARE
 * and ignore bits outside the eleven nonzero flags.
 */
namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Possible smart card reader states.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented", Justification = "Suppression is OK here.")]
    [SuppressMessage("Naming", "CA1707:Identifiers should not contain underscores", Justification = "Reviewed. Suppression is OK here")]
    public class SCardStates
    {
        /// <summary>
        /// Each nonzero int constant is a distinct power of two from 1 to 1024, so one state word
        /// can carry several of them at once and each is tested with a single bitwise AND.
        /// </summary>
        public const int SCARD_STATE_ATRMATCH = 64;

        /// <summary>
        /// nameof yields the constant's own identifier, so each *_STRING constant always reads
        /// exactly like its int constant's name and follows it on rename; StateEnumString emits
        /// these texts.
        /// </summary>
        public const string SCARD_STATE_ATRMATCH_STRING = nameof(SCARD_STATE_ATRMATCH);

        public const int SCARD_STATE_CHANGED = 2;

        public const string SCARD_STATE_CHANGED_STRING = nameof(SCARD_STATE_CHANGED);

        public const int SCARD_STATE_EMPTY = 16;

        public const string SCARD_STATE_EMPTY_STRING = nameof(SCARD_STATE_EMPTY);

        public const int SCARD_STATE_EXCLUSIVE = 128;

        public const string SCARD_STATE_EXCLUSIVE_STRING = nameof(SCARD_STATE_EXCLUSIVE);

        public const int SCARD_STATE_IGNORE = 1;

        public const string SCARD_STATE_IGNORE_STRING = nameof(SCARD_STATE_IGNORE);

        public const int SCARD_STATE_INUSE = 256;

        public const string SCARD_STATE_INUSE_STRING = nameof(SCARD_STATE_INUSE);

        public const int SCARD_STATE_MUTE = 512;

        public const string SCARD_STATE_MUTE_STRING = nameof(SCARD_STATE_MUTE);

        public const int SCARD_STATE_PRESENT = 32;

        public const string SCARD_STATE_PRESENT_STRING = nameof(SCARD_STATE_PRESENT);

        public const int SCARD_STATE_UNAVAILABLE = 8;

        public const string SCARD_STATE_UNAVAILABLE_STRING = nameof(SCARD_STATE_UNAVAILABLE);

        /// <summary>
        /// UNAWARE is zero, so AND-ing can never find it; both methods instead compare the whole
        /// word to it for equality.
        /// </summary>
        public const int SCARD_STATE_UNAWARE = 0;

        public const string SCARD_STATE_UNAWARE_STRING = nameof(SCARD_STATE_UNAWARE);

        public const int SCARD_STATE_UNKNOWN = 4;

        public const string SCARD_STATE_UNKNOWN_STRING = nameof(SCARD_STATE_UNKNOWN);

        public const int SCARD_STATE_UNPOWERED = 1024;

        public const string SCARD_STATE_UNPOWERED_STRING = nameof(SCARD_STATE_UNPOWERED);

        /// <summary>
        /// Possible smart card reader states.
        /// </summary>
        [Flags]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented", Justification = "Reviewed. Suppression is OK here.")]
        public enum Values
        {
            /// <summary>
            /// Each member copies its int constant, so changing a constant also changes the enum.
            /// Because UNAWARE is 0 in a [Flags] enum, Enum.HasFlag(SCARD_STATE_UNAWARE) is true
            /// for every value.
            /// </summary>
            SCARD_STATE_UNAWARE = SCardStates.SCARD_STATE_UNAWARE,

            SCARD_STATE_IGNORE = SCardStates.SCARD_STATE_IGNORE,

            SCARD_STATE_CHANGED = SCardStates.SCARD_STATE_CHANGED,

            SCARD_STATE_UNKNOWN = SCardStates.SCARD_STATE_UNKNOWN,

            SCARD_STATE_UNAVAILABLE = SCardStates.SCARD_STATE_UNAVAILABLE,

            SCARD_STATE_EMPTY = SCardStates.SCARD_STATE_EMPTY,

            SCARD_STATE_PRESENT = SCardStates.SCARD_STATE_PRESENT,

            SCARD_STATE_ATRMATCH = SCardStates.SCARD_STATE_ATRMATCH,

            SCARD_STATE_EXCLUSIVE = SCardStates.SCARD_STATE_EXCLUSIVE,

            SCARD_STATE_INUSE = SCardStates.SCARD_STATE_INUSE,

            SCARD_STATE_MUTE = SCardStates.SCARD_STATE_MUTE,

            SCARD_STATE_UNPOWERED = SCardStates.SCARD_STATE_UNPOWERED,
        }

        /// <summary>
        /// Builds the enum value bit by bit rather than by casting, so only the eleven defined bits
        /// survive. For example 34 (CHANGED 2 + PRESENT 32) yields SCARD_STATE_CHANGED |
        /// SCARD_STATE_PRESENT, and 4096 + 32 yields just SCARD_STATE_PRESENT.
        /// </summary>
        public static Values StateEnum(uint stateCode)
        {
            // Starts from zero so each test below can only add flags with |=, never remove them.
            Values code = Values.SCARD_STATE_UNAWARE;
            // A nonzero AND result means the bit is set; the positive int constant converts to
            // uint exactly for this test.
            if ((stateCode & SCardStates.SCARD_STATE_IGNORE) > 0)
            {
                code |= Values.SCARD_STATE_IGNORE;
            }

            if ((stateCode & SCardStates.SCARD_STATE_CHANGED) > 0)
            {
                code |= Values.SCARD_STATE_CHANGED;
            }

            if ((stateCode & SCardStates.SCARD_STATE_UNKNOWN) > 0)
            {
                code |= Values.SCARD_STATE_UNKNOWN;
            }

            if ((stateCode & SCardStates.SCARD_STATE_UNAVAILABLE) > 0)
            {
                code |= Values.SCARD_STATE_UNAVAILABLE;
            }

            if ((stateCode & SCardStates.SCARD_STATE_EMPTY) > 0)
            {
                code |= Values.SCARD_STATE_EMPTY;
            }

            if ((stateCode & SCardStates.SCARD_STATE_PRESENT) > 0)
            {
                code |= Values.SCARD_STATE_PRESENT;
            }

            if ((stateCode & SCardStates.SCARD_STATE_ATRMATCH) > 0)
            {
                code |= Values.SCARD_STATE_ATRMATCH;
            }

            if ((stateCode & SCardStates.SCARD_STATE_EXCLUSIVE) > 0)
            {
                code |= Values.SCARD_STATE_EXCLUSIVE;
            }

            if ((stateCode & SCardStates.SCARD_STATE_INUSE) > 0)
            {
                code |= Values.SCARD_STATE_INUSE;
            }

            if ((stateCode & SCardStates.SCARD_STATE_MUTE) > 0)
            {
                code |= Values.SCARD_STATE_MUTE;
            }

            if ((stateCode & SCardStates.SCARD_STATE_UNPOWERED) > 0)
            {
                code |= Values.SCARD_STATE_UNPOWERED;
            }

            // A word of zero sets no bit above, so the result is already SCARD_STATE_UNAWARE; this
            // assignment keeps that case explicit and matches the zero check in StateEnumString.
            if (stateCode == SCardStates.SCARD_STATE_UNAWARE)
            {
                code = Values.SCARD_STATE_UNAWARE;
            }

            return code;
        }

        /// <summary>
        /// Lists the set flags in ascending bit order, each name followed by the separator; for 34
        /// the builder holds "SCARD_STATE_CHANGED | SCARD_STATE_PRESENT | " before the trailing
        /// separator is trimmed.
        /// </summary>
        public static string StateEnumString(uint stateCode)
        {
            // Every branch appends a name plus the three-character " | ", which the final trim of
            // builder.Length - 3 relies on; any added branch must append the same separator.
            var builder = new System.Text.StringBuilder();
            if ((stateCode & SCardStates.SCARD_STATE_IGNORE) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_IGNORE_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_CHANGED) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_CHANGED_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_UNKNOWN) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_UNKNOWN_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_UNAVAILABLE) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_UNAVAILABLE_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_EMPTY) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_EMPTY_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_PRESENT) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_PRESENT_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_ATRMATCH) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_ATRMATCH_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_EXCLUSIVE) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_EXCLUSIVE_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_INUSE) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_INUSE_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_MUTE) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_MUTE_STRING);
                builder.Append(" | ");
            }

            if ((stateCode & SCardStates.SCARD_STATE_UNPOWERED) > 0)
            {
                builder.Append(SCardStates.SCARD_STATE_UNPOWERED_STRING);
                builder.Append(" | ");
            }

            // Only an exact zero adds the UNAWARE name. A nonzero word with no defined bits, such
            // as 4096, appends nothing, and the method then returns an empty string.
            if (stateCode == SCardStates.SCARD_STATE_UNAWARE)
            {
                builder.Append(SCardStates.SCARD_STATE_UNAWARE_STRING);
                builder.Append(" | ");
            }

            // Remove the last occurence of " | ".
            return builder.Length > 0 ? builder.ToString(0, builder.Length - 3) : builder.ToString();
        }
    }
}
