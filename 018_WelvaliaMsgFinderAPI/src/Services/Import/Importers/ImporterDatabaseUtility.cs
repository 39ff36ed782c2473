/*
 * Looks up the entities an import refers to: a language by its locale, a message type by group
 * name, subgroup name and code, and a tip by id. A missing language throws an ImportException,
 * while a missing message type or tip comes back as null for the caller to handle.
 */
using System;
using System.Data.Entity;
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Exceptions;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Import.Importers
{
    public class ImporterDatabaseUtility : IImporterDatabaseUtility
    {
        public ImporterDatabaseUtility(ILiMsgContext liMsgContext)
        {
            LiMsgContext = liMsgContext;
        }

        public ILiMsgContext LiMsgContext { get; }

        public async Task<TLanguage> GetLanguage(string languageSpecifier)
        {
            // SingleOrDefaultAsync also throws if more than one language shares the locale.
            var language = await LiMsgContext.Languages.SingleOrDefaultAsync(_ => _.Locale == languageSpecifier);

            if (language == null)
            {
                throw new ImportException($"Invalid import language: '{languageSpecifier}'.");
            }

            return language;
        }

        public async Task<TMessageType> GetMessageType(string group, string subgroup, long code)
        {
            // The texts are loaded together with the message type, so callers can look up the text
            // for a language on the returned object.
            return await LiMsgContext.MessageTypes.Include(_ => _.MessageTexts).SingleOrDefaultAsync(
                    _ => _.MessageSubgroup.MessageGroup.Name == group &&
                         _.MessageSubgroup.Name == subgroup &&
                         _.Code == code);
        }

        public async Task<TTip> GetTip(int id)
        {
            return await LiMsgContext.Tips.Include(_ => _.TipTexts).SingleOrDefaultAsync(_ => _.Id == id);
        }
    }
}
