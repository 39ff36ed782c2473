using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UpdateOptionPrireren.CommonTools
{
    /// <summary>
    /// Turns the terminal output of the device's option commands into what the COM interface returns.
    /// </summary>
    public static class StringExtensions
    {
        // An option line of the "prireren-options" menu: the option command, then its description.
        private static readonly Regex OptionLine = new Regex(@"^\s*(?:\d+\)\s*)?(prireren-options-[\w-]+)\s+(.*?)\s*$");

        /// <summary>
        /// Drops terminal control sequences, carriage returns, shell prompts and the closing '#' line of the
        /// options report, and leading and trailing empty lines.
        /// </summary>
        public static string ConvertPrirerenReportUserFriendly(this string report)
        {
            if (string.IsNullOrEmpty(report))
                return string.Empty;

            string text = Regex.Replace(report, @"\x1B\[[0-9;?]*[A-Za-z]|\S+@prireren:\S*\s*#\s?", "").Replace("\r", "");
            var lines = text.Split('\n').Where(l => !Regex.IsMatch(l, @"^\s*#+\s*$"));

            return string.Join("\n", lines).Trim('\n');
        }

        /// <summary>
        /// Adds the option commands of the menu text to the list.
        /// </summary>
        public static void ConvertToOptionsList(this string menu, List<string> options)
        {
            options.AddRange(menu.ConvertToOptionsWithDescList().Select(o => o.Key));
        }

        /// <summary>
        /// The option commands of the menu text with their descriptions.
        /// </summary>
        public static List<KeyValuePair<string, string>> ConvertToOptionsWithDescList(this string menu)
        {
            return (menu ?? string.Empty).Replace("\r", "").Split('\n')
                .Select(l => OptionLine.Match(l))
                .Where(m => m.Success)
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value))
                .ToList();
        }
    }
}
