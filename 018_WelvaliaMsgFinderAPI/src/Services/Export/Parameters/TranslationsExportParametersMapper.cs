/*
 * Builds TranslationsExportParameters from the DTO in two stages. First AutoMapper copies the
 * plain fields. Then the template and source language are loaded from the context by id and set
 * afterwards, replacing whatever the mapper put there.
 */
using AutoMapper;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.Entities;

using System.Data.Entity;
using System.Threading.Tasks;

using DTO = Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

namespace Welvalia.MsgFinder.API.Services.Export.Parameters
{
    public class TranslationsExportParametersMapper : ITranslationsExportParametersMapper
    {
        public ILiMsgContext LiMsgContext { get; }
        public IMapper Mapper { get; }

        public TranslationsExportParametersMapper(ILiMsgContext liMsgContext, IMapper mapper)
        {
            LiMsgContext = liMsgContext;
            Mapper = mapper;
        }

        public async Task<TranslationsExportParameters> Map(DTO.TranslationsExportParametersDto translationsExportParametersDto)
        {
            var translationExportParameters = Mapper.Map<TranslationsExportParameters>(translationsExportParametersDto);
            // SingleOrDefaultAsync leaves the property null when no row has the id and throws if
            // several rows do. The two queries are awaited one after the other on the same
            // context.
            translationExportParameters.ExportTemplate = await LiMsgContext.ExportTemplates.SingleOrDefaultAsync(_ => _.Id == translationsExportParametersDto.ExportTemplateId);
            translationExportParameters.SourceLanguage = await LiMsgContext.Languages.SingleOrDefaultAsync(_ => _.Id == translationsExportParametersDto.SourceLanguageId);

            return translationExportParameters;
        }
    }
}
