using Welvalia.MsgFinder.API.Cache;
using Welvalia.MsgFinder.API.Services.BaseData;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Controllers
{
    /// <summary>
    /// Serves lookup data per language, cached in memory and through response caching.
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    public class BaseDataController : Controller
    {
        public IMemoryCacheAdapter Cache { get; }
        public IBaseDataProvider BaseDataProvider { get; }
        public IUserContextService UserContextService { get; }

        public BaseDataController(IBaseDataProvider baseDataProvider, IUserContextService userContextService, IMemoryCacheAdapter memoryCache)
        {
            BaseDataProvider = baseDataProvider;
            UserContextService = userContextService;
            Cache = memoryCache;
        }

        /// <summary>
        ///  Returns the full set of base data required for the given language.
        ///  With language given as English Name.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        [HttpGet("{language}")]
        [ResponseCache(CacheProfileName = "ChangesRarely")]
        [ProducesResponseType(200, Type = typeof(BaseDataDto))]
        [ProducesResponseType(400)]
        public async Task<IActionResult> Get(string language)
        {
            // A missing language is rejected before it can form a cache key.
            if (string.IsNullOrEmpty(language))
            {
                return this.BadRequest("No language provided.");
            }
            // Cached per language, e.g. the BaseData key plus "_German". The first caller's user
            // preferences shape the cached entry, which is then reused for everyone until it
            // expires.
            var result = await this.Cache.GetOrCreateAsync(CacheKeys.BaseData + "_" + language, entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = CacheExpirationTimes.ExpiresRarely;
                return this.BaseDataProvider.ComposeBaseData(UserContextService.UserName, language);
            });
            return this.Ok(result);
        }
    }
}
