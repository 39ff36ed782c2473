/*
 * Serves a read API as XML documents, plus one batch POST. Each GET action takes its lookup values
 * from the route and query string, asks IXmlResultProvider for an XDocument, and hands it to
 * IContentResultFactory to build the response. Where an action tests for a null document, it
 * returns 204 No Content instead. Some actions first work out a base URL by cutting their own
 * route suffix off the request path, then pass it to the provider. The POST action passes a batch
 * DTO to IMessageTypeBatchService and turns its ExternalException into a 400. The controller keeps
 * no state of its own beyond the four injected services.
 */
using System;
using System.Threading.Tasks;
using Welvalia.MsgFinder.External.Services.External;
using Welvalia.MsgFinder.External.Services.MessageTypeBatch;
using Welvalia.MsgFinder.External.Utility;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Welvalia.MsgFinder.External.Controller
{
    /// <summary>
    /// The named CORS policy applies to every action here. Setting IgnoreApi to true keeps the
    /// controller out of the API explorer, which Swashbuckle reads to build its document, so the
    /// SwaggerOperation tags only take effect if that setting changes.
    /// </summary>
    [EnableCors("ExternalAPI")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ExternalControllerBase : Microsoft.AspNetCore.Mvc.Controller
    {
        /// <summary>
        /// Gives GetBaseUrl the current request's path, read fresh on each call.
        /// </summary>
        private readonly IHttpContextAccessor _contextAccessor;
        private readonly IContentResultFactory _contentResultFactory;
        /// <summary>
        /// Supplies the XDocument for every GET action; the actions only check its result for null.
        /// </summary>
        private readonly IXmlResultProvider _xmlResultProvider;
        /// <summary>
        /// Used only by the POST batch action.
        /// </summary>
        private readonly IMessageTypeBatchService _messageTypeBatchService;


        /// <summary>
        /// Init Controller with injected services.
        /// </summary>
        /// <param name="xmlResultProvider">XmlResultProvider</param>
        /// <param name="contextAccessor">HttpContextAccessor</param>
        /// <param name="contentResultFactory">Factory to create a ContentResult</param>
        // ReSharper disable once NotNullOrRequiredMemberIsNotInitialized
        public ExternalControllerBase(IXmlResultProvider xmlResultProvider, IContentResultFactory contentResultFactory, IHttpContextAccessor contextAccessor, IMessageTypeBatchService messageTypeBatchService)
        {
            _contextAccessor = contextAccessor;
            _xmlResultProvider = xmlResultProvider;
            _contentResultFactory = contentResultFactory;
            _messageTypeBatchService = messageTypeBatchService;
        }


        /// <summary>
        /// Caching headers come from the "ChangesRarely" cache profile registered in the MVC
        /// options.
        /// </summary>
        [SwaggerOperation(Tags = new[]{"Groups"})]
        [HttpGet("groups.xml")]
        [ResponseCache(CacheProfileName = "ChangesRarely")]
        public async Task<ActionResult> GetGroups()
        {
            // For a request path of "/api/groups.xml", this gives "/api" to the provider.
            var url = GetBaseUrl("/groups.xml");
            var xDocument = await _xmlResultProvider.GetGroups(url);
            return _contentResultFactory.CreateXmlContentResult(xDocument);
        }

        [SwaggerOperation(Tags = new[]{"Groups"})]
        [HttpGet("subgroups.xml")]
        [ResponseCache(CacheProfileName = "ChangesRarely")]
        public async Task<ActionResult> GetSubgroups()
        {
            var url = GetBaseUrl("/subgroups.xml");
            var xDocument = await _xmlResultProvider.GetSubGroups(url);
            // A null document means nothing was found, and the action answers 204 rather than an
            // empty XML body.
            if (xDocument == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xDocument);
        }


        [SwaggerOperation(Tags = new[]{"Groups"})]
        [HttpGet("groups/{group}/subgroups.xml")]
        [ResponseCache(CacheProfileName = "ChangesRarely")]
        public async Task<ActionResult> GetSubgroupsForGroup(string group)
        {
            // The group value is part of the text removed, so "/api/groups/A/subgroups.xml" gives
            // "/api".
            var url = GetBaseUrl($"/groups/{group}/subgroups.xml");
            var xDocument = await _xmlResultProvider.GetSubgroupsForGroup(group, url);
            if (xDocument == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xDocument);
        }

        [SwaggerOperation(Tags = new[]{"Message Codes"})]
        [HttpGet("messagecodes.xml")]
        public async Task<ActionResult> GetMessageCodes([FromQuery(Name = "hex_code")] long? hexCode, [FromQuery(Name = "dec_code")] long? decCode, [FromQuery] string language)
        {
            // If a request sends both parameters, hex_code wins. For ?hex_code=5&dec_code=7, the
            // code is 5.
            var code = hexCode ?? decCode;

            // If neither code parameter was bound, the provider is not called.
            if (code == null)
                return BadRequest("Specifying one of the code parameters is mandatory.");

            var xDocument = await _xmlResultProvider.GetMessageCodes(code, language);
            if (xDocument == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xDocument);
        }

        #region MessageTypes
        [SwaggerOperation(Tags = new[]{"MessageTypes"})]
        [HttpPost("messagecodes.xml")]
        [Produces("application/xml")]
        public async Task<IActionResult> PerformMessageTypeBatchQuery([FromBody]BatchRequestDto batchRequestDto)
        {
            // Only ExternalException is caught, and it becomes a 400 carrying its message. Any
            // other exception from the batch service leaves this action uncaught.
            try
            {
                var batchResponseDto = await _messageTypeBatchService.PerformMessageTypeBatchRequestAsync(batchRequestDto);

                return Ok(batchResponseDto);
            }
            catch (Common.Exceptions.ExternalException exex)
            {
                return BadRequest(exex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Both routes bind to this action; the shorter one leaves languageFromUrl null.
        /// </summary>
        [SwaggerOperation(Tags = new[]{"Message Codes"})]
        [HttpGet("messagecodes/{id}.xml")]
        [HttpGet("messagecodes/{id}/{languageFromUrl}.xml")]
        public async Task<ActionResult> GetMessageCode(int? id, [FromQuery(Name = "language")] string languageFromQuery, string languageFromUrl)
        {
            // The query string beats the URL segment. For "messagecodes/5/de.xml?language=en", the
            // language is "en"; if neither is given, null is passed on.
            var language = languageFromQuery ?? languageFromUrl;
            var xmlDoc = await _xmlResultProvider.GetMessageCode(id, language);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        [SwaggerOperation(Tags = new[]{"Message Codes"})]
        [HttpGet("groups/{group}/subgroups/{subgroup}/messagecodes.xml")]
        public async Task<ActionResult> GetMessageCodesByGroup(string group, string subgroup)
        {
            // No base URL is worked out here; only the two route values reach the provider.
            var xmlDoc = await _xmlResultProvider.GetMessageCodesByGroup(group, subgroup);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        [SwaggerOperation(Tags = new[]{"Message Codes"})]
        [HttpGet("groups/{group}/subgroups/{subgroup}/messagecodes/{code}.xml")]
        [HttpGet("groups/{group}/subgroups/{subgroup}/messagecodes/{code}/{languageFromUrl}.xml")]
        public async Task<ActionResult> GetMessageCodeByGroupAndCodeAndLanguage(string group, string subgroup, long code, [FromQuery(Name = "language")] string languageFromQuery, string languageFromUrl)
        {
            // Same rule as GetMessageCode: the language from the query string wins over the one
            // from the route.
            var language = languageFromQuery ?? languageFromUrl;
            var xmlDoc = await _xmlResultProvider.GetMessageCodeByGroupAndCodeAndLanguage(group, subgroup, code, language);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        [SwaggerOperation(Tags = new[]{"Message Codes"})]
        [HttpGet("tips/{tipId}/messagecodes.xml")]
        public async Task<ActionResult> GetMessageCodesByTipId(int tipId)
        {
            var xmlDoc = await _xmlResultProvider.GetMessageCodesByTipId(tipId);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        [SwaggerOperation(Tags = new[]{"Message Codes"})]
        [HttpGet("groups/{group}/subgroups/{subgroup}/messagecodes/{code}/messagetexts.xml")]
        [ResponseCache(CacheProfileName = "ChangesRarely")]
        public async Task<ActionResult> GetMessageTexts(string group, string subgroup, long code, [FromQuery]string language)
        {
            var xmlDoc = await _xmlResultProvider.GetMessageTexts(group, subgroup, code, language);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        [SwaggerOperation(Tags = new[]{"Tips"})]
        [HttpGet("tiptypes.xml")]
        [ResponseCache(CacheProfileName = "ChangesRarely")]
        public async Task<ActionResult> GetTipTypes()
        {
            var xmlDoc = await _xmlResultProvider.GetTipTypes();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        [SwaggerOperation(Tags = new[]{"Tips"})]
        [HttpGet("messagecodes/{id}/tips.xml")]
        public async Task<ActionResult> GetTipsForMessageCodeId(int id, [FromQuery] string liuid, [FromQuery] string component)
        {
            // The condition is true only when both liuid and component are non-null, so a request
            // may give one filter or neither, but not both.
            if (!(liuid == null || component == null))
                return BadRequest("Filtering by both LIUID and component is invalid.");

            // The id is part of the removed suffix, so "/api/messagecodes/3/tips.xml" gives
            // "/api".
            var url = GetBaseUrl($"/messagecodes/{id}/tips.xml");
            var xmlDoc = await _xmlResultProvider.GetTipsForMessageCodeId(id, liuid, component, url);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }


        [SwaggerOperation(Tags = new[]{"Tips"})]
        [HttpGet("groups/{group}/subgroups/{subgroup}/messagecodes/{code}/tips.xml")]
        public async Task<ActionResult> GetTipsForMessageCodeAndGroup(long code, string group, string subgroup, [FromQuery] string liuid, string component)
        {
            // Same rule as in GetTipsForMessageCodeId: liuid and component together are rejected
            // before any lookup.
            if (!(liuid == null || component == null))
                return BadRequest("Filtering by both LIUID and component is invalid.");

            var url = GetBaseUrl($"/groups/{group}/subgroups/{subgroup}/messagecodes/{code}/tips.xml");
            var xmlDoc = await _xmlResultProvider.GetTipsForMessageCodeAndGroup(code, group, subgroup, liuid, component, url);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        [SwaggerOperation(Tags = new[]{"Tips"})]
        [HttpGet("tips/{id}.xml")]
        [HttpGet("tips/{id}/{languageFromUrl}.xml")]
        public async Task<ActionResult> GetTip(int id, [FromQuery(Name = "language")] string languageFromQuery, string languageFromUrl)
        {
            var language = languageFromQuery ?? languageFromUrl;
            var xmlDoc = await _xmlResultProvider.GetTip(id, language);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        [SwaggerOperation(Tags = new[]{"Tips"})]
        [HttpGet("groups/{group}/subgroups/{subgroup}/messagecodes/{code}/tiptexts.xml")]
        [ResponseCache(CacheProfileName = "ChangesRarely")]
        public async Task<ActionResult> GetTipTexts(string group, string subgroup, long code, [FromQuery] string language, [FromQuery] string liuid, [FromQuery] string component, [FromQuery] int? priority, [FromQuery] string tipType)
        {
            // Same both-filters check, but the 400 here carries no message. Priority and tipType
            // go to the provider unchecked.
            if (!(liuid == null || component == null))
                return BadRequest();
            var xmlDoc = await _xmlResultProvider.GetTipTexts(group, subgroup, code, language, liuid, component, priority, tipType);
            if (xmlDoc == null)
                return NoContent();
            return _contentResultFactory.CreateXmlContentResult(xmlDoc);
        }

        /// <summary>
        /// Removes every occurrence of the given text from the request path, not just a trailing
        /// one. The result is what comes before the action's route, e.g. "/api/tips.xml" minus
        /// "/tips.xml" gives "/api".
        /// </summary>
        private string GetBaseUrl(string replace)
        {
            return _contextAccessor.HttpContext.Request.Path.Value.Replace(replace, "");
        }
    }
}
