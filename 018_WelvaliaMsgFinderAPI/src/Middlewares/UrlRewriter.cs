/*
 * Sends the single-page app's wwwroot/index.html for any request path outside the /api, /home,
 * /exports and /external/v2 prefixes, and passes every other request to the next middleware.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.IO;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Middlewares
{
    public class UrlRewriter
    {
        public RequestDelegate Next { get; }

        public UrlRewriter(RequestDelegate next)
        {
            this.Next = next;
        }

        public async Task Invoke(HttpContext httpContext)
        {
            var path = httpContext.Request.Path;
            // StartsWithSegments matches whole path segments, so /apis or /homepage still get
            // index.html while /api/x goes on down the pipeline.
            if (!path.StartsWithSegments("/api")
                && !path.StartsWithSegments("/home")
                && !path.StartsWithSegments("/exports")
                && !path.StartsWithSegments("/external/v2"))
            {
                await httpContext.Response.SendFileAsync(Path.Combine("wwwroot", "index.html"));
            }
            else
            {
                await Next(httpContext);
            }
        }
    }
}
