/*
 * Wraps an HttpClient for the service tests. LogIn builds the client on a shared cookie container
 * and runs the legacy login, whose cookies, including XSRF-TOKEN, every later request reuses. Send
 * and Post serialize a body to JSON and add the token from the cookie as the X-XSRF-TOKEN header.
 * Parse then asserts success and returns the JSON answer. CreateMessageType and CreateTip chain
 * such posts to set up test data.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MsgFinder.Tests
{
    /// <summary>
    /// A browser session on the service: logged in through the legacy login, sending JSON with the
    /// XSRF header the service asks of every non-GET request.
    /// </summary>
    public sealed class AdminClient
    {
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly ServiceHost host;
        public HttpClient Http { get; }

        private AdminClient(ServiceHost host)
        {
            this.host = host;
            // The client is built on this container, so cookies set by the login are sent again
            // with each request.
            Http = host.CreateClient(cookies);
            Http.DefaultRequestHeaders.Accept.ParseAdd("application/json");
        }

        public static async Task<AdminClient> LogIn(ServiceHost host, string user = "admin", string securedEntities = "")
        {
            var client = new AdminClient(host);
            // Must finish before any SendRaw, which reads the XSRF-TOKEN cookie that the login
            // leaves.
            await host.LegacyLogin(client.Http, user, securedEntities);
            return client;
        }

        public async Task<JsonElement> Get(string url) => Parse(await Http.GetAsync(url));

        public async Task<JsonElement> Send(HttpMethod method, string url, object body) => Parse(await SendRaw(method, url, body));

        public Task<HttpResponseMessage> SendRaw(HttpMethod method, string url, object body)
        {
            var request = new HttpRequestMessage(method, url)
            {
                Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")
            };
            // Single fails unless exactly one XSRF-TOKEN cookie exists for the base address.
            request.Headers.Add("X-XSRF-TOKEN", cookies.GetCookies(host.BaseAddress).Cast<Cookie>().Single(c => c.Name == "XSRF-TOKEN").Value);
            // No status check happens here, so tests can inspect refused requests; Send passes the
            // response on to Parse.
            return Http.SendAsync(request);
        }

        public Task<JsonElement> Post(string url, object body) => Send(HttpMethod.Post, url, body);

        /// <summary>Creates group, subgroup and a message type with English and German texts; returns the message type id.</summary>
        public async Task<int> CreateMessageType(string group, long code, string english, string german, int[] liuids = null, int[] components = null, bool serviceRelevant = true)
        {
            // Each step uses the id returned by the previous post. The group comes first, then the
            // subgroup Oil covering codes 0 to 4096, then the message type with its English text
            // as language 1, then the German text as language 2.
            var groupId = (await Post("api/messagegroups", new { name = group })).GetProperty("id").GetInt32();
            var subgroupId = (await Post("api/messagesubgroups", new { name = "Oil", messageGroupId = groupId, minMessageTypeCode = 0, maxMessageTypeCode = 4096 })).GetProperty("id").GetInt32();
            var id = (await Post("api/messagetypes", new
            {
                code, isOperationRelevant = true, isServiceRelevant = serviceRelevant, messageSubgroupId = subgroupId,
                linkedLiuids = liuids ?? new int[0], linkedComponents = components ?? new int[0],
                firstMessageText = new { activationText = english, deactivationText = english + " (gone)", languageId = 1 }
            })).GetProperty("id").GetInt32();
            await Post("api/messagetexts", new { activationText = german, deactivationText = german + " (weg)", languageId = 2, messageTypeId = id });
            return id;
        }

        /// <summary>
        /// Creates a tip with an English text, linked to the message type with priority 5 and to
        /// the single given Liuid, and returns the new tip's id.
        /// </summary>
        public async Task<int> CreateTip(int messageTypeId, string text, int tipTypeId = 1, int liuid = 1) =>
            (await Post("api/tips", new
            {
                tipTypeId,
                firstTipText = new { languageId = 1, text },
                firstMessageTypeTip = new { messageTypeId, priority = 5, liuidIds = new int?[] { liuid }, componentIds = new int?[0] },
                ignoreUnrelatedTaxonomyLinks = true
            })).GetProperty("id").GetInt32();

        private static JsonElement Parse(HttpResponseMessage response)
        {
            // Reads the body synchronously and puts the status, URI and body in the failure
            // message.
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {response.RequestMessage.RequestUri}: {text}");
            // An empty body gives the default JsonElement. Otherwise the root is cloned so it
            // stays usable after the JsonDocument is dropped.
            return text.Length == 0 ? default : JsonDocument.Parse(text).RootElement.Clone();
        }
    }
}
