/*
 * Contract for reporting the application version and the database version, each as a string.
 */
using System.Data.SqlClient;

namespace Welvalia.MsgFinder.API.Utility

{
    public interface IVersionRetriever
    {
        string GetApplicationVersion();
        string GetDatabaseVersion();
    }
}
