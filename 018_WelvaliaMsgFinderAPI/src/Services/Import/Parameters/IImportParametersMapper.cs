/*
 * Turns an import parameters DTO into import parameters.
 */
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.Import.Parameters
{
    public interface IImportParametersMapper
    {
        ImportParameters Map(ImportParametersDto parametersDto);
    }
}
