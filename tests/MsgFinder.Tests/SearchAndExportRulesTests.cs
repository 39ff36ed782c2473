/*
 * Checks the rules that searches and exports depend on, each by creating a few message types and
 * reading back counts or result lists through the HTTP API. The class has its own ServiceHost and
 * database, and every test uses its own codes, so its hex conditions reach only its own rows.
 * Count, Completeness and LinkedTips at the end reduce a search or a template check to the single
 * number or list that an assertion compares.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MsgFinder.Tests
{
    /// <summary>
    /// The rules the searches and exports rest on, run through the given T-SQL on the SQL Server
    /// stand-in: paging, the hierarchy filter, text matching and the permission filters.
    /// </summary>
    public class SearchAndExportRulesTests : IClassFixture<ServiceHost>
    {
        private readonly ServiceHost host;

        public SearchAndExportRulesTests(ServiceHost host)
        {
            this.host = host;
        }

        [Fact]
        public async Task PagingReturnsOnePageInCodeOrderWithTheTotalCount()
        {
            var admin = await AdminClient.LogIn(host);
            var groupId = (await admin.Post("api/messagegroups", new { name = "Paging" })).GetProperty("id").GetInt32();
            // The subgroup's code range, 0 to 4096, takes in all three codes.
            var subgroupId = (await admin.Post("api/messagesubgroups", new { name = "Pages", messageGroupId = groupId, minMessageTypeCode = 0, maxMessageTypeCode = 4096 })).GetProperty("id").GetInt32();
            // The codes are posted in the order 0x103, 0x101, 0x102, so the sorted pages below
            // show that the search orders by code.
            foreach (var code in new[] { 0x103, 0x101, 0x102 })
                await admin.Post("api/messagetypes", new
                {
                    code, isOperationRelevant = true, isServiceRelevant = true, messageSubgroupId = subgroupId, linkedLiuids = new int[0], linkedComponents = new int[0],
                    firstMessageText = new { activationText = "Paginated entry", languageId = 1 }
                });

            // Offset 0 with limit 2 gives 0x101 and 0x102; offset 2 gives only 0x103, while
            // totalCount still counts all three matches.
            var first = await admin.Get("api/messagetypes/search?conditions=\"paginated\":text&offset=0&limit=2");
            var last = await admin.Get("api/messagetypes/search?conditions=\"paginated\":text&offset=2&limit=2");

            Assert.Equal(new[] { 0x101, 0x102 }, first.GetProperty("results").EnumerateArray().Select(r => r.GetProperty("code").GetInt32()));
            Assert.Equal(new[] { 0x103 }, last.GetProperty("results").EnumerateArray().Select(r => r.GetProperty("code").GetInt32()));
            Assert.Equal(3, last.GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task LiuidSearchMatchesAncestorsAndDescendantsButNotSiblings()
        {
            var admin = await AdminClient.LogIn(host);
            // The message type is linked to LIUID 2, Vehicle/Engine: searching by its parent
            // Vehicle or by Engine itself finds it, but searching by its sibling Gearbox does not.
            await admin.CreateMessageType("Hierarchy", 0x201, "Injector leaking", "Einspritzdüse undicht", liuids: new[] { 2 });

            // Conditions are joined with a comma; the hex condition limits the count to this
            // test's message type.
            Assert.Equal(1, await Count(admin, "\"Vehicle\":liuid,\"201\":hex"));
            Assert.Equal(1, await Count(admin, "\"Vehicle/Engine\":liuid,\"201\":hex"));
            Assert.Equal(0, await Count(admin, "\"Vehicle/Gearbox\":liuid,\"201\":hex"));
        }

        [Fact]
        public async Task TextMatchesWordStartsWhateverTheCase()
        {
            var admin = await AdminClient.LogIn(host);
            await admin.CreateMessageType("Words", 0x301, "Hydraulic PUMPING station overheated", "Hydraulikpumpe überhitzt");

            // "pump" matches the start of PUMPING whatever the case, and "overheat" the start of
            // overheated; "umping" lies inside a word and matches nothing.
            Assert.Equal(1, await Count(admin, "\"pump\":text"));
            Assert.Equal(1, await Count(admin, "\"overheat\":text"));
            Assert.Equal(0, await Count(admin, "\"umping\":text"));
        }

        [Fact]
        public async Task UserWithoutSearchPermissionMaySearchByCodeOnlyAndSeesNoTipsAboveItsLevel()
        {
            var admin = await AdminClient.LogIn(host);
            var messageTypeId = await admin.CreateMessageType("Restricted", 0x401, "Sensor fault", "Sensorfehler");
            await admin.CreateTip(messageTypeId, "Clean the sensor", tipTypeId: 1);
            await admin.CreateTip(messageTypeId, "Recalibrate the sensor", tipTypeId: 3);
            // A second client logs in as viewer with view_tips as its only secured entity.
            var viewer = await AdminClient.LogIn(host, "viewer", "view_tips");

            var byText = await viewer.Http.GetAsync("api/messagetypes/search?conditions=\"sensor\":text");
            var byCode = await viewer.Get("api/messagetypes/search?conditions=\"401\":hex");
            var asAdmin = await admin.Get("api/messagetypes/search?conditions=\"401\":hex");

            // That user's text search is refused with 400; its hex search works but lists only the
            // type 1 tip, while the admin sees both.
            Assert.Equal(HttpStatusCode.BadRequest, byText.StatusCode);
            Assert.Equal(new[] { "Clean the sensor" }, LinkedTips(byCode));
            Assert.Equal(new[] { "Clean the sensor", "Recalibrate the sensor" }, LinkedTips(asAdmin).OrderBy(t => t));
        }

        [Fact]
        public async Task ExportFollowsTheTemplatesTaxonomyFilterAndRelevance()
        {
            var admin = await AdminClient.LogIn(host);
            // The first type is linked to component 3 and the second to component 2, which is not
            // service relevant.
            await admin.CreateMessageType("Filtered", 0x501, "Clutch slipping", "Kupplung rutscht", components: new[] { 3 });
            await admin.CreateMessageType("Filtered2", 0x502, "Piston seized", "Kolben fest", components: new[] { 2 }, serviceRelevant: false);

            // A filter on component 1 counts both types (2 types and 4 texts, two languages each),
            // a filter on component 2 counts only its own type, and limiting to service relevance
            // leaves only the 0x501 type.
            var machine = await Completeness(admin, componentId: 1, serviceRelevantOnly: false);
            var pump = await Completeness(admin, componentId: 2, serviceRelevantOnly: false);
            var serviceOnly = await Completeness(admin, componentId: 1, serviceRelevantOnly: true);

            Assert.Equal(2, machine.GetProperty("typesCount").GetInt32());
            Assert.Equal(4, machine.GetProperty("existingTextsCount").GetInt32());
            Assert.Equal(1, pump.GetProperty("typesCount").GetInt32());
            Assert.Equal(1, serviceOnly.GetProperty("typesCount").GetInt32());
        }

        /// <summary>
        /// Each call adds a new template with the given component filter and service-relevance
        /// limit, named after both arguments, and returns that template's message text
        /// completeness.
        /// </summary>
        private static async Task<JsonElement> Completeness(AdminClient admin, int componentId, bool serviceRelevantOnly)
        {
            var templateId = (await admin.Post("api/export/templates", new
            {
                name = $"Filter{componentId}{serviceRelevantOnly}", messageFileExtension = "txt", tipFileExtension = "tip", isLimitedToServiceRelevantMessageTypes = serviceRelevantOnly,
                filters = new[] { new { componentId } }, includedTipTypes = new[] { 1 }, exportLanguages = new[] { 1, 2 }
            })).GetProperty("id").GetInt32();
            return await admin.Get($"api/export/templates/{templateId}/messagetextstranslationcompleteness");
        }

        /// <summary>
        /// Reads totalCount rather than the results, so matches past the first page are counted
        /// too.
        /// </summary>
        private static async Task<int> Count(AdminClient client, string conditions) =>
            (await client.Get("api/messagetypes/search?conditions=" + conditions)).GetProperty("totalCount").GetInt32();

        /// <summary>
        /// Texts of the tips linked to the first result only.
        /// </summary>
        private static string[] LinkedTips(JsonElement result) =>
            result.GetProperty("results")[0].GetProperty("linkedTips").EnumerateArray().Select(t => t.GetProperty("text").GetString()).ToArray();
    }
}
