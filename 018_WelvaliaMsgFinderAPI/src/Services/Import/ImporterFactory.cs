/*
 * Maps an import type to a newly built importer that uses the shared database context. Each call
 * gets its own ParserHelper and parser. Tip importers also receive whether the current user holds
 * the ImportNewTips permission.
 */
using System;
using System.Linq;
using Welvalia.MsgFinder.API.Services.Import.Importers;
using Welvalia.MsgFinder.API.Services.Import.Importers.Messages;
using Welvalia.MsgFinder.API.Services.Import.Importers.Tips;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Import
{
    public class ImporterFactory : IImporterFactory
    {
        public ILiMsgContext LiMsgContext { get; }
        public IUserContextService UserContextService { get; }

        public ImporterFactory(ILiMsgContext liMsgContext, IUserContextService userContextService)
        {
            LiMsgContext = liMsgContext;
            UserContextService = userContextService;
        }

        public IImporter CreateImporter(ImportType type)
        {
            var parserHelper = new ParserHelper();

            switch (type)
            {
                case ImportType.Messages:
                    var messagesParser = new MessagesParser(parserHelper);
                    return new MessagesImporter(messagesParser, LiMsgContext);
                case ImportType.Tips:
                    var tipsParser = new TipsParser(parserHelper);
                    // Read once here and passed as a plain bool, so a later change in permissions
                    // does not affect an importer that has already been built.
                    var tipImportPermitted = UserContextService.Permissions.Contains(Permission.ImportNewTips);
                    return new TipsImporter(tipsParser, LiMsgContext, tipImportPermitted);
                case ImportType.Translations:
                    // Translations are handled by TranslationImportService instead. Reaching this
                    // case throws, and ImportService catches the exception and logs the import as
                    // aborted.
                    throw new InvalidOperationException($"Wrong endpoint for type {type}.");
                default:
                    throw new InvalidOperationException($"Invalid import type {type}.");
            }
        }
    }
}
