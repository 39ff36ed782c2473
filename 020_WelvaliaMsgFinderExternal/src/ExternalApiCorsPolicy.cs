/*
 * Registers a named CORS policy on CorsOptions that lets any origin, sending any headers, make
 * only GET requests.
 */
using Microsoft.AspNetCore.Cors.Infrastructure;

namespace Welvalia.MsgFinder.External
{
    public static class ExternalApiCorsPolicy
    {
        /// <summary>
        /// Callers must apply the policy by this exact name.
        /// </summary>
        public const string PolicyName = "ExternalAPI";

        public static void AddExternalApiCorsPolicy(this CorsOptions options)
        {
            options.AddPolicy(PolicyName, builder =>
            {
                builder
                    .AllowAnyOrigin()
                    .AllowAnyHeader()
                    .WithMethods("GET");
            });
        }
    }
}
