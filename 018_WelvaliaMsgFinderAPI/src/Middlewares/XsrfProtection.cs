/*
 * Blocks requests unless the X-XSRF-TOKEN header equals the XSRF-TOKEN cookie, answering 403 with
 * a short text body. GET requests and the /external/v2 path skip the check and go straight to the
 * next middleware.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.IO;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Middlewares
{
    public class XsrfProtection
    {
        public RequestDelegate Next { get; }

        public XsrfProtection(RequestDelegate next)
        {
            Next = next;
        }

        public async Task Invoke(HttpContext httpContext)
        {
            // The method check is an exact, case-sensitive string match, so only "GET" bypasses
            // it; HEAD or OPTIONS requests must still carry a matching token.
            if (httpContext.Request.Method == "GET"
               || httpContext.Request.Path.StartsWithSegments("/external/v2")
               || IsXsrfTokenValid(httpContext))
            {
                await Next(httpContext);
                return;
            }
            httpContext.Response.StatusCode = 403;
            await httpContext.Response.WriteAsync("Invalid XSRF token.");
        }

        private static bool IsXsrfTokenValid(HttpContext httpContext)
        {
            // Both values must be present; a missing header or cookie fails before the values are
            // compared.
            return httpContext.Request.Headers.ContainsKey("X-XSRF-TOKEN")
            && httpContext.Request.Cookies.ContainsKey("XSRF-TOKEN")
            && httpContext.Request.Headers["X-XSRF-TOKEN"] == httpContext.Request.Cookies["XSRF-TOKEN"];
        }
    }
}
