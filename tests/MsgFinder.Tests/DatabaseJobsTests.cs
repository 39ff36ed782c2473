/*
 * Runs each job group of the service end to end over HTTP with a logged-in administrator client,
 * from base data and message types through tips, roles and users, exports and imports, taxonomy
 * moves, preferences, XSLT and the external XML endpoint. Every test in the class shares one
 * ServiceHost through the class fixture, so all of them write into one database and see each
 * other's rows. The tests that create message types give each one its own code, such as 0x21, 0x31
 * or 0x41, so that a search by code or by word finds only the rows that test made. An export call
 * returns a string naming the zip it wrote into the host's exports folder, and ReadFromZip opens
 * that zip by its file name.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MsgFinder.Tests
{
    /// <summary>
    /// One test per job group of the service, through the HTTP pipeline, against a fresh database
    /// that the SQL Server stand-in creates from the shipped schema and seed.
    /// </summary>
    public class DatabaseJobsTests : IClassFixture<ServiceHost>
    {
        /// <summary>
        /// Shared across the whole class, so each test here runs against the same database and can
        /// see rows that other tests created.
        /// </summary>
        private readonly ServiceHost host;

        public DatabaseJobsTests(ServiceHost host)
        {
            this.host = host;
        }

        [Fact]
        public async Task BaseDataHoldsTheSeedAndTheTaxonomyTree()
        {
            var admin = await AdminClient.LogIn(host);
            var baseData = await admin.Get("api/basedata/German");

            Assert.Equal(new[] { "English", "German" }, baseData.GetProperty("languages").EnumerateArray().Select(l => l.GetProperty("englishName").GetString()));
            // Single() also checks that the seed has exactly one root LIUID; its children are
            // compared in order, by full path.
            var vehicle = baseData.GetProperty("liuids").EnumerateArray().Single();
            Assert.Equal(new[] { "Vehicle/Engine", "Vehicle/Gearbox" }, vehicle.GetProperty("children").EnumerateArray().Select(c => c.GetProperty("fullPath").GetString()));
            // The language in the path is German, and the tip type name checked here is the German
            // one.
            Assert.Contains(baseData.GetProperty("tipTypes").EnumerateArray(), t => t.GetProperty("name").GetString() == "Hinweis");
        }

        [Fact]
        public async Task MessageTypeIsCreatedFoundByCodeAndWordAndDeleted()
        {
            var admin = await AdminClient.LogIn(host);
            var id = await admin.CreateMessageType("Catalogue", 0x21, "Coolant level low", "Kühlmittelstand niedrig");

            // Conditions take the form "value":kind: code 0x21 is searched as the hex string 21,
            // and the English text by the lowercase word coolant, so the text match ignores case.
            var byCode = await admin.Get("api/messagetypes/search?conditions=\"21\":hex");
            var byWord = await admin.Get("api/messagetypes/search?conditions=\"coolant\":text");
            Assert.Equal(id, byCode.GetProperty("results")[0].GetProperty("id").GetInt32());
            Assert.Equal("Coolant level low", byWord.GetProperty("results")[0].GetProperty("activationText").GetString());

            await admin.Send(HttpMethod.Delete, $"api/messagetypes/{id}", null);
            // The raw HttpClient is used so the status code can be read; after the delete, the GET
            // answers 204 No Content.
            Assert.Equal(HttpStatusCode.NoContent, (await admin.Http.GetAsync($"api/messagetypes/{id}")).StatusCode);
        }

        [Fact]
        public async Task RequestMissingARequiredFieldIsRefused()
        {
            var admin = await AdminClient.LogIn(host);

            // The body leaves out code, so model validation answers 400 and names that field in
            // its message.
            var response = await admin.SendRaw(HttpMethod.Post, "api/messagetypes", new { isOperationRelevant = true, isServiceRelevant = true, messageSubgroupId = 1 });

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("The Code field is required.", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task TipIsFoundByWordAndByFuzzySearch()
        {
            var admin = await AdminClient.LogIn(host);
            var messageTypeId = await admin.CreateMessageType("Tips", 0x31, "Filter clogged", "Filter verstopft");
            var tipId = await admin.CreateTip(messageTypeId, "Replace the clogged filter cartridge");
            var serviceTipId = await admin.CreateTip(messageTypeId, "Filter housing replaced by service", tipTypeId: 2);

            var byWord = await admin.Get("api/tips/search?conditions=\"cartridge\":text");
            // The fuzzy text is "filters replaced" (%20 is the space); the ids come back sorted,
            // so the order of the results does not matter, and the argument appends an optional
            // tipType filter to the query.
            async Task<int[]> Fuzzy(string tipType) => (await admin.Get("api/tips/fuzzysearch?searchText=filters%20replaced" + tipType))
                .GetProperty("results").EnumerateArray().Select(r => r.GetProperty("id").GetInt32()).OrderBy(id => id).ToArray();

            Assert.Equal(tipId, byWord.GetProperty("results")[0].GetProperty("id").GetInt32());
            // With no filter both tips match, although neither contains the exact words: one has
            // "clogged filter" and "Replace", the other "Filter" and "replaced".
            Assert.Equal(new[] { tipId, serviceTipId }, await Fuzzy(""));
            // The tip made with the default type is found under Hint, and the type 2 tip under
            // Service.
            Assert.Equal(new[] { tipId }, await Fuzzy("&tipType=Hint"));
            Assert.Equal(new[] { serviceTipId }, await Fuzzy("&tipType=Service"));

            // A tip whose first link names no LIUID or component is stored all the same.
            var unlinkedTipId = (await admin.Post("api/tips", new
            {
                tipTypeId = 1,
                firstTipText = new { languageId = 1, text = "Check the filter seal" },
                firstMessageTypeTip = new { messageTypeId, priority = 5, liuidIds = new int?[0], componentIds = new int?[0] }
            })).GetProperty("id").GetInt32();
            Assert.Equal(unlinkedTipId, (await admin.Get($"api/tips/{unlinkedTipId}")).GetProperty("id").GetInt32());
        }

        [Fact]
        public async Task RoleWithPermissionsAndUserAreStored()
        {
            var admin = await AdminClient.LogIn(host);
            var permissions = await admin.Get("api/permissions");
            // The id of the SearchTips permission is read from the permission list by its code
            // instead of being written in as a number.
            var searchTips = permissions.EnumerateArray().Single(p => p.GetProperty("code").GetString() == "SearchTips").GetProperty("id").GetInt32();

            var roleId = (await admin.Post("api/roles", new { name = "Readers", description = "read", permissions = new[] { searchTips } })).GetProperty("id").GetInt32();
            var userId = (await admin.Post("api/user", new { adName = "reader" })).GetProperty("id").GetInt32();
            // The user is created with only an AD name; the role is then given through a PUT that
            // sends the whole user, with the id in both the path and the body and an empty list of
            // direct permissions.
            await admin.Send(HttpMethod.Put, $"api/user/{userId}", new { id = userId, adName = "reader", roles = new[] { roleId }, permissions = new int[0] });

            Assert.Equal(new[] { searchTips }, (await admin.Get($"api/roles/{roleId}")).GetProperty("permissions").EnumerateArray().Select(p => p.GetInt32()));
            Assert.Equal(new[] { roleId }, (await admin.Get($"api/user/{userId}")).GetProperty("roles").EnumerateArray().Select(p => p.GetInt32()));
        }

        [Fact]
        public async Task ExportsAreWrittenAndTranslationsImportBack()
        {
            var admin = await AdminClient.LogIn(host);
            var messageTypeId = await admin.CreateMessageType("Export", 0x41, "Brake worn", "Bremse verschlissen");
            var tipId = await admin.CreateTip(messageTypeId, "Change the brake pads");
            var templateId = (await admin.Post("api/export/templates", new
            {
                name = "Brakes", messageFileExtension = "txt", tipFileExtension = "tip",
                filters = new[] { new { messageGroupId = (int?)null } }, includedTipTypes = new[] { 1 }, exportLanguages = new[] { 1, 2 }
            })).GetProperty("id").GetInt32();

            // Each export call answers with a string; only its file name part is used to find the
            // zip in the exports folder.
            var messages = await admin.Post($"api/export/templates/{templateId}/performexport", new { exportTemplateId = templateId, type = "Messages" });
            var xml = await admin.Post($"api/export/templates/{templateId}/performxmlexport", new { exportTemplateId = templateId, type = "XML" });
            var completeness = await admin.Get($"api/export/templates/{templateId}/tiptextstranslationcompleteness");
            var translations = await admin.Post($"api/export/templates/{templateId}/performtranslationsexport", new { exportTemplateId = templateId, sourceLanguageId = 1 });

            // 0x41 is written as 0x00000041, padded to eight hex digits, followed by + and a tab,
            // then the German activation text in the german.txt entry.
            Assert.Contains("0x00000041+\tBremse verschlissen", ReadFromZip(messages, "german.txt"));
            // The XML export entry ends with the template name Brakes and the template's message
            // file extension txt.
            Assert.Contains("<hexcode>0x00000041</hexcode>", ReadFromZip(xml, "Brakes.txt"));
            Assert.Equal(1, completeness.GetProperty("existingTextsCount").GetInt32());
            // Filling the empty target with a German text and posting the XLIFF back makes the
            // import list "Tip {id}" among the created entries.
            var xliff = ReadFromZip(translations, ".xliff").Replace("<target></target>", "<target>Bremsbeläge wechseln</target>");
            var imported = await admin.Post("api/import/performtranslationimport", new { content = xliff });
            Assert.Contains($"Tip {tipId}", imported.GetProperty("created").EnumerateArray().Select(c => c.GetString()));
        }

        [Fact]
        public async Task MessagesImportCreatesAMessageTypeWithItsLiuid()
        {
            var admin = await AdminClient.LogIn(host);
            await admin.CreateMessageType("Import", 0x51, "Fuel low", "Kraftstoff niedrig");

            // Tab-separated content: the ! lines set the language, define LIUID L1 as
            // Vehicle/Engine and choose the group and the subgroup, and each v1 line gives a code
            // with + or - and a text; (L1) links the 0x52+ line to that LIUID. The two create
            // flags let the import add the new texts and the new parent items.
            var result = await admin.Post("api/import/performimport", new
            {
                type = "Messages", createNewTexts = true, createNewParentItems = true,
                content = "!language\ten\n!liuid\tL1\tVehicle/Engine\n!group\tImport\n!subgroup\tOil\nv1 0x52+ (L1)\tFuel filter blocked\nv1 0x52-\tFuel filter free\n"
            });

            // The import log is passed as the assertion message, so a failed import shows why it
            // failed.
            Assert.False(result.GetProperty("withErrors").GetBoolean(), result.GetProperty("log").GetString());
            var found = await admin.Get("api/messagetypes/search?conditions=\"52\":hex");
            // The new message type for 0x52 is linked only to LIUID 2, which is Vehicle/Engine in
            // the seed, the path given to L1.
            Assert.Equal(new[] { 2 }, (await admin.Get($"api/messagetypes/{found.GetProperty("results")[0].GetProperty("id").GetInt32()}")).GetProperty("linkedLiuids").EnumerateArray().Select(l => l.GetInt32()));
        }

        [Fact]
        public async Task TaxonomyReassignmentMovesTheLinks()
        {
            var admin = await AdminClient.LogIn(host);
            var id = await admin.CreateMessageType("Taxonomy", 0x61, "Gear slips", "Gang springt heraus", liuids: new[] { 2 });

            // All links to LIUID 2 move to LIUID 3, so the message type created with LIUID 2
            // afterwards lists only 3.
            await admin.Post("api/taxonomy/reassign", new { currentLiuidId = 2, newLiuidId = 3 });

            Assert.Equal(new[] { 3 }, (await admin.Get($"api/messagetypes/{id}")).GetProperty("linkedLiuids").EnumerateArray().Select(l => l.GetInt32()));
        }

        [Fact]
        public async Task UserContextAndPreferencesAreKept()
        {
            var admin = await AdminClient.LogIn(host);

            // The UI language is sent as a JSON string, and the shown tip types as a JSON object
            // that maps tip type id 1 to true.
            await admin.Send(HttpMethod.Put, "api/userpreferences/uilanguage", "German");
            await admin.Send(HttpMethod.Put, "api/userpreferences/tiptypes", JsonDocument.Parse("{\"1\":true}").RootElement);

            var preferences = await admin.Get("api/userpreferences");
            Assert.Equal("German", preferences.GetProperty("uiLanguage").GetString());
            Assert.True(preferences.GetProperty("shownTipTypes").GetProperty("1").GetBoolean());
            // The current user context lists permissions by name, and the admin's list includes
            // Administrate.
            Assert.Contains("Administrate", (await admin.Get("api/usercontext/current")).GetProperty("permissions").EnumerateArray().Select(p => p.GetString()));
        }

        [Fact]
        public async Task XsltTransformationIsAppliedToTheXmlExport()
        {
            var admin = await AdminClient.LogIn(host);
            await admin.CreateMessageType("Xslt", 0x71, "Door open", "Tür offen");
            // The stylesheet writes the hexcode of each messagetype element, each followed by a
            // semicolon, as plain text.
            var xsltId = (await admin.Post("api/xslt", new
            {
                name = "Codes", description = "hex codes", resultingFileName = "codes.txt",
                stylesheet = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/>" +
                             "<xsl:template match=\"/\"><xsl:for-each select=\"//messagetype\"><xsl:value-of select=\"hexcode\"/>;</xsl:for-each></xsl:template></xsl:stylesheet>"
            })).GetProperty("id").GetInt32();
            var templateId = (await admin.Post("api/export/templates", new
            {
                name = "Doors", messageFileExtension = "txt", tipFileExtension = "tip",
                filters = new[] { new { messageGroupId = (int?)null } }, includedTipTypes = new[] { 1 }, exportLanguages = new[] { 1 }
            })).GetProperty("id").GetInt32();

            // Passing xmlTransformationId runs the stored stylesheet over the XML export; the zip
            // entry ending in .txt then holds the transformed text.
            var export = await admin.Post($"api/export/templates/{templateId}/performxmlexport", new { exportTemplateId = templateId, type = "XML", xmlTransformationId = xsltId });

            Assert.Contains("0x00000071;", ReadFromZip(export, ".txt"));
        }

        [Fact]
        public async Task ExternalApiAnswersWithMessageCodesXml()
        {
            var admin = await AdminClient.LogIn(host);
            await admin.CreateMessageType("External", 0x81, "Lamp broken", "Lampe defekt");

            // This is a fresh client without the admin's login cookies; dec_code 129 is 0x81 in
            // decimal, the code created above.
            var xml = await host.CreateClient().GetStringAsync("external/v2/messagecodes.xml?dec_code=129");

            Assert.Contains("<hex>0x00000081</hex>", xml);
            Assert.Contains("<activation>Lampe defekt</activation>", xml);
        }

        [Fact]
        public async Task AdditionalInfoFillsTheParametersOfTheText()
        {
            var admin = await AdminClient.LogIn(host);
            await admin.CreateMessageType("AddInfo", 0x91, "Cause", "Ursache");
            await admin.CreateMessageType("AddInfo2", 0x92, "Pressure %u bar after %m", "Druck %u bar nach %m");

            // additionalInfo1 0x2A fills %u as the decimal 42, and additionalInfo2 0x91 fills %m
            // with "Cause", the text of the message type that has code 0x91.
            var result = await admin.Get("api/messagetypes/search?conditions=\"92\":hex&additionalInfo1=0x2A&additionalInfo2=0x91");

            Assert.Equal("Pressure 42 bar after Cause", result.GetProperty("results")[0].GetProperty("activationText").GetString());
        }

        /// <summary>
        /// Looks up the zip by the file name of the returned string inside the host's exports
        /// folder and reads the entry whose name ends with nameEnd; Single throws if no entry
        /// matches or several do.
        /// </summary>
        private string ReadFromZip(JsonElement exportResult, string nameEnd)
        {
            var zip = Path.Combine(host.Folder, "exports", Path.GetFileName(exportResult.GetString()));
            using (var archive = ZipFile.OpenRead(zip))
            using (var reader = new StreamReader(archive.Entries.Single(e => e.Name.EndsWith(nameEnd)).Open()))
                return reader.ReadToEnd();
        }
    }
}
