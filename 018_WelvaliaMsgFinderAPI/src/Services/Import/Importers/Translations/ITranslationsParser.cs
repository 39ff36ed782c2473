/*
 * Parses translation import input into its parsed form, synchronously and without a log.
 */
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Translations
{
    public interface ITranslationsParser
    {
        ParsedTranslationsImport Parse(TranslationImportParameters importParameters);
    }
}
