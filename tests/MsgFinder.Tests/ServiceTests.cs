/*
 * Tests the service's HTTP surface and a few services resolved straight from its container: the
 * anonymous home endpoints, legacy login and session language, the policy checks, the XSRF check,
 * additional-info formatting and UI language names. The host comes from the shared collection, so
 * each test that logs in makes its own client with its own cookie container to keep sessions
 * apart.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Welvalia.MsgFinder.API.Controllers;
using Welvalia.MsgFinder.API.Services.Language;
using Welvalia.MsgFinder.API.Services.Search;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Xunit;

namespace MsgFinder.Tests
{
    [Collection(ServiceCollection.Name)]
    public class ServiceTests
    {
        private readonly ServiceHost _service;

        public ServiceTests(ServiceHost service)
        {
            _service = service;
        }

        [Fact]
        public async Task Home_ping_info_and_help_answer()
        {
            var client = _service.CreateClient();

            Assert.Equal("pong", await client.GetStringAsync("home/ping"));
            var info = await client.GetStringAsync("home/info");
            // The info JSON is checked as raw text, so only the version prefix 1.0.0 and the
            // online flag are matched.
            Assert.Contains("\"version\":\"1.0.0", info);
            Assert.Contains("\"isOnline\":true", info);
            Assert.Contains("\"userManualUrl\":\"help/manual_en.pdf\"", await client.GetStringAsync("home/help"));
        }

        [Fact]
        public async Task Legacy_login_keeps_the_session_language_and_a_wrong_token_gives_no_login()
        {
            var client = _service.CreateClient();
            // The token 0123 cannot match the MD5 value, so the login only redirects and leaves no
            // session; the protected tiptexts route still redirects after it.
            var refused = await _service.LegacyLogin(client, "mallory", "view_tips", token: "0123");
            Assert.Equal(HttpStatusCode.Redirect, refused.StatusCode);
            Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("api/tiptexts/1")).StatusCode);

            // session_language german switches the help link to the German manual for this
            // client's session.
            await _service.LegacyLogin(client, "gerda", "view_tips", "german");
            Assert.Contains("\"userManualUrl\":\"help/manual_de.pdf\"", await client.GetStringAsync("home/help"));
        }

        [Fact]
        public async Task A_policy_route_is_refused_without_login_and_without_the_permission()
        {
            var client = _service.CreateClient();
            var anonymous = await client.GetAsync("api/tiptexts/1");
            Assert.Equal(HttpStatusCode.Redirect, anonymous.StatusCode);
            // Anonymous requests to a policy route are redirected to /home/loginwin rather than
            // answered with 401.
            Assert.StartsWith("/home/loginwin", anonymous.Headers.Location.AbsolutePath);

            await _service.LegacyLogin(client, "viewer", "view_tips,view_tip_types_level1");
            // This login lacks the permission the user search needs, so that route gives 403 while
            // reading a tip text succeeds.
            Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync("api/user/search?adName=x&offset=0&limit=5")).StatusCode);
            var permitted = await client.GetAsync("api/tiptexts/1");
            Assert.True(permitted.IsSuccessStatusCode, permitted.StatusCode.ToString());
        }

        [Fact]
        public async Task Every_policy_a_controller_names_is_registered()
        {
            // Collects the Policy names of [Authorize] attributes on each controller class and its
            // methods in the API assembly, dropping attributes with no policy and duplicates.
            var policies = typeof(HomeController).Assembly.GetTypes()
                .Where(type => typeof(ControllerBase).IsAssignableFrom(type))
                .SelectMany(type => type.GetCustomAttributes<AuthorizeAttribute>().Concat(type.GetMethods().SelectMany(method => method.GetCustomAttributes<AuthorizeAttribute>())))
                .Select(attribute => attribute.Policy)
                .Where(policy => policy != null)
                .Distinct();
            var provider = _service.Host.Services.GetRequiredService<IAuthorizationPolicyProvider>();

            foreach (var policy in policies)
            {
                // The default policy provider returns null for a name that is not registered.
                Assert.True(await provider.GetPolicyAsync(policy) != null, $"policy {policy} not registered");
            }
        }

        [Fact]
        public async Task A_non_GET_request_needs_the_XSRF_header_matching_the_cookie()
        {
            var cookies = new CookieContainer();
            var client = _service.CreateClient(cookies);
            // The login stores an XSRF-TOKEN cookie; a POST without the matching X-XSRF-TOKEN
            // header gets 403 and the plain text message.
            await _service.LegacyLogin(client, "editor", "modify_tips");
            var tipText = new StringContent("{}", Encoding.UTF8, "application/json");

            var withoutHeader = await client.PostAsync("api/tiptexts", tipText);
            Assert.Equal(HttpStatusCode.Forbidden, withoutHeader.StatusCode);
            Assert.Equal("Invalid XSRF token.", await withoutHeader.Content.ReadAsStringAsync());

            // Once the cookie value is copied into the header, the request passes the check and
            // only the empty body fails, with 400.
            client.DefaultRequestHeaders.Add("X-XSRF-TOKEN", cookies.GetCookies(_service.BaseAddress)["XSRF-TOKEN"].Value);
            var withHeader = await client.PostAsync("api/tiptexts", tipText);
            Assert.Equal(HttpStatusCode.BadRequest, withHeader.StatusCode);
        }

        [Fact]
        public void Additional_info_fills_the_parameters_into_the_message_texts()
        {
            // The processor is resolved inside a scope created for this test.
            using var scope = _service.Host.Services.CreateScope();
            var processor = scope.ServiceProvider.GetRequiredService<IAdditionalInfoProcessor>();
            var results = new SearchResultSet<MessageTypeSearchResultDto>
            {
                Results = new[] { new MessageTypeSearchResultDto { ActivationText = "Axis %u at %x, %% done", LanguageEnglishName = "English" } }
            };

            // The values are hex without 0x: 2A fills %u as 42, FFFFFFFE fills %x as 0xFFFFFFFE,
            // and %% becomes a single %.
            processor.Process(results, new SearchParametersDto { AdditionalInfo1 = "2A", AdditionalInfo2 = "FFFFFFFE" });

            Assert.Equal("Axis 42 at 0xFFFFFFFE, % done", results.Results[0].ActivationText);
        }

        [Theory]
        [InlineData("german", "German")]
        [InlineData("de", "English")]
        public void UI_language_names_are_the_English_language_names(string given, string stored)
        {
            Assert.Equal(stored, new UILanguagesService().GetUILanguageNameOrDefault(given));
        }
    }
}
