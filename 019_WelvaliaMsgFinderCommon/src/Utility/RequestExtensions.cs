/*
 * Returns true only when every given key is present in the query string; with no keys given, All
 * returns true.
 */
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace Welvalia.MsgFinder.Common.Utility
{
    public static class RequestExtensions
    {
        public static bool HasParameters(this HttpRequest request, params string[] parameterKeys)
        {
            return parameterKeys.All(key => request.Query.ContainsKey(key));
        }
    }
}
