/*
 * Builds the base-data DTO for a user given by AD name, optionally for a language given by its
 * English name, which is null when left out.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.BaseData
{
    public interface IBaseDataProvider
    {
        Task<BaseDataDto> ComposeBaseData(string userAdName, string languageEnglishName = null);
    }
}
