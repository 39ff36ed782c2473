/*
 * Converts the incoming DTO into ImportParameters, copying every option as it is and turning the
 * type string into an ImportType.
 */
using Welvalia.MsgFinder.Common.Model.DTOs;
using System;

namespace Welvalia.MsgFinder.API.Services.Import.Parameters
{
    public class ImportParametersMapper : IImportParametersMapper
    {
        public ImportParameters Map(ImportParametersDto parametersDto)
        {
            return new ImportParameters
            {
                Type = ParseImportType(parametersDto.Type),
                SimulateOnly = parametersDto.SimulateOnly,
                UpdateExistingTexts = parametersDto.UpdateExistingTexts,
                UpdateTextsNotQuestionable = parametersDto.UpdateTextsNotQuestionable,
                UpdateTextsWithHigherVersion = parametersDto.UpdateTextsWithHigherVersion,
                CreateNewTexts = parametersDto.CreateNewTexts,
                CreateNewParentItems = parametersDto.CreateNewParentItems,
                Content = parametersDto.Content
            };
        }

        /// <summary>
        /// The match ignores case, so "tips" matches Tips. Null or unknown names give null, which
        /// ImportService reports as an invalid file. Numeric strings also parse, so "99" yields an
        /// undefined value that ImporterFactory rejects as an invalid type.
        /// </summary>
        private ImportType? ParseImportType(string typeString)
        {
            var success = Enum.TryParse(typeString, true, out ImportType importType);

            if (!success)
            {
                return null;
            }

            return importType;
        }
    }
}
