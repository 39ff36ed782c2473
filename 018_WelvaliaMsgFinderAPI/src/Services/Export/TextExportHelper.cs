/*
 * Static helpers for text exports: section headers, the message code in the chosen number form,
 * and escaping text values so each fits on one line.
 */
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.API.Services.Export.Parameters;

using System;

using System.Threading.Tasks;
using System.IO;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public class TextExportHelper
    {
        /// <summary>
        /// Writes a blank line, a dashed comment line, and then the header line. For type "Group"
        /// and name "A", the comment line starts with dashes followed by Group "A", is padded with
        /// dashes to 77 characters and closed with "#"; the header line is !Group, a tab and A.
        /// PadRight never truncates, so a long title makes the comment line run past 78 characters.
        /// Without a name, only the type appears.
        /// </summary>
        public static async Task WriteHeader(TextWriter destination, string type, string name = null)
        {
            string commentHeaderTitle = type;
            string effectiveHeader = "!" + type;
            if (name != null)
            {
                commentHeaderTitle += " \"" + name + "\"";
                effectiveHeader += "\t" + name;
            }

            await destination.WriteLineAsync();
            await destination.WriteLineAsync(GetCommentHeader(commentHeaderTitle));
            await destination.WriteLineAsync(effectiveHeader);
        }

        private static string GetCommentHeader(string title)
        {
            return ("#---------------------- " + title + " ").PadRight(77, '-') + "#";
        }

        public static string GetMessageTypeCode(MessageType messageType, ExportParameters exportParameters) =>
            !exportParameters.OutputDecimalCodes
                ? messageType.CodeAsHexString
                : messageType.Code.ToString();

        /// <summary>
        /// Backslashes are doubled first, so the escapes added afterwards are not doubled again.
        /// Environment.NewLine is replaced before a lone "\n", so the platform newline becomes a
        /// single \n. A null input returns null.
        /// </summary>
        public static string EscapeText(string text) =>
            text?
                .Replace("\\", "\\\\")
                .Replace(Environment.NewLine, "\\n")
                .Replace("\n", "\\n")
                .Replace("\t", "\\t");
    }
}
