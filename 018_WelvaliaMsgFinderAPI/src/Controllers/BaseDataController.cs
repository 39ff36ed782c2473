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
            // Cached per user and language, e.g. the BaseData key plus the user name and "_German".
            // Each user's preferences shape their own cached entry, which is reused until it
            // expires.
            var result = await this.Cache.GetOrCreateAsync(CacheKeys.BaseData + "_" + UserContextService.UserName + "_" + language, entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = CacheExpirationTimes.ExpiresRarely;
                return this.BaseDataProvider.ComposeBaseData(UserContextService.UserName, language);
            });
            return this.Ok(result);
        }
    }
}
