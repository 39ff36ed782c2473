/*
 * Reports two versions: the running assembly's informational version, and the database version
 * stored in the SystemOptions row named "Database.Version".
 */
using Welvalia.MsgFinder.Common.Model.Entities;
using System.Linq;
using System.Reflection;

namespace Welvalia.MsgFinder.API.Utility
{
    public class VersionRetriever : IVersionRetriever
    {
        private const string DatabaseVersionSystemOptionName = "Database.Version";

        public ILiMsgContext LiMsgContext { get; }

        public VersionRetriever(ILiMsgContext liMsgContext)
        {
            LiMsgContext = liMsgContext;
        }

        public string GetApplicationVersion()
        {
            // If the assembly has no informational-version attribute, GetCustomAttribute returns
            // null and this line throws.
            return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
        }

        public string GetDatabaseVersion()
        {
            // Returns null when no row has the name, and throws when more than one does.
            return LiMsgContext.SystemOptions.SingleOrDefault(_ => _.Name == DatabaseVersionSystemOptionName)?.Value;
        }
    }
}
