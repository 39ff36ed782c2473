/*
 * Imports translations from the given parameters and returns the result asynchronously.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Translations
{
    public interface ITranslationsImporter
    {
        Task<TranslationImportResult> Import(TranslationImportParameters importParameters);
    }
}
