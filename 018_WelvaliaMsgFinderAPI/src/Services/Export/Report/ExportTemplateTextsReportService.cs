/*
 * Reports how complete a template's texts are. It runs the raw SQL chosen for the text type, binds
 * the template id as the @exportTemplateId parameter, and reads the first result row as a
 * TranslationTextCompleteness, whose properties EF matches against the column aliases.
 */
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.Entities;

using System.Data.SqlClient;
using System.Data;
using System.Threading.Tasks;


namespace Welvalia.MsgFinder.API.Services.Export.Report
{
    public class ExportTemplateTextsReportService : IExportTemplateTextsReportService
    {
        public ILiMsgContext LiMsgContext { get; }
        public ITranslationTextsCompletenessSqlQueryProvider TanslationTextsCompletenessSqlQueryProvider { get; }

        public ExportTemplateTextsReportService(ILiMsgContext liMsgContext, ITranslationTextsCompletenessSqlQueryProvider tanslationTextsCompletenessSqlQueryProvider)
        {
            TanslationTextsCompletenessSqlQueryProvider = tanslationTextsCompletenessSqlQueryProvider;
            LiMsgContext = liMsgContext;
        }

        public async Task<TranslationTextCompleteness> GetTranslationTextsCompleteness(int exportTemplateId, ExportTextType textType)
        {
            string sqlQuery = TanslationTextsCompletenessSqlQueryProvider.GetSqlQuery(textType);
            SqlParameter exportTemplateIdParam = new SqlParameter("exportTemplateId", SqlDbType.Int) { Value = exportTemplateId };

            // Both queries aggregate without GROUP BY, so they return exactly one row even when
            // nothing matches (all counts are 0). That is why FirstAsync always finds a row.
            return await LiMsgContext.Database.SqlQuery<TranslationTextCompleteness>(sqlQuery, exportTemplateIdParam).FirstAsync();
        }
    }
}
