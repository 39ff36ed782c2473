/*
 * Calls TranslationsImporter and turns any exception into a TranslationImportResult instead of
 * letting it propagate. The result's Error holds the exception message, which for database
 * failures is the innermost one the importer unwrapped.
 */
using System;
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Import.Importers.Translations;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Import
{
    public class TranslationImportService : ITranslationImportService
    {
        public ITranslationsImporter TranslationsImporter { get; }

        public TranslationImportService(ITranslationsImporter translationsImporter)
        {
            TranslationsImporter = translationsImporter;
        }

        public async Task<TranslationImportResult> PerformImport(TranslationImportParameters parameters)
        {
            try
            {
                var result = await TranslationsImporter.Import(parameters);
                return result;
            }
            catch (Exception exception)
            {
                return new TranslationImportResult {Error = exception.Message};
            }
        }
    }
}
