/*
 * Configures the web host. ConfigureServices registers Swagger, CORS, gzip compression, cookie
 * authentication, authorization policies, MVC with cache profiles and JSON/XML formatters, bound
 * options and the application's services. Configure then builds the request pipeline from them.
 * The host calls ConfigureServices before Configure, so the IOptions<ExportOptions> that Configure
 * receives is already bound from the ExportDirectory setting. Pipeline order matters: static
 * files, exports and URL rewriting run before authentication and MVC.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Welvalia.MsgFinder.API.Authorization;
using Welvalia.MsgFinder.API.Middlewares;
using Welvalia.MsgFinder.API.Services.Export;
using Welvalia.MsgFinder.API.Utility;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.External;
using Newtonsoft.Json.Serialization;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Globalization;
using Microsoft.AspNetCore.Localization;

namespace Welvalia.MsgFinder.API
{
    public class Startup
    {
        public IConfiguration Configuration { get; set; }

        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
            // Sets the app-domain value that |DataDirectory| placeholders resolve to. The plain
            // concatenation depends on BaseDirectory ending with a path separator.
            AppDomain.CurrentDomain.SetData(
                "DataDirectory",
                Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "OfflineDB"));
        }

        public void ConfigureServices(IServiceCollection services)
        {
            // Avoid exception on HttpRequestExtension.GetToken()
            // IIS Anonymous Authorization
            services.Configure<IISOptions>(options =>
            {
                // With this off, IIS does not set the Windows identity on every request. It is
                // only used where a policy asks for the "Windows" scheme, as the
                // WindowsAuthentication policy below does.
                options.AutomaticAuthentication = false;
            });

            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo { Title = "MsgFinder.API", Version = "v1" });
                c.DescribeAllParametersInCamelCase();
                // Generic schema ids lose their brackets, so an id such as "PagedResult[Message]"
                // becomes "PagedResultOfMessage".
                c.CustomSchemaIds(type => type.FriendlyId(false).Replace("[", "Of").Replace("]", ""));
                c.OperationFilter<OperationIdAssigningOperationFilter>();
                c.TagActionsBy(apiDescription =>
                {
                    // The direct cast throws if an action is not a controller action. A controller
                    // named "Messages" gets the tag "MessagesApi".
                    var controllerActionDescriptor = ((ControllerActionDescriptor)apiDescription.ActionDescriptor);
                    return new[] { controllerActionDescriptor.ControllerName + "Api" };
                });
            });

            services.AddCors(options =>
            {
                options.AddExternalApiCorsPolicy();
            });

            services.AddResponseCompression(options =>
            {
                // Gzip is the only registered provider. The middleware's defaults decide whether
                // HTTPS responses are compressed.
                options.Providers.Add<GzipCompressionProvider>();
            });

            services.AddMemoryCache();

            // "Cookies" becomes the default scheme, so unauthenticated challenges redirect to the
            // login path below.
            services.AddAuthentication("Cookies")
                .AddCookie(options =>
                {
                    // Name of the cookie
                    options.Cookie.Name = "Welvalia.MsgFinder.Authentication";

                    // URI path to login page
                    options.LoginPath = new PathString("/home/loginwin");

                    // Return 403 Forbidden instead of redirecting when access is denied
                    options.Events = new CookieAuthenticationEvents
                    {
                        OnRedirectToAccessDenied = context =>
                        {
                            // Replacing the event stops the default redirect, and Clear discards
                            // anything already written to the response.
                            context.Response.Clear();
                            context.Response.StatusCode = StatusCodes.Status403Forbidden;
                            return System.Threading.Tasks.Task.FromResult(0);
                        },
                    };
                });

            services.AddAuthorization(options =>
            {
                options.AddPolicy("OnlineEnvironment", policy => policy.Requirements.Add(new OnlineEnvironmentRequirement()));
                options.AddPolicy("WindowsAuthentication", policy =>
                {
                    // This authenticates with the IIS Windows scheme instead of the cookie, and
                    // still needs the online-environment requirement.
                    policy.AddAuthenticationSchemes("Windows");
                    policy.AddRequirements(new OnlineEnvironmentRequirement());
                });

                // Registers one policy per permission, named after the enum value; ModifyMessages
                // gives the policy "ModifyMessages".
                PolicyHelper.AddPermissionPolicies(
                    options,
                    Permission.ModifyMessages,
                    Permission.PerformImports,
                    Permission.PerformExports,
                    Permission.ModifyTips,
                    Permission.ModifyExportTemplates,
                    Permission.ViewTips,
                    Permission.SearchTips,
                    Permission.Administrate,
                    Permission.DeleteEntities,
                    Permission.PerformBulkOperations);

                options.AddPolicy("ModifyMessagesAndTips", policy =>
                {
                    // Uses PermissionRequirement's default matching. LinkMessagesAndTips below
                    // passes MatchingBehaviour.Any instead, so either permission is enough there.
                    policy.Requirements.Add(new PermissionRequirement(
                        Permission.ModifyMessages,
                        Permission.ModifyTips));
                });
                options.AddPolicy("LinkMessagesAndTips", policy =>
                {
                    policy.Requirements.Add(new PermissionRequirement(
                        MatchingBehaviour.Any,
                        Permission.ModifyMessages,
                        Permission.ModifyTips));
                });
            });            

            services.AddMvc(options =>
            {
                // UseMvc in Configure throws while endpoint routing is enabled, so this must stay
                // false.
                options.EnableEndpointRouting = false;
                // Actions refer to these profiles by name. The int cast truncates, so 90.5 seconds
                // becomes a 90-second duration.
                options.CacheProfiles.Add("ChangesRarely", new CacheProfile()
                {
                    Duration = (int)Cache.CacheExpirationTimes.ExpiresRarely.TotalSeconds
                });
                options.CacheProfiles.Add("ChangesFrequently", new CacheProfile()
                {
                    Duration = (int)Cache.CacheExpirationTimes.ExpiresFrequently.TotalSeconds
                });
                // These settings produce "Cache-Control: no-store" with no max-age.
                options.CacheProfiles.Add("NoCaching", new CacheProfile()
                {
                    Location = ResponseCacheLocation.None,
                    NoStore = true
                });
            })
            .AddNewtonsoftJson(options =>
            {
                // Set the naming strategy, because lowerCamelCaseProperties is deprecated
                // see: https://github.com/aspnet/Announcements/issues/194
                options.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            })
            .AddXmlSerializerFormatters();

            services.AddSingleton(Configuration);
            services.AddOptions();

            services.Configure<ExportOptions>(exportOptions =>
            {
                // Falls back to "exports" when the ExportDirectory key is missing.
                exportOptions.ExportDirectory = Configuration.GetValue<string>("ExportDirectory", "exports");
            });

            // If the section is missing, HelpResources keeps its default property values.
            services.Configure<HelpResources>(Configuration.GetSection("HelpResources"));

            ServiceRegistrations.AddMsgFinderServices(services);
        }

        public void Configure(
            IApplicationBuilder app,
            IHostingEnvironment env,
            ILoggerFactory loggerFactory,
            IOptions<ExportOptions> exportOptions)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();

                // Apply the Cors policy, which allows the Angular debug web application to access the API when running on different ports
                app.UseCors(builder =>
                    builder.WithOrigins("http://localhost:4200")
                        .AllowAnyMethod()
                        .AllowAnyHeader()
                        .AllowCredentials()
                );

                app.UseSwagger(c =>
                {
                    // Points the document's server entry at the scheme and host of each request,
                    // so "Try it out" calls the same host the UI came from.
                    c.PreSerializeFilters.Add((swaggerDoc, httpReq) => swaggerDoc.Servers = new List<OpenApiServer> { new OpenApiServer { Url = $"{httpReq.Scheme}://{httpReq.Host.Value}" } });
                });

                app.UseSwaggerUI(c =>
                {
                    c.SwaggerEndpoint("/swagger/v1/swagger.json", "MsgFinder.API v1");
                });
            }

            // This comes before the static-file middleware, so static responses can be compressed
            // too.
            app.UseResponseCompression();
            // This only rewrites a directory request to its default document, such as index.html,
            // so it must run before UseStaticFiles serves it.
            app.UseDefaultFiles();
            app.UseStaticFiles();

            // Runs before authentication, so the cookie user is not yet set on requests it
            // handles.
            app.UseMsgFinderExports(exportOptions);
            app.UseMiddleware<UrlRewriter>();

            if (!env.IsDevelopment())
            {
                // XSRF checks apply only outside development, where the cross-origin dev client is
                // not allowed.
                app.UseMiddleware<XsrfProtection>();
            }

            // Middleware after this point and MVC see the user restored from the cookie.
            app.UseAuthentication();

            var supportedCultures = new List<CultureInfo>
            {
                new CultureInfo("de"),
                new CultureInfo("en")
            };
            // Accept-Language is the only culture source. "de-AT" falls back to its parent "de",
            // and an unsupported language such as "fr" falls back to "en".
            app.UseRequestLocalization(new RequestLocalizationOptions()
            {
                DefaultRequestCulture = new RequestCulture("en"),
                SupportedCultures = supportedCultures,
                RequestCultureProviders = new List<IRequestCultureProvider>()
                {
                    new AcceptLanguageHeaderRequestCultureProvider()
                }
            });

            // MVC comes last, so it sees the rewritten path, the authenticated user and the
            // request culture.
            app.UseMvc();
        }
    }
}
