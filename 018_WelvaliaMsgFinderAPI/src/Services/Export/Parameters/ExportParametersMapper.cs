/*
 * Turns incoming export DTOs into ExportParameters, loading the template (and, for plain exports,
 * the substitution language) from the database context by id. Both Map overloads parse the export
 * type from its string and fill the fields they know. They then ask the extension resolver for the
 * file extension, so the resolver sees the parsed type and the loaded template. The XML overload
 * can first replace the DTO's XSL text with a stored stylesheet.
 */
using System.Data.Entity;

using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System;
using DTO = Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using DOM = Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Export.Parameters
{
    public class ExportParametersMapper : IExportParametersMapper
    {
        public ILiMsgContext LiMsgContext { get; }
        public IExportFileExtensionResolver ExportFileExtensionResolver { get; }

        public ExportParametersMapper(ILiMsgContext liMsgContext, IExportFileExtensionResolver exportFileExtensionResolver)
        {
            LiMsgContext = liMsgContext;
            ExportFileExtensionResolver = exportFileExtensionResolver;
        }

        public ExportParameters Map(DTO.ExportParametersDto exportParametersDto)
        {
            // GetValueOrDefault turns null DTO flags into false. ActivationTextsOnly is true only
            // for the exact string "ActivationOnly", so null or different casing gives false.
            // SingleOrDefault yields null when no row has the id and throws if more than one row
            // does.
            ExportParameters exportParameters = new ExportParameters
            {
                ExportType = ParseExportType(exportParametersDto.Type),
                Version = exportParametersDto.Version,
                OutputDecimalCodes = exportParametersDto.OutputDecimalCodes.GetValueOrDefault(),
                 ActivationTextsOnly = exportParametersDto.TextTypesForExport == "ActivationOnly",
                 ExportTemplate = LiMsgContext.ExportTemplates.SingleOrDefault(_ => _.Id == exportParametersDto.ExportTemplateId),
                 UseSubstitutionLanguage = exportParametersDto.UseSubstitutionLanguage.GetValueOrDefault(),
                 SubstitutionLanguage = LiMsgContext.Languages.SingleOrDefault(_ => _.Id == exportParametersDto.SubstitutionLanguageId),
                TreatQuestionableTextsAsMissing = exportParametersDto.TreatQuestionableTextsAsMissing.GetValueOrDefault()
            };

            exportParameters.FileExtension = ExportFileExtensionResolver.ResolveFileExtension(exportParameters.ExportType, exportParameters.ExportTemplate);

            return exportParameters;
        }

         public async Task<ExportParameters> Map(DTO.XmlExportParametersDto xmlExportParametersDto)
         {
             string xslTransformationFile = xmlExportParametersDto.XslTransformation;
            // A stored transformation id takes precedence over the XSL text in the DTO. If the id
            // has no matching row, the whole mapping returns null instead of falling back to the
            // DTO text.
            if (xmlExportParametersDto.XmlTransformationId != null)
            {
                DOM.TXmlExportTransformation xmlTransformation = await LiMsgContext.XmlExportTransformations.FirstOrDefaultAsync(_ => _.Id == xmlExportParametersDto.XmlTransformationId);
                if (xmlTransformation == null)
                { 
                    return null;
                }

                // The stylesheet is stored as bytes and read back as UTF-8 text.
                xslTransformationFile = Encoding.UTF8.GetString(xmlTransformation.Stylesheet);
            }

            ExportParameters exportParameters = new ExportParameters
             {
                 ExportType = ParseExportType(xmlExportParametersDto.Type),
                 ExportTemplate = LiMsgContext.ExportTemplates.SingleOrDefault(_ => _.Id == xmlExportParametersDto.ExportTemplateId),
                Filename = xmlExportParametersDto.Filename,
                XslTransformation = xslTransformationFile,
             };

            exportParameters.FileExtension = ExportFileExtensionResolver.ResolveFileExtension(exportParameters.ExportType, exportParameters.ExportTemplate);

            return exportParameters;
         }

        private ExportType ParseExportType(string type)
        {
            // Parsing is case-sensitive, and null or unknown names throw. For example, "Foo"
            // produces the message "Invalid export type Foo."
            bool typeParsed = Enum.TryParse(type, out ExportType exportType);
            if (!typeParsed)
                throw new InvalidOperationException("Invalid export type " + type + ".");
            
            return exportType;
        }

    }
}
