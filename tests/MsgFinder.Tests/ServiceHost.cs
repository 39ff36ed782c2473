/*
 * Starts the real service in-process for the test classes and shuts it down afterwards.
 * InitializeAsync makes a new temp folder and builds the host through Program.BuildWebHost on a
 * free loopback port, with command-line style settings that point the content root, export folder
 * and database file into it, then starts the host; DisposeAsync stops the host and deletes the
 * folder. Tests reach the host through CreateClient and sign in with LegacyLogin, whose token is
 * built from the same Secret that the host was given. ServiceCollection lets several test classes
 * share one instance.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Welvalia.MsgFinder.API;
using Xunit;

namespace MsgFinder.Tests
{
    /// <summary>
    /// Starts the service as Program.Main does (Program.BuildWebHost) on 127.0.0.1 and a free port,
    /// on a fresh database file in a temporary folder, with a login secret made for the run.
    /// </summary>
    public sealed class ServiceHost : IAsyncLifetime
    {
        /// <summary>
        /// Static, so the token built in LegacyLogin matches the secret passed to every host
        /// started in this test run.
        /// </summary>
        public static readonly string Secret = Guid.NewGuid().ToString("N");

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "msgfinder-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The port is chosen when the fixture is constructed and stays unbound until the host
        /// binds it in InitializeAsync.
        /// </summary>
        public int Port { get; } = FreePort();
        public IWebHost Host { get; private set; }
        public Uri BaseAddress => new Uri($"http://127.0.0.1:{Port}/");

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(Folder);
            // Goes five folders up from the test binaries to the API project, so its content files
            // are found.
            var apiFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../018_WelvaliaMsgFinderAPI"));
            Host = Program.BuildWebHost(Port, new[]
            {
                "--contentRoot=" + apiFolder,
                "--LIMSG_SECRET=" + Secret,
                "--ExportDirectory=" + Path.Combine(Folder, "exports"),
                "--ConnectionStrings:DefaultConnection=Data Source=" + Path.Combine(Folder, "limsg.db"),
            });
            await Host.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await Host.StopAsync();
            Host.Dispose();
            // An IOException while deleting the temp folder is swallowed, so cleanup does not fail
            // the run.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>A client with its own cookies that does not follow redirects.</summary>
        public HttpClient CreateClient(CookieContainer cookies = null)
        {
            // Without auto-redirect, tests can see the login redirects themselves; the cookie
            // container keeps the session and the XSRF cookie.
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = cookies ?? new CookieContainer() };
            return new HttpClient(handler) { BaseAddress = BaseAddress };
        }

        /// <summary>Logs in through /home/login with a token made as the legacy login page makes it.</summary>
        public async Task<HttpResponseMessage> LegacyLogin(HttpClient client, string user, string securedEntities, string sessionLanguage = null, string token = null)
        {
            // The default token is the lowercase hex MD5 of the user, the secured entities without
            // commas, and the secret; for viewer with view_tips,view_tip_types_level1 the input is
            // viewerview_tipsview_tip_types_level1 followed by the secret.
            token = token ?? Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(user + securedEntities.Replace(",", "") + Secret))).ToLowerInvariant();
            // Values go into the query unescaped, and a null sessionLanguage leaves
            // session_language empty.
            return await client.GetAsync($"home/login?user={user}&secured_entities={securedEntities}&authenticity_token={token}&session_language={sessionLanguage}");
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped after the port is read,
            // so the host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Test classes marked with this collection name share one ServiceHost, and xUnit does not run
    /// them in parallel with each other.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServiceCollection : ICollectionFixture<ServiceHost>
    {
        public const string Name = "MsgFinder service";
    }
}
