/*
 * Decides whether the current Windows user counts as internal by looking the account up in the
 * directory. The user-name part of the Windows identity is escaped and used in a SamAccountName
 * search. The userAccountControl flags of the found entry are then compared with a fixed value. No
 * match, a different flag value, or any exception gives false.
 */
using System;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace Welvalia.MCom.MComSculi.Impl.Utility
{
    public static class Ldap
    {
        public static bool IsUserWelvaliaIntern()
        {
            try
            {
                // Uses the path in MCOM_LDAP_PATH when that variable is set, and a built-in
                // default path otherwise.
                using (DirectoryEntry directoryEntry = new DirectoryEntry(Environment.GetEnvironmentVariable("MCOM_LDAP_PATH") ?? "GC://directory.example"))
                {
                    using (DirectorySearcher searcher = new DirectorySearcher(directoryEntry))
                    {
                        searcher.Filter = String.Format("(SamAccountName={0})", EscapeLdapFilterValue(GetUserName()));
                        searcher.PropertiesToLoad.Add("userAccountControl");

                        SearchResult result = searcher.FindOne();
                        if (result == null)
                        {
                            return false;
                        }
                        // The search result is opened as its own entry before its property is
                        // read.
                        DirectoryEntry userEntry = new DirectoryEntry(result.Path);

                        var flags = Convert.ToInt32(userEntry.Properties["userAccountControl"].Value);
                        // The comparison is exact. A value of 0x200 alone gives true; 0x202, or
                        // any other value with extra bits, gives false.
                        var userStatus = flags == 0x200 ? true : false;
                        return userStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception, including an unreachable directory, gives false.
                return false;
            }
        }

        private static String GetUserName()
        {
            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
            if (windowsIdentity != null)
            {
                // Only names of the form X\Y yield Y. For example, A\B\C splits into three parts,
                // and an empty string is returned.
                if (windowsIdentity.Name.Contains(@"\"))
                {
                    var parts = windowsIdentity.Name.Split('\\');
                    if (parts.Count() == 2)
                    {
                        return parts[1];
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces backslash, asterisk, parentheses, and NUL with a backslash and two hex digits;
        /// for example, a*b becomes a\2ab. The user name then cannot change the structure of the
        /// filter.
        /// </summary>
        private static String EscapeLdapFilterValue(String value)
        {
            var builder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        builder.Append(@"\5c");
                        break;
                    case '*':
                        builder.Append(@"\2a");
                        break;
                    case '(':
                        builder.Append(@"\28");
                        break;
                    case ')':
                        builder.Append(@"\29");
                        break;
                    case '\0':
                        builder.Append(@"\00");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }
    }
}
