/*
 * Applies a parsed message import file to the database. The parser turns the text into
 * group/subgroup/code entries, and each entry is then matched to an existing message type or
 * created. Its LIUID and component links are merged, and its text for the import language is
 * created or updated according to the import flags. All changes run inside one transaction from
 * LiMsgContext: a simulation rolls it back, a real import saves and commits, and any exception
 * rolls back and is rethrown. Problems that stop the whole import throw ImportException, while
 * entries skipped by policy are only logged as warnings.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Exceptions;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Messages
{
    public class MessagesImporter : IImporter
    {
        public IMessagesParser MessagesParser { get; }
        public ILiMsgContext LiMsgContext { get; set; }

        public MessagesImporter(IMessagesParser messagesParser, ILiMsgContext liMsgContext)
        {
            MessagesParser = messagesParser;
            LiMsgContext = liMsgContext;
        }

        /// <summary>
        /// Parsing happens before the transaction opens, so a malformed file throws without
        /// touching the database.
        /// </summary>
        public async Task Import(ImportParameters importParameters, IImportLog log)
        {
            log.LogInfo("Parsing input file...");
            ParsedMessageImport import;
            import = MessagesParser.Parse(importParameters, log);

            log.LogInfo("Parsed input file successfully.");

            using (var transaction = LiMsgContext.BeginTransaction())
            {
                try
                {
                    // PerformImport only stages changes on the context; nothing is written until
                    // SaveChangesAsync below.
                    await PerformImport(importParameters, log, import);

                    // In simulation mode the log still records every change that would have been
                    // made, but SaveChangesAsync is skipped and the transaction is rolled back.
                    if (importParameters.SimulateOnly)
                    {
                        log.LogInfo("Simulation completed.");
                        transaction.Rollback();
                    }
                    else
                    {
                        log.LogInfo("Import completed.");
                        // Saving must come before Commit, otherwise the committed transaction
                        // would contain none of the staged changes.
                        await LiMsgContext.SaveChangesAsync(CancellationToken.None);
                        transaction.Commit();
                    }
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        private async Task PerformImport(ImportParameters importParameters, IImportLog log, ParsedMessageImport import)
        {
            // The import language may be given as English name, ISO code or native name; if more
            // than one language matches, SingleOrDefaultAsync throws.
            var language = await LiMsgContext.Languages.SingleOrDefaultAsync(_ => _.EnglishName == import.Language || _.IsoCode == import.Language || _.Name == import.Language);
            if (language == null)
            {
                throw new ImportException($"Invalid import language: '{import.Language}'.");
            }

            var createdMessageTypes = new List<TMessageType>();
            var createdMessageTexts = new List<TMessageText>();

            foreach (var parsedMessageType in import.MessageTypes)
            {
                // Existing message types are found by group name, subgroup name and code. A
                // missing one is created only when the parameters allow it; otherwise the entry is
                // skipped with a warning.
                var messageType = await GetMessageType(parsedMessageType);
                if (messageType == null)
                {
                    messageType = await CreateMessageType(parsedMessageType, importParameters, log);
                    if (messageType != null)
                    {
                        createdMessageTypes.Add(messageType);
                    }
                }
                else if (parsedMessageType.Liuids.Any() || parsedMessageType.Components.Any())
                {
                    UpdateTaxonomyReferences(messageType, parsedMessageType);
                    log.LogChange($"Updated taxonomy references for {parsedMessageType.Identifier}.");
                }

                // messageType is null here only when creation was declined, and then no text is
                // imported for the entry.
                if (messageType != null)
                {
                    var messageText = messageType.GetMessageTextForLanguage(language);
                    if (messageText == null)
                    {
                        var createdMessageText = TryCreateMessageText(messageType, language, parsedMessageType, importParameters, log);
                        if (createdMessageText != null)
                        {
                            createdMessageTexts.Add(createdMessageText);
                        }
                    }
                    else
                    {
                        // The checks run in order, and the first that applies skips the update:
                        // updates disabled, text not questionable without override, or database
                        // version newer than the file without override. Example: RowVersion 5,
                        // file version 3 and UpdateTextsWithHigherVersion off gives the warning;
                        // equal versions pass through.
                        if (!importParameters.UpdateExistingTexts)
                        {
                            log.LogWarning($"The message text for {parsedMessageType.Identifier} already exists and will therefore not be updated.");
                        }
                        else if (!messageText.IsQuestionable && !importParameters.UpdateTextsNotQuestionable)
                        {
                            log.LogWarning($"The message text for {parsedMessageType.Identifier} is not questionable and will therefore not be updated.");
                        }
                        else if (messageText.RowVersion > parsedMessageType.Version && !importParameters.UpdateTextsWithHigherVersion)
                        {
                            log.LogWarning($"The message text for {parsedMessageType.Identifier} has a higher version ({messageText.RowVersion}) " +
                                           $"than in the import file ({parsedMessageType.Version}) and will therefore not be updated.");
                        }
                        else
                        {
                            messageText.ActivationText = parsedMessageType.ActivationText;
                            messageText.DeactivationText = parsedMessageType.DeactivationText;
                            // Overwriting clears the questionable flag, so a later import of the
                            // same text needs UpdateTextsNotQuestionable to change it again.
                            messageText.IsQuestionable = false;
                            log.LogChange($"Updated message text in language {language.EnglishName} for {parsedMessageType.Identifier}.");
                        }
                    }
                }
            }
            // New message types and texts are added to the context in one batch after the loop.
            LiMsgContext.MessageTypes.AddRange(createdMessageTypes);
            LiMsgContext.MessageTexts.AddRange(createdMessageTexts);
        }

        /// <summary>
        /// Returns null with a warning when CreateNewParentItems is off. Every other failure here
        /// throws ImportException, which aborts and rolls back the whole import.
        /// </summary>
        private async Task<TMessageType> CreateMessageType(ParsedMessageType parsedMessageType, ImportParameters importParameters, IImportLog log)
        {
            if (!importParameters.CreateNewParentItems)
            {
                log.LogWarning($"The message type {parsedMessageType.Identifier} does not exist and therefore the specified texts will not be imported.");
                return null;
            }

            var subgroup = await GetMessageSubgroup(parsedMessageType);

            // The code must lie within the subgroup's inclusive range. The message formats it as
            // eight hex digits, so code 255 reads 0x000000FF.
            if (parsedMessageType.Code < subgroup.MinMessageTypeCode || parsedMessageType.Code > subgroup.MaxMessageTypeCode)
            {
                throw new ImportException(
                     $"The message code 0x{parsedMessageType.Code:X8} is invalid for subgroup '{subgroup.Name}' in group '{subgroup.MessageGroup.Name}'.");
            }

            if (subgroup.IsNewMessageTypeProhibited)
            {
                throw new ImportException($"The subgroup '{subgroup.MessageGroup.Name}/{subgroup.Name} does not allow the creation of new message types.");
            }

            // Define names cannot come from this import format, so subgroups that demand them
            // reject creation outright.
            if (subgroup.IsDefineNameMandatory)
            {
                throw new ImportException($"The subgroup '{subgroup.MessageGroup.Name}/{subgroup.Name} requires message types to have define names, which cannot be specified in the import format.");
            }

            // The new type is added to the context before its fields and links are set.
            var messageType = LiMsgContext.MessageTypes.Create();
            LiMsgContext.MessageTypes.Add(messageType);
            messageType.Code = parsedMessageType.Code;
            messageType.MessageSubgroup = subgroup;
            UpdateTaxonomyReferences(messageType, parsedMessageType);

            var liuidsAsString = string.Join(", ", parsedMessageType.Liuids.Select(a => a.Path));
            var componentsAsString = string.Join(", ", parsedMessageType.Components.Select(a => a.Path));
            log.LogChange($"Created message type {parsedMessageType.Identifier} with LIUIDs ({liuidsAsString}) and components ({componentsAsString}).");
            return messageType;
        }

        private async Task<TMessageType> GetMessageType(ParsedMessageType parsedMessageType)
        {
            return await LiMsgContext.MessageTypes.SingleOrDefaultAsync(_ =>
                _.MessageSubgroup.Name == parsedMessageType.Subgroup &&
                _.MessageSubgroup.MessageGroup.Name == parsedMessageType.Group &&
                _.Code == parsedMessageType.Code);
        }

        /// <summary>
        /// Merges the file's references into the existing ones: entries without the remove flag are
        /// unioned in, and flagged ones are then taken out. Example: existing {A, B}, file adds C
        /// and removes A, result {B, C}. Removing an entry the type does not have has no effect.
        /// Every path is resolved through GetLiuid or GetComponent, so an unknown path throws.
        /// </summary>
        private void UpdateTaxonomyReferences(TMessageType messageType, ParsedMessageType parsedMessageType)
        {
            messageType.Liuids = messageType.Liuids.Union(parsedMessageType.Liuids.Where(parsedLiuid => !parsedLiuid.Remove).Select(GetLiuid))
                                                   .Except(parsedMessageType.Liuids.Where(parsedLiuid => parsedLiuid.Remove).Select(GetLiuid)).Distinct().ToList();

            messageType.Components = messageType.Components.Union(parsedMessageType.Components.Where(parsedComponent => !parsedComponent.Remove).Select(GetComponent))
                                                .Except(parsedMessageType.Components.Where(parsedComponent => parsedComponent.Remove).Select(GetComponent)).Distinct().ToList();
        }

        /// <summary>
        /// Looks up a LIUID by full path; no match throws ImportException, and more than one match
        /// makes SingleOrDefault throw.
        /// </summary>
        private TLiuid GetLiuid(ParsedTaxonomyReference parsedLiuid)
        {
            var liuid = LiMsgContext.Liuids.SingleOrDefault(__ => __.FullPath == parsedLiuid.Path);
            if (liuid == null)
            {
                throw new ImportException($"The specified LIUID '{parsedLiuid.Path}' does not exist.");
            }

            return liuid;
        }

        /// <summary>
        /// Same lookup as GetLiuid, for components.
        /// </summary>
        private TComponent GetComponent(ParsedTaxonomyReference parsedComponent)
        {
            var component = LiMsgContext.Components.SingleOrDefault(__ => __.FullPath == parsedComponent.Path);
            if (component == null)
            {
                throw new ImportException($"The specified component '{parsedComponent.Path}' does not exist.");
            }

            return component;
        }

        /// <summary>
        /// The message group is loaded with the subgroup because the validation messages in
        /// CreateMessageType read subgroup.MessageGroup.Name.
        /// </summary>
        private async Task<TMessageSubgroup> GetMessageSubgroup(ParsedMessageType parsedMessageType)
        {
            var subgroup =  await LiMsgContext.MessageSubgroups.Include(_ => _.MessageGroup).SingleOrDefaultAsync(_ =>
                                            _.Name == parsedMessageType.Subgroup && _.MessageGroup.Name == parsedMessageType.Group);
            if (subgroup == null)
            {
                throw new ImportException($"The specified subgroup '{parsedMessageType.Subgroup}' in group '{parsedMessageType.Group}' does not exist.");
            }

            return subgroup;
        }

        /// <summary>
        /// Returns null with a warning when CreateNewTexts is off. Otherwise the new text is
        /// attached to the message type's collection and also returned, so PerformImport can add it
        /// to the context.
        /// </summary>
        private TMessageText TryCreateMessageText(TMessageType messageType, TLanguage language, ParsedMessageType parsedMessageType, ImportParameters importParameters, IImportLog log)
        {
            if (!importParameters.CreateNewTexts)
            {
                log.LogWarning($"The message type {parsedMessageType.Identifier} does not have a text for {language.EnglishName} and therefore the specified texts will not be imported.");
                return null;
            }

            var newMessageText = LiMsgContext.MessageTexts.Create();
            messageType.MessageTexts.Add(newMessageText);
            newMessageText.Language = language;
            newMessageText.ActivationText = parsedMessageType.ActivationText;
            newMessageText.DeactivationText = parsedMessageType.DeactivationText;
            log.LogChange($"Created message text for message type {parsedMessageType.Identifier} and language {language.EnglishName}.");
            return newMessageText;
        }
    }
}
