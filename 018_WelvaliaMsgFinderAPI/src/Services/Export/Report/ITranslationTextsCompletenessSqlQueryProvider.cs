/*
 * Supplies the SQL query text for the given text type.
 */
namespace Welvalia.MsgFinder.API.Services.Export.Report
{
    public interface ITranslationTextsCompletenessSqlQueryProvider
    {
        string GetSqlQuery(ExportTextType textType);
    }
}
