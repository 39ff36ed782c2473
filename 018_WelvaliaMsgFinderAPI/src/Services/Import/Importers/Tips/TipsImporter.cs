/*
 * Imports tip texts, new tips and links between tips and message types from a text file into the
 * database context. Import parses the whole file with TipsParser before any database work, then
 * runs PerformImport inside one transaction. PerformImport applies updates, then new tips, then
 * links. Links may point at tips created earlier in the same run through the _newTips dictionary.
 * In simulation mode every step runs and logs, but the transaction is rolled back without saving.
 * Any exception also rolls back and is rethrown.
 */
using Welvalia.MsgFinder.Common.Exceptions;
using Welvalia.MsgFinder.Common.Model.Entities;
using System;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Tips
{
    public class TipsImporter : IImporter
    {
        public TipsImporter(
            ITipsParser tipsParser,
            ILiMsgContext liMsgContext,
            bool tipImportPermitted)
        {
            TipsParser = tipsParser;
            LiMsgContext = liMsgContext;
            TipImportPermitted = tipImportPermitted;
        }

        public ITipsParser TipsParser { get; }
        public ILiMsgContext LiMsgContext { get; }
        /// <summary>
        /// Checked together with CreateNewParentItems in ProcessNewTip. When it is false, no new
        /// tip is created whatever the parameters say. Links to such tips are then skipped with a
        /// warning in GetTipForTipLink.
        /// </summary>
        public bool TipImportPermitted { get; }

        public async Task Import(ImportParameters importParameters, IImportLog log)
        {
            log.LogInfo("Parsing input file...");
            // Parsing runs before the transaction opens, so a malformed file throws without
            // touching the database.
            var import = TipsParser.Parse(importParameters, log);
            log.LogInfo("Parsed input file successfully.");

            using (var transaction = LiMsgContext.BeginTransaction())
            {
                try
                {
                    // Changes are only tracked on the context here; nothing is written until
                    // SaveChangesAsync in the non-simulation branch.
                    PerformImport(importParameters, log, import);

                    if (importParameters.SimulateOnly)
                    {
                        log.LogInfo("Simulation completed.");
                        // SaveChangesAsync is never called in simulation, so the rollback only
                        // discards what the transaction already holds, and the log still shows
                        // every change that would have been made.
                        transaction.Rollback();
                    }
                    else
                    {
                        log.LogInfo("Import completed.");
                        //Must await these methods, because we need to wait for the method to finish before stepping out of this using statement with the added transaction.Rollback() or transaction.Commit()
                        await LiMsgContext.SaveChangesAsync(CancellationToken.None); 
                        transaction.Commit();
                    }
                }
                catch (DbUpdateException ex)
                {
                    transaction.Rollback();
                    // Throws the innermost exception, so the caller sees the underlying database
                    // error rather than the Entity Framework wrapper.
                    if (ex.InnerException != null)
                        throw ex.GetBaseException();
                    throw;
                }
                catch (Exception)
                {
                    // Covers ImportException and InvalidOperationException thrown while processing
                    // links, so a single bad link line aborts the whole import.
                    transaction.Rollback();
                    throw;
                }
            }
        }

        private void PerformImport(ImportParameters importParameters, IImportLog log, ParsedTipImport import)
        {
            var language = GetLanguage(import.Language);

            // The order matters: new tips must be processed before tip links, because
            // GetTipForTipLink reads the _newTips entries that ProcessNewTip adds.
            foreach (var tipUpdate in import.TipUpdates)
            {
                ProcessTipUpdate(importParameters, log, tipUpdate, language);
            }
            foreach (var newTip in import.NewTips)
            {
                ProcessNewTip(importParameters, log, newTip, language);
            }
            foreach (var tipLink in import.TipLinks)
            {
                ProcessTipLink(importParameters, log, tipLink);
            }
        }

        private TLanguage GetLanguage(string languageSpecifier)
        {
            // The specifier may be an English name, an ISO code or a native name. SingleOrDefault
            // throws InvalidOperationException if more than one language matches.
            var language = LiMsgContext.Languages.SingleOrDefault(_ =>
                _.EnglishName == languageSpecifier
                || _.IsoCode == languageSpecifier
                || _.Name == languageSpecifier);
            if (language == null)
                throw new ImportException($"Invalid import language: '{languageSpecifier}'.");
            return language;
        }

        private void ProcessTipUpdate(
            ImportParameters importParameters,
            IImportLog log,
            ParsedTipUpdate tipUpdate,
            TLanguage language)
        {
            // A missing tip has already been logged by GetTip, so the update is silently skipped
            // here.
            var tip = GetTip(tipUpdate.Id, log);
            if (tip == null)
                return;

            // At most one text per language is expected; a second one makes SingleOrDefault throw.
            var tipText = tip.TipTexts.SingleOrDefault(a => a.LanguageId == language.Id);
            if (tipText == null)
            {
                TryCreateTipText(tip, language, tipUpdate, importParameters, log);
                return;
            }

            // The checks run in order, and the first failing one logs a warning and skips the
            // text; when all pass, the text is overwritten.
            if (!importParameters.UpdateExistingTexts)
            {
                log.LogWarning($"The tip text for {tipUpdate.Id} already exists and will therefore not be updated.");
                return;
            }
            if (!tipText.IsQuestionable && !importParameters.UpdateTextsNotQuestionable)
            {
                log.LogWarning($"The tip text for {tipUpdate.Id} is not questionable and will therefore not be updated.");
                return;
            }
            // Example: a stored RowVersion of 5 and a file line "v3" is skipped unless
            // UpdateTextsWithHigherVersion is set. Equal versions, such as 5 and v5, always pass
            // this check.
            if (tipText.RowVersion > tipUpdate.Version && !importParameters.UpdateTextsWithHigherVersion)
            {
                log.LogWarning($"The tip text for {tipUpdate.Id} has a higher version ({tipText.RowVersion}) than in the import file ({tipUpdate.Version}) and will therefore not be updated.");
                return;
            }

            tipText.Text = tipUpdate.Text;
            // Clearing the flag means a later import with UpdateTextsNotQuestionable off will
            // refuse to overwrite this text.
            tipText.IsQuestionable = false;
            log.LogChange($"Updated tip text in language {language.EnglishName} for {tipUpdate.Id}.");
        }

        private void ProcessNewTip(
            ImportParameters importParameters,
            IImportLog log,
            ParsedNewTip newTip,
            TLanguage language)
        {
            if (!importParameters.CreateNewParentItems || !TipImportPermitted)
            {
                log.LogWarning(
                    $"The specified new tip @{newTip.Reference} will not be created " +
                    $"because creating tips is not activated (or not permitted).");
                return;
            }
            var tipType = LiMsgContext.TipTypes.SingleOrDefault(_ => _.Id == newTip.TipType);
            if (tipType == null)
            {
                log.LogWarning(
                    $"The specified new tip @{newTip.Reference} will not be created " +
                    $"because the specified tip type id {newTip.TipType} does not refer to an existing tip type.");
                return;
            }

            // The entity is created and added to the set before its properties are filled; it is
            // inserted only when the outer transaction saves.
            var tip = LiMsgContext.Tips.Create();
            LiMsgContext.Tips.Add(tip);
            tip.TipType = tipType;
            // Keyed by the file's @reference number, not by a database id, which the new tip does
            // not have yet. Dictionary.Add throws ArgumentException if the key is already present.
            _newTips.Add(newTip.Reference, tip);
            log.LogChange($"Created new tip @{newTip.Reference} with tip type {tipType.Code}.");

            CreateTipText(tip, language, newTip.Text);
            log.LogChange($"Created tip text for new tip @{newTip.Reference} and language {language.EnglishName}.");
        }

        private void ProcessTipLink(ImportParameters importParameters, IImportLog log, ParsedTipLink tipLink)
        {
            // Gives a clearer warning than the later lookup when creation was switched off. Links
            // to new tips that were skipped for TipImportPermitted or an unknown tip type fall
            // through to GetTipForTipLink's warning instead.
            if (tipLink.NewTipReference != null && !importParameters.CreateNewParentItems)
            {
                log.LogWarning(
                    $"The specified link for the new tip @{tipLink.NewTipReference.Reference} cannot be set " +
                    "because the tip was not created.");
                return;
            }

            var tip = GetTipForTipLink(tipLink, log);
            if (tip == null)
                return;
            // A missing message type only skips this link with a warning, unlike a missing
            // taxonomy item in CreateTipLink, which aborts the import.
            var messageType = GetMessageType(tipLink.Group, tipLink.Subgroup, tipLink.Code);
            if (messageType == null)
            {
                log.LogWarning(
                    $"The message type ({tipLink.Group}, {tipLink.Subgroup}, 0x{tipLink.Code:X}) does not exist " +
                    "and therefore the specified tip links for it will not be imported.");
                return;
            }

            if (tipLink.Remove)
            {
                RemoveTipLink(log, messageType, tip, tipLink);
                return;
            }

            CreateTipLink(log, tipLink, messageType, tip);
        }

        private void RemoveTipLink(IImportLog log, TMessageType messageType, TTip tip, ParsedTipLink tipLink)
        {
            // The taxonomy path may identify either the link's Liuid or its Component, so both
            // full paths are compared.
            var tipLinkEntity = LiMsgContext.MessageTypeTips.SingleOrDefault(_ =>
                    _.MessageTypeId == messageType.Id
                    && _.TipId == tip.Id
                    && (_.Liuid.FullPath == tipLink.TaxonomyPath
                        || _.Component.FullPath == tipLink.TaxonomyPath));
            if (tipLinkEntity == null)
            {
                log.LogWarning(
                    $"The tip link between message type ({tipLink.Group}, {tipLink.Subgroup}, 0x{tipLink.Code:X})" +
                    $" and tip {tipLink.TipId} for {tipLink.TaxonomyPath} does not exist and therefore cannot be deleted.");
                return;
            }

            LiMsgContext.MessageTypeTips.Remove(tipLinkEntity);
            log.LogChange(
                $"Deleted tip link between message type ({tipLink.Group}, {tipLink.Subgroup}, 0x{tipLink.Code:X})" +
                $" and tip {tipLink.TipId} for {tipLink.TaxonomyPath}.");
        }

        private void CreateTipLink(IImportLog log, ParsedTipLink tipLink, TMessageType messageType, TTip tip)
        {
            // Both lookups use the same path; if both match, the link gets both a Liuid and a
            // Component.
            var liuid = LiMsgContext.Liuids.SingleOrDefault(_ => _.FullPath == tipLink.TaxonomyPath);
            var component = LiMsgContext.Components.SingleOrDefault(_ => _.FullPath == tipLink.TaxonomyPath);
            if (liuid == null && component == null)
                throw new ImportException($"The specified taxonomy item '{tipLink.TaxonomyPath}' does not exist.");

            var tipLinkEntity = LiMsgContext.MessageTypeTips.Create();
            LiMsgContext.MessageTypeTips.Add(tipLinkEntity);
            tip.MessageTypeTips.Add(tipLinkEntity);
            // This check runs after the entity is already added. The exception reaches Import,
            // whose rollback discards the half-built link.
            if (tipLink.Priority == null)
                throw new InvalidOperationException("Tip link must have a priority or rm.");
            tipLinkEntity.MessageType = messageType;
            tipLinkEntity.Priority = (byte) tipLink.Priority.Value;
            tipLinkEntity.Component = component;
            tipLinkEntity.Liuid = liuid;
            log.LogChange(
                $"Created tip link between message type ({tipLink.Group}, {tipLink.Subgroup}, 0x{tipLink.Code:X})" +
                $" and tip {tipLink.TipId?.ToString() ?? tipLink.NewTipReference.ReferenceString} for {tipLink.TaxonomyPath}.");
        }

        private TTip GetTip(int id, IImportLog log)
        {
            // Find looks up by primary key, so the id must be the tip's database key.
            var tip = LiMsgContext.Tips.Find(id);
            if (tip == null)
            {
                log.LogWarning(
                    $"The tip with id {id} does not exist and therefore the specified text or links for it will not be imported.");
            }
            return tip;
        }

        private TTip GetTipForTipLink(ParsedTipLink tipLink, IImportLog log)
        {
            if (tipLink.NewTipReference != null)
            {
                // A reference missing here means ProcessNewTip skipped that tip; the parser has
                // already ensured the reference exists in the file.
                if (!_newTips.ContainsKey(tipLink.NewTipReference.Reference))
                {
                    log.LogWarning(
                        $"The tip link with the reference to the new tip {tipLink.NewTipReference.Reference} cannot be created " +
                        $"since the tip was not created.");
                    return null;
                }
                return _newTips[tipLink.NewTipReference.Reference];
            }

            if (tipLink.TipId == null)
                throw new InvalidOperationException("Tip link must either have a reference or a tip id.");

            return GetTip(tipLink.TipId.Value, log);
        }

        /// <summary>
        /// Filled by ProcessNewTip and read by GetTipForTipLink. It lives as long as the importer
        /// instance.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, TTip> _newTips = new System.Collections.Generic.Dictionary<int, TTip>();

        private void TryCreateTipText(
            TTip tip,
            TLanguage language,
            ParsedTipUpdate tipUpdate,
            ImportParameters importParameters,
            IImportLog log)
        {
            // Called only when the tip exists but has no text in the import language.
            if (importParameters.CreateNewTexts)
            {
                CreateTipText(tip, language, tipUpdate.Text);
                log.LogChange($"Created tip text for tip {tipUpdate.Id} and language {language.EnglishName}.");
            }
            else
            {
                log.LogWarning(
                    $"The tip {tipUpdate.Id} does not have a text for {language.EnglishName} " +
                    $"and therefore the specified text will not be imported.");
            }
        }

        private void CreateTipText(TTip tip, TLanguage language, string text)
        {
            var tipText = LiMsgContext.TipTexts.Create();
            LiMsgContext.TipTexts.Add(tipText);
            tip.TipTexts.Add(tipText);
            tipText.Language = language;
            tipText.Text = text;
        }

        /// <summary>
        /// A message type is identified by group name, subgroup name and numeric code together.
        /// SingleOrDefault throws if more than one row matches.
        /// </summary>
        private TMessageType GetMessageType(string group, string subgroup, long code) =>
            LiMsgContext.MessageTypes.SingleOrDefault(_ =>
                _.MessageSubgroup.Name == subgroup
                && _.MessageSubgroup.MessageGroup.Name == group
                && _.Code == code);

    }
}
