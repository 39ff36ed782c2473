/*
 * Database lookups for importing: a language by a specifier string, a message type by group,
 * subgroup and numeric code, and a tip by id.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Import.Importers
{
    public interface IImporterDatabaseUtility
    {
        Task<TLanguage> GetLanguage(string languageSpecifier);
        Task<TMessageType> GetMessageType(string group, string subgroup, long code);
        Task<TTip> GetTip(int id);
    }
}
