/*
 * Holds SQL and parameters to run, plus any language named in the search.
 */
using System.Data.SqlClient;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class SearchQuery
    {
        public string SqlString { get; set; }
        public SqlParameter[] Parameters { get; set; }
        public string SpecifiedLanguage { get; set; }
    }
}
