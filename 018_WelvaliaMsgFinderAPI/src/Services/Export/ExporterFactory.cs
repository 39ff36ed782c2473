/*
 * Builds the exporter for a requested export type. Each one is wired with a new query executor
 * over the shared LiMsgContext and a version retriever. The four text exports (messages, missing
 * messages, tips, missing tips) also get a TextExportHelper, while the XML export gets the
 * context, the login service and a SystemTime clock instead. Each call creates new instances, so
 * exporters share only the context and the login service.
 */
using System;
using Welvalia.MsgFinder.API.Services.Export.Exporters;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.API.Utility;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public class ExporterFactory : IExporterFactory
    {
        public ILiMsgContext LiMsgContext { get; }
        public ILoginService LoginService { get; }

        public ExporterFactory(ILiMsgContext liMsgContext, ILoginService loginService)
        {
            LiMsgContext = liMsgContext;
            LoginService = loginService;
        }

        public IExporter CreateExporter(ExportType exportType)
        {
            var versionRetriever = new VersionRetriever(LiMsgContext);
            switch (exportType)
            {
                case ExportType.Messages:
                    return new MessagesExporter(new ExportQueryExecutor(LiMsgContext), new TextExportHelper(), versionRetriever);
                case ExportType.MessagesMissing:
                    return new MessagesMissingExporter(new ExportQueryExecutor(LiMsgContext), new TextExportHelper(), versionRetriever);
                case ExportType.Tips:
                    return new TipsExporter(new ExportQueryExecutor(LiMsgContext), new TextExportHelper(), versionRetriever);
                case ExportType.TipsMissing:
                    return new TipsMissingExporter(new ExportQueryExecutor(LiMsgContext), new TextExportHelper(), versionRetriever);
                case ExportType.XML:
                    return new XmlExporter(new ExportQueryExecutor(LiMsgContext), LiMsgContext, LoginService, new SystemTime(), versionRetriever);
                default:
                    // Any other ExportType value is rejected with InvalidOperationException.
                    throw new InvalidOperationException($"Invalid export type {exportType}.");
            }
        }

        /// <summary>
        /// Translations use a separate exporter interface that needs only the query executor.
        /// </summary>
        public ITranslationsExporter CreateTranslationsExporter()
        {
            return new TranslationsExporter(new ExportQueryExecutor(LiMsgContext));
        }
    }
}
