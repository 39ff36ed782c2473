/*
 * Exposes the endpoints inherited from ExternalControllerBase under the "external/v2" route with
 * response caching turned off. All request handling comes from the base class, and the constructor
 * only passes the four injected services on to it.
 */
using Welvalia.MsgFinder.External.Controller;
using Welvalia.MsgFinder.External.Services.External;
using Welvalia.MsgFinder.External.Services.MessageTypeBatch;
using Welvalia.MsgFinder.External.Utility;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("external/v2")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class ExternalController : ExternalControllerBase
    {
        public ExternalController(IXmlResultProvider xmlResultProvider, IContentResultFactory contentResultFactory, IHttpContextAccessor contextAccessor, IMessageTypeBatchService messageTypeBatchService) : base(xmlResultProvider, contentResultFactory, contextAccessor, messageTypeBatchService)
        {
        }
    }
}
