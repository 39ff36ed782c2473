/*
 * Checks and issues tokens that vouch for a user's secured-entity list, and turns that list into
 * Permission values. GenerateToken and IsValid hash the same string: the user name, then the
 * entity list without commas, then LimsgSecret. A token made by one therefore passes the other
 * only while both see the same secret. MapSecuredEntitiesToPermissions works apart from the token
 * and only looks names up in SecuredEntityPermissionMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Configuration;
using Welvalia.MsgFinder.Common.Constants;

namespace Welvalia.MsgFinder.Common.Services.Authentication
{
    public class LegacyAuthenticationService : ILegacyAuthenticationService
    {
        /// <summary>
        /// Keys are the exact entity names expected in the comma-separated list; the lookup is
        /// case-sensitive, and a name missing here grants nothing.
        /// </summary>
        public readonly Dictionary<string, Permission[]> SecuredEntityPermissionMap = new Dictionary<string, Permission[]>
        {
            {"search_message_codes", new Permission[1]},
            {
                "modify_message_codes",
                new[]
                {
                    Permission.ModifyMessages
                }
            },
            {
                "view_tips",
                new[]
                {
                    Permission.ViewTips
                }
            },
            {
                "view_tip_types_level1",
                new[]
                {
                    Permission.ViewTipTypesLevel1
                }
            },
            {
                "view_tip_types_level2",
                new[]
                {
                    Permission.ViewTipTypesLevel2
                }
            },
            {
                "view_tip_types_level3",
                new[]
                {
                    Permission.ViewTipTypesLevel3
                }
            },
            {
                "search_tips",
                new[]
                {
                    Permission.SearchTips
                }
            },
            {
                "modify_tips",
                new[]
                {
                    Permission.ModifyTips
                }
            },
            {
                "perform_exports",
                new[]
                {
                    Permission.PerformExports
                }
            },
            {
                "modify_export_templates",
                new[]
                {
                    Permission.ModifyExportTemplates
                }
            },
            {
                "perform_imports",
                new[]
                {
                    Permission.PerformImports
                }
            }
        };
        
        // The secret shared with the legacy login page is kept out of the code: it comes from the
        // LIMSG_SECRET setting (appsettings, environment variable or command line).
        public string LimsgSecret { get; }

        public LegacyAuthenticationService(IConfiguration configuration)
        {
            // Read once at construction, so a later change to the setting does not reach an
            // existing instance.
            LimsgSecret = configuration["LIMSG_SECRET"];
        }

        public bool IsValid(string user, string securedEntities, string authenticityToken)
        {
            var md5 = MD5.Create();
            // Commas are dropped before hashing: user "ann" with "view_tips,search_tips" hashes
            // "annview_tipssearch_tips" followed by the secret, and a null list adds nothing.
            var input = user + securedEntities?.Replace(",", "") + LimsgSecret;
            // The 16-byte MD5 digest becomes 32 lowercase hex characters, and the comparison is
            // exact and case-sensitive, so an uppercase token fails.
            return ByteArrayToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))) == authenticityToken;
        }
        
        public Permission[] MapSecuredEntitiesToPermissions(string securedEntitiesString)
        {
            // Entries are not trimmed, so "view_tips, search_tips" matches only the first name; a
            // null string yields an empty array.
            var securedEntities = securedEntitiesString?.Split(',') ?? new string[0];
            var list = new List<Permission>();

            foreach (var securedEntity in securedEntities)
            {
                if (SecuredEntityPermissionMap.ContainsKey(securedEntity))
                {
                    // Permissions are appended in input order, and a name repeated in the input
                    // adds its permissions again.
                    list.AddRange(SecuredEntityPermissionMap[securedEntity]);
                }
            }

            return list.ToArray();
        }

        public string GenerateToken(string user, string securedEntities)
        {
            var md5 = MD5.Create();
            // Must build its input exactly as IsValid does, or the tokens it issues stop
            // validating.
            var input = user + securedEntities?.Replace(",", "") + LimsgSecret;
            return ByteArrayToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
        }

        private static string ByteArrayToString(byte[] byteArray)
        {
            // Each byte gives two lowercase hex digits, so 0x0A becomes "0a" and the capacity is
            // twice the byte count.
            var sb = new StringBuilder(byteArray.Length * 2);
            foreach (var b in byteArray)
            {
                sb.AppendFormat("{0:x2}", b);
            }
            return sb.ToString();
        }
    }
}
