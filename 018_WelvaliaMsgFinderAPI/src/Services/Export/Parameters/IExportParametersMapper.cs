/*
 * Turns export DTOs into export parameters; the XML variant is asynchronous and the plain one is
 * not.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.Export.Parameters
{
    public interface IExportParametersMapper
    {
        ExportParameters Map(ExportParametersDto exportParametersDto);
        Task<ExportParameters> Map(XmlExportParametersDto xmlExportParametersDto);
    }
}
