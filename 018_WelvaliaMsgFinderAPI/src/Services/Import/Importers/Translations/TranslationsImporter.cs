/*
 * Applies a parsed translation file to message and tip texts inside one database transaction.
 * Import parses the content, then PerformImport resolves both languages and runs each message
 * entry, then each tip entry, through a fixed chain of checks. The checks are: missing
 * translation, missing item, and a source version newer than the file's; after those, the text is
 * created, changed or left unchanged. Each entry is recorded in at most one bucket of the shared
 * result, and an entry dropped by a Skip flag is recorded nowhere. Changes are saved and committed
 * only outside simulation and only when the result reports success; otherwise everything is rolled
 * back.
 */
using System.Data.Entity.Infrastructure;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Translations
{
    public class TranslationsImporter : ITranslationsImporter
    {
        public ILiMsgContext LiMsgContext { get; }
        public ITranslationsParser Parser { get; }
        public IImporterDatabaseUtility DatabaseUtility { get; }

        public TranslationsImporter(ILiMsgContext liMsgContext, ITranslationsParser parser, IImporterDatabaseUtility databaseUtility)
        {
            LiMsgContext = liMsgContext;
            Parser = parser;
            DatabaseUtility = databaseUtility;
        }

        public async Task<TranslationImportResult> Import(TranslationImportParameters importParameters)
        {
            var importResult = new TranslationImportResult();
            // Parsing runs before the transaction opens, so a parse failure propagates without
            // touching the database.
            var parsedTranslations = Parser.Parse(importParameters);

            using (var transaction = LiMsgContext.BeginTransaction())
            {
                try
                {
                    // The edits made here are only tracked by the context until SaveChangesAsync
                    // below.
                    await PerformImport(importParameters, parsedTranslations, importResult);

                    // In simulation the same checks run and the result is filled in completely,
                    // but the rollback discards the entity changes.
                    if (!importParameters.SimulateOnly && importResult.WasSuccessful)
                    {
                        await LiMsgContext.SaveChangesAsync(CancellationToken.None);
                        transaction.Commit();
                    }
                    else
                    {
                        transaction.Rollback();
                    }
                }
                catch (DbUpdateException exception)
                {
                    // Unwrapping brings the innermost database error's message up to
                    // TranslationImportService, which reports it as the result's Error.
                    transaction.Rollback();

                    if (exception.InnerException != null)
                    {
                        throw exception.GetBaseException();
                    }
                    else
                    {
                        throw;
                    }
                }
                catch
                {
                    // Any other failure, such as an unknown locale from GetLanguage, also rolls
                    // back and is rethrown as it is.
                    transaction.Rollback();
                    throw;
                }
            }


            return importResult;
        }

        /// <summary>
        /// Both languages are resolved before any entry is processed, so an unknown locale aborts
        /// the whole import.
        /// </summary>
        private async Task PerformImport(TranslationImportParameters importParameters, ParsedTranslationsImport import, TranslationImportResult translationImportResult)
        {
            var sourceLanguage = await DatabaseUtility.GetLanguage(import.SourceLanguage);
            var targetLanguage = await DatabaseUtility.GetLanguage(import.TargetLanguage);

            translationImportResult.SourceLanguage = sourceLanguage.EnglishName;
            translationImportResult.TargetLanguage = targetLanguage.EnglishName;

            foreach (var parsedMessageText in import.ParsedMessageTexts)
            {
                await ProcessMessageUpdate(importParameters, parsedMessageText, sourceLanguage, targetLanguage, translationImportResult);
            }

            foreach (var parsedTipText in import.ParsedTipTexts)
            {
                await ProcessTipUpdate(importParameters, parsedTipText, sourceLanguage, targetLanguage, translationImportResult);
            }
        }

        /// <summary>
        /// The checks run in a fixed order, and the first one that fails decides the entry's
        /// outcome.
        /// </summary>
        private async Task ProcessMessageUpdate(TranslationImportParameters importParameters, ParsedMessageText parsedMessageText, TLanguage sourceLanguage,
            TLanguage targetLanguage, TranslationImportResult translationImportResult)
        {
            // Because && binds tighter than ||, the entry counts as untranslated when the target
            // activation text is empty, or when the source has a deactivation text and the target
            // has none. For example, a source deactivation text with an empty target deactivation
            // text is rejected even if the activation text is translated.
            if (string.IsNullOrEmpty(parsedMessageText.TargetActivationText) ||
                !string.IsNullOrEmpty(parsedMessageText.SourceDeactivationText) && string.IsNullOrEmpty(parsedMessageText.TargetDeactivationText))
            {
                // With SkipMissingTranslations set, the entry is dropped without being recorded.
                // The other Skip flags below follow the same pattern.
                if (!importParameters.SkipMissingTranslations)
                {
                    translationImportResult.AddConflicted(parsedMessageText, ConflictReason.EmptyOrMissingTranslation);
                }

                return;
            }

            var messageType = await DatabaseUtility.GetMessageType(parsedMessageText.MessageGroup, parsedMessageText.MessageSubgroup, parsedMessageText.MessageCode);
            if (messageType == null)
            {
                if (!importParameters.SkipMissingItems)
                {
                    translationImportResult.AddConflicted(parsedMessageText, ConflictReason.NonExistingItem);
                }

                return;
            }

            var sourceMessageText = messageType.GetMessageTextForLanguage(sourceLanguage);

            // A database RowVersion above the file's SourceVersion means the stored source text is
            // newer than the one in the file. For example, database 7 against file 5 is a
            // conflict, while 5 against 5 passes. With no source text stored, no check applies.
            if (sourceMessageText != null && sourceMessageText.RowVersion > parsedMessageText.SourceVersion && !importParameters.OverwriteVersionConflicts)
            {
                if (!importParameters.SkipVersionConflicts)
                {
                    translationImportResult.AddConflicted(parsedMessageText, ConflictReason.SourceHigherVersion);
                }

                return;
            }

            var targetMessageText = messageType.GetMessageTextForLanguage(targetLanguage);
            if (targetMessageText == null)
            {
                CreateMessageText(messageType, targetLanguage, parsedMessageText);
                translationImportResult.AddCreated(parsedMessageText);
                return;
            }

            // IsQuestionable is cleared in both branches, so importing an identical text still
            // marks the existing translation as not questionable.
            if (targetMessageText.ActivationText == parsedMessageText.TargetActivationText &&
                targetMessageText.DeactivationText == parsedMessageText.TargetDeactivationText)
            {
                translationImportResult.AddUnchanged(parsedMessageText);
                targetMessageText.IsQuestionable = false;
            }
            else
            {
                translationImportResult.AddChanged(parsedMessageText);
                targetMessageText.ActivationText = parsedMessageText.TargetActivationText;
                targetMessageText.DeactivationText = parsedMessageText.TargetDeactivationText;
                targetMessageText.IsQuestionable = false;
            }
        }

        /// <summary>
        /// The new text is attached through the message type's collection, so it is inserted when
        /// the context saves.
        /// </summary>
        private void CreateMessageText(TMessageType messageType, TLanguage language, ParsedMessageText parsedMessageText)
        {
            var messageText = new TMessageText()
            {
                Language = language,
                ActivationText = parsedMessageText.TargetActivationText,
                DeactivationText = parsedMessageText.TargetDeactivationText
            };

            messageType.MessageTexts.Add(messageText);
        }

        /// <summary>
        /// Follows the same steps as ProcessMessageUpdate, but a tip has a single text field.
        /// </summary>
        private async Task ProcessTipUpdate(TranslationImportParameters importParameters, ParsedTipText parsedTipText, TLanguage sourceLanguage, TLanguage targetLanguage,
            TranslationImportResult translationImportResult)
        {
            if (string.IsNullOrEmpty(parsedTipText.TargetText))
            {
                if (!importParameters.SkipMissingTranslations)
                {
                    translationImportResult.AddConflicted(parsedTipText, ConflictReason.EmptyOrMissingTranslation);
                }

                return;
            }

            var tip = await DatabaseUtility.GetTip(parsedTipText.TipId);
            if (tip == null)
            {
                if (!importParameters.SkipMissingItems)
                {
                    translationImportResult.AddConflicted(parsedTipText, ConflictReason.NonExistingItem);
                }

                return;
            }

            var sourceTipText = tip.GetTipTextForLanguage(sourceLanguage);

            // The same version rule as for messages: a database RowVersion greater than the file's
            // SourceVersion is a conflict unless OverwriteVersionConflicts is set.
            if (sourceTipText != null && sourceTipText.RowVersion > parsedTipText.SourceVersion && !importParameters.OverwriteVersionConflicts)
            {
                if (!importParameters.SkipVersionConflicts)
                {
                    translationImportResult.AddConflicted(parsedTipText, ConflictReason.SourceHigherVersion);
                }

                return;
            }

            var targetTipText = tip.GetTipTextForLanguage(targetLanguage);
            if (targetTipText == null)
            {
                CreateTipText(tip, targetLanguage, parsedTipText);
                translationImportResult.AddCreated(parsedTipText);
                return;
            }

            // Only the text is compared, and IsQuestionable is cleared in either case.
            if (targetTipText.Text == parsedTipText.TargetText)
            {
                translationImportResult.AddUnchanged(parsedTipText);
                targetTipText.IsQuestionable = false;
            }
            else
            {
                translationImportResult.AddChanged(parsedTipText);
                targetTipText.Text = parsedTipText.TargetText;
                targetTipText.IsQuestionable = false;
            }
        }

        /// <summary>
        /// The new text is attached through the tip's collection, so it is inserted when the
        /// context saves.
        /// </summary>
        private void CreateTipText(TTip tip, TLanguage language, ParsedTipText parsedTipText)
        {
            var tipText = new TTipText()
            {
                Language = language,
                Text = parsedTipText.TargetText
            };

            tip.TipTexts.Add(tipText);
        }
    }
}
