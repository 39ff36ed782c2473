/*
 * Declares the lookups behind the controller's GET actions, each returning an XDocument
 * asynchronously. The controller treats a null document as "nothing found". Lookups that take a
 * url get the base path computed by the controller from the request, not the full request path.
 */
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Welvalia.MsgFinder.External.Services.External
{
    public interface IXmlResultProvider
    {
        Task<XDocument> GetGroups(string url);
        /// <summary>
        /// The id is nullable because the controller binds it as int? and passes it on unchanged.
        /// </summary>
        Task<XDocument> GetMessageCode(int? id, string language);
        Task<XDocument> GetMessageCodeByGroupAndCodeAndLanguage(string group, string subgroup, long code, string language);
        Task<XDocument> GetMessageCodes(long? code, string language);
        Task<XDocument> GetMessageCodesByGroup(string group, string subgroup);
        Task<XDocument> GetMessageCodesByTipId(int tipId);
        Task<XDocument> GetSubGroups(string url);
        Task<XDocument> GetSubgroupsForGroup(string group, string url);
        Task<XDocument> GetTip(int id, string language);
        /// <summary>
        /// liuid and component arrive with at most one of them non-null, since the controller
        /// rejects requests that give both.
        /// </summary>
        Task<XDocument> GetTipsForMessageCodeAndGroup(long code, string group, string subgroup, string liuid, string component, string url);
        Task<XDocument> GetTipsForMessageCodeId(int id, string liuid, string component, string url);
        Task<XDocument> GetTipTypes();
        Task<XDocument> GetMessageTexts(string group, string subgroup, long code, string language);
        Task<XDocument> GetTipTexts(string group, string subgroup, long code, string language, string liuid, string component, int? priority, string tipType);
    }
}
