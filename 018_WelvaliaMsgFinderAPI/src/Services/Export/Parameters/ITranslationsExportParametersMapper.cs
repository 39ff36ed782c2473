/*
 * Asynchronously turns a translations export DTO into the TranslationsExportParameters that
 * translations exports take.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.Export.Parameters
{
    public interface ITranslationsExportParametersMapper
    {
        Task<TranslationsExportParameters> Map(TranslationsExportParametersDto translationsExportParametersDto);
    }
}
