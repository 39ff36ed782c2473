/*
 * Serves generated export files as static content under the /exports URL path, from the configured
 * export directory.
 */
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public static class ExportExtensions
    {
        public static void UseMsgFinderExports(this IApplicationBuilder app, IOptions<ExportOptions> exportOptions)
        {
            // The directory is resolved relative to the process working directory and created if
            // missing, because PhysicalFileProvider requires an existing root.
            var directory = new DirectoryInfo(Path.Combine(Directory.GetCurrentDirectory(), exportOptions.Value.ExportDirectory));
            if (!directory.Exists)
            {
                directory.Create();
            }

            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(directory.FullName),
                RequestPath = new PathString("/exports")
            });
        }
    }
}
