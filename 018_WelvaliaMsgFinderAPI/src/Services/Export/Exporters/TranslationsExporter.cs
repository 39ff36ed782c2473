using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;
using Welvalia.MsgFinder.Common.Model.Entities;
using MessageType = Welvalia.MsgFinder.API.Services.Export.Models.MessageType;
using Tip = Welvalia.MsgFinder.API.Services.Export.Models.Tip;

namespace Welvalia.MsgFinder.API.Services.Export.Exporters
{
    /// <summary>
    /// Writes one XLIFF 1.2 file per target language of an export template. A file is created only
    /// when at least one message type or tip qualifies, so a language with nothing to translate
    /// produces no file.
    /// </summary>
    public class TranslationsExporter : ITranslationsExporter
    {
        public IExportQueryExecutor ExportQueryExecutor { get; }

        public TranslationsExporter(IExportQueryExecutor exportQueryExecutor)
        {
            ExportQueryExecutor = exportQueryExecutor;
        }

        public async Task Export(TranslationsExportParameters exportParameters, IExportFolder exportFolder, ITranslationsExportLog exportLog)
        {
            await exportLog.StartExportAsync(exportParameters.ExportTemplate.Name, exportParameters.SourceLanguage.EnglishName);

            TLanguage sourceLanguage = exportParameters.SourceLanguage;
            // The source language is dropped from the targets even if the template lists it, so no
            // file ever pairs a language with itself.
            var targetLanguages = exportParameters.ExportTemplate.ExportTemplateLanguages
                .Select(exportLanguage => exportLanguage.Language)
                .Where(language => language.Id != sourceLanguage.Id);

            // The data set is queried once and shared by all target languages. Each language only
            // selects different texts from the same rows.
            ExportDataSet exportDataSet = await ExportQueryExecutor.QueryExportDataSet(
                exportParameters.ExportTemplate.Id,
                ExportEntities.MessageTypes | ExportEntities.Tips);

            foreach (var targetLanguage in targetLanguages)
            {
                await WriteTranslationsFile(exportParameters, exportFolder, exportLog, sourceLanguage, targetLanguage, exportDataSet);
            }

            await exportLog.EndExportAsync();
        }

        private async Task WriteTranslationsFile(TranslationsExportParameters exportParameters, IExportFolder exportFolder, ITranslationsExportLog exportLog, TLanguage sourceLanguage, TLanguage targetLanguage, ExportDataSet exportDataSet)
        {
            var messageTypesXElement = new XElement(TranslationXmlNames.Group, new XAttribute(TranslationXmlNames.IdAttribute, TranslationXmlNames.MessageTypesGroup));
            foreach (var messageType in exportDataSet.MessageTypes)
            {
                try
                {
                    // A null result means the entry is skipped. Adding null to an XElement is
                    // ignored, so no empty element appears.
                    messageTypesXElement.Add(await BuildMessageTypeElementIfIncludedAsync(messageType, exportParameters, sourceLanguage, targetLanguage, exportLog));
                }
                catch (XmlException)
                {
                    await exportLog.WriteIssueAsync(messageType, sourceLanguage, "Error while writing the text to xml, probably due to invalid characters.");
                }
            }

            var tipsXElement = new XElement(TranslationXmlNames.Group, new XAttribute(TranslationXmlNames.IdAttribute, TranslationXmlNames.TipsGroup));
            foreach (var tip in exportDataSet.Tips)
            {
                try
                {
                    tipsXElement.Add(await BuildTipElementIfIncludedAsync(tip, exportParameters, sourceLanguage, targetLanguage, exportLog));
                }
                catch (XmlException)
                {
                    await exportLog.WriteIssueAsync(tip, sourceLanguage, "Error while writing the text to xml (probably due to invalid characters).");
                }
            }

            // The group elements are built in memory first so that this check can run before any
            // output file is created.
            if (messageTypesXElement.HasElements || tipsXElement.HasElements)
            {
                string fileName = exportParameters.ExportTemplate.Name + "_Translations_" + sourceLanguage.Locale + "_" + targetLanguage.Locale + ".xliff";
                using (var fileStreamWriter = exportFolder.CreateOutputFile(fileName))
                using (var xmlTextWriter = XmlWriter.Create(fileStreamWriter, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                {
                    // The document is built inside the writer's using block so that it is saved
                    // before the stream and writer are disposed.
                    XDocument xDocument = BuildExportDocument(messageTypesXElement, tipsXElement, exportParameters.ExportTemplate, sourceLanguage, targetLanguage);
                    xDocument.Save(xmlTextWriter);
                }
            }
        }

        private XDocument BuildExportDocument
        (
            XElement messageTypes,
            XElement tips,
            TExportTemplate exportTemplate,
            TLanguage sourceLanguage,
            TLanguage targetLanguage)
        {
            // Adding the default namespace as an "xmlns" attribute lets the XLIFF names serialize
            // without a prefix, while the lmf names get the "lmf" prefix.
            return new XDocument(
                new XElement(TranslationXmlNames.Root,                                              // xliff
                    new XAttribute(TranslationXmlNames.VersionAttribute, "1.2"),
                    new XAttribute("xmlns", TranslationXmlNames.XliffNamespace),                    // xmlns="urn:oasis:names:tc:xliff:document:1.2"
                    new XAttribute(XNamespace.Xmlns + TranslationXmlNames.LmfNamespacePrefix, TranslationXmlNames.LmfNamespace), // xmlns:lmf
                    new XElement(TranslationXmlNames.File,                                          // file
                        new XAttribute(TranslationXmlNames.XmlSpaceAttribute, "preserve"),          // xml:space="preserve"
                        new XAttribute(TranslationXmlNames.ExportTemplateNameAttribute, exportTemplate.Name),
                        new XAttribute(TranslationXmlNames.SourceLanguageAttribute, sourceLanguage.Locale ?? string.Empty),
                        new XAttribute(TranslationXmlNames.TargetLanguageAttribute, targetLanguage.Locale ?? string.Empty),
                        new XAttribute(TranslationXmlNames.DataTypeAttribute, "x-limsg"),           // datatype="x-limsg"
                        new XAttribute(TranslationXmlNames.ToolAttribute, "MsgFinder"),
                        new XElement(TranslationXmlNames.Header,                                    // header
                            new XElement(TranslationXmlNames.LmfExportTemplate,                     // lmf:export-template
                                new XElement(TranslationXmlNames.LmfId, exportTemplate.Id),
                                new XElement(TranslationXmlNames.LmfName, exportTemplate.Name),
                                new XElement(TranslationXmlNames.LmfModifiedAt, exportTemplate.ModifiedAt.ToString("yyyy-MM-dd HH:mm:ss UTC")),
                                new XElement(TranslationXmlNames.LmfModifiedBy, exportTemplate.ModifiedBy)
                            )
                        ),
                        new XElement(TranslationXmlNames.Body,                                      // body
                            messageTypes,
                            tips)
                    )
                ));
        }

        /// <summary>
        /// Returns null when the message type is not exported for this target. That happens when
        /// the target text exists, is not questionable, and IncludeAllTextsInExport is off. It also
        /// returns null when there is no source text, which is logged.
        /// </summary>
        private async Task<XElement> BuildMessageTypeElementIfIncludedAsync(MessageType messageType, TranslationsExportParameters exportParameters, TLanguage sourceLanguage, TLanguage targetLanguage, ITranslationsExportLog exportLog)
        {
            // SingleOrDefault throws if two texts share a language. A null MessageTexts collection
            // counts as no text in either language.
            MessageText targetLanguageMessageText = messageType.MessageTexts?.SingleOrDefault(a => a.LanguageId == targetLanguage.Id);
            MessageText sourceLanguageMessageText = messageType.MessageTexts?.SingleOrDefault(a => a.LanguageId == sourceLanguage.Id);

            bool included = targetLanguageMessageText == null || targetLanguageMessageText.IsQuestionable || exportParameters.IncludeAllTextsInExport;
            if (!included)
            {
                return null;
            }

            // Check whether source language text is missing
            if (sourceLanguageMessageText == null)
            {
                await exportLog.WriteIssueAsync(messageType, exportParameters.SourceLanguage, "Text in source language missing. No translation element is written.");
                return null;
            }
            // A questionable source text is still exported. It is only reported in the log.
            if (sourceLanguageMessageText.IsQuestionable)
            {
                await exportLog.WriteIssueAsync(messageType, exportParameters.SourceLanguage, "Text in source language is questionable.");
            }

            // translate is "yes" only when the target is missing or questionable. Entries that are
            // present only because IncludeAllTextsInExport is on get "no".
            bool translate = targetLanguageMessageText == null || targetLanguageMessageText.IsQuestionable;
            // The existing target text is filled in for a questionable target only when
            // IncludeQuestionableTextInTarget is on, and for a good target only when everything is
            // exported. A missing target always stays empty.
            bool provideExistingTextInTarget =
                targetLanguageMessageText != null
                && (targetLanguageMessageText.IsQuestionable && exportParameters.IncludeQuestionableTextInTarget || !translate && exportParameters.IncludeAllTextsInExport);

            return BuildMessageTypeElement(messageType, sourceLanguageMessageText, targetLanguageMessageText, translate, provideExistingTextInTarget);
        }

        private XElement BuildMessageTypeElement(MessageType messageType, MessageText sourceLanguageMessageText, MessageText targetLanguageMessageText, bool translate, bool provideExistingTextInTarget)
        {
            // For example, group "A", subgroup "B" and code "7" give "A:B:7". The activation and
            // deactivation units then get "A:B:7:activation" and "A:B:7:deactivation".
            string id = BuildMessageTypeXmlId(messageType);

            string activationTextId = id + ":" + TranslationXmlNames.ActivationTextIdSuffix;
            XElement activation = BuildTranslationUnitElement(activationTextId, sourceLanguageMessageText.ActivationText, provideExistingTextInTarget ? targetLanguageMessageText?.ActivationText : null);

            string deactivationTextId = id + ":" + TranslationXmlNames.DeactivationTextIdSuffix;
            XElement deactivation = BuildTranslationUnitElement(deactivationTextId, sourceLanguageMessageText.DeactivationText, provideExistingTextInTarget ? targetLanguageMessageText?.DeactivationText : null);

            // The group holds the version metadata and up to two trans-units. A null unit, caused
            // by a null source text, is simply left out.
            return new XElement(TranslationXmlNames.Group,    // group
                new XAttribute(TranslationXmlNames.IdAttribute, id),
                new XAttribute(TranslationXmlNames.TranslateAttribute, translate ? TranslationXmlNames.Yes : TranslationXmlNames.No),
                new XElement(TranslationXmlNames.MessageType,
                    new XElement(TranslationXmlNames.LmfSourceVersion, sourceLanguageMessageText.Version),
                    targetLanguageMessageText == null ? null : new XElement(TranslationXmlNames.LmfTargetVersion, targetLanguageMessageText.Version)),
                activation,
                deactivation);
        }

        private async Task<XElement> BuildTipElementIfIncludedAsync(Tip tip, TranslationsExportParameters exportParameters, TLanguage sourceLanguage, TLanguage targetLanguage, ITranslationsExportLog exportLog)
        {
            TipText targetLanguageTipText = tip.TipTexts?.SingleOrDefault(a => a.LanguageId == targetLanguage.Id);
            TipText sourceLanguageTipText = tip.TipTexts?.SingleOrDefault(a => a.LanguageId == sourceLanguage.Id);

            bool included = targetLanguageTipText == null || targetLanguageTipText.IsQuestionable || exportParameters.IncludeAllTextsInExport;
            if (!included)
            {
                return null;
            }

            // Check whether source language text is missing
            if (sourceLanguageTipText == null)
            {
                await exportLog.WriteIssueAsync(tip, exportParameters.SourceLanguage, "Text in source language missing. No translation element is written.");
                return null;
            }
            if (sourceLanguageTipText.IsQuestionable)
            {
                await exportLog.WriteIssueAsync(tip, exportParameters.SourceLanguage, "Text in source language is questionable.");
            }

            bool translate = targetLanguageTipText == null || targetLanguageTipText.IsQuestionable;
            bool provideExistingTextInTarget =
                targetLanguageTipText != null
                && (targetLanguageTipText.IsQuestionable && exportParameters.IncludeQuestionableTextInTarget || !translate && exportParameters.IncludeAllTextsInExport);

            return BuildTipElement(tip, sourceLanguageTipText, targetLanguageTipText, translate, provideExistingTextInTarget);
        }

        private static XElement BuildTranslationUnitElement(string id, string sourceText, string targetText)
        {
            // A null source text produces no trans-unit. An empty source text still produces one.
            if (sourceText == null)
            {
                return null;
            }
            return new XElement(TranslationXmlNames.TranslationUnit,            // trans-unit
                    new XAttribute(TranslationXmlNames.IdAttribute, id),
                    new XElement(TranslationXmlNames.SourceText, XmlConvert.VerifyXmlChars(sourceText)),    // source
                    new XElement(TranslationXmlNames.TargetText, XmlConvert.VerifyXmlChars(targetText ?? string.Empty))     // target
                    );
        }

        private string BuildMessageTypeXmlId(MessageType messageType)
        {
            return $"{messageType.MessageGroupName}:{messageType.MessageSubgroupName}:{messageType.Code}";
        }

        private XElement BuildTipElement(Tip tip, TipText sourceLanguageTipText, TipText targetLanguageTipText, bool translate, bool provideExistingTextInTarget)
        {
            // Unlike message types, a tip is a single trans-unit keyed by tip.Id, with no group. A
            // null source text is written as empty instead of being left out.
            return new XElement(TranslationXmlNames.TranslationUnit,    // trans-unit
                new XAttribute(TranslationXmlNames.IdAttribute, tip.Id),
                new XAttribute(TranslationXmlNames.TranslateAttribute, translate ? TranslationXmlNames.Yes : TranslationXmlNames.No),
                new XElement(TranslationXmlNames.Tip,
                    new XElement(TranslationXmlNames.TipType, tip.TipTypeCode),
                    new XElement(TranslationXmlNames.LmfSourceVersion, sourceLanguageTipText.Version),
                    targetLanguageTipText == null ? null : new XElement(TranslationXmlNames.LmfTargetVersion, targetLanguageTipText.Version)),
                new XElement(TranslationXmlNames.SourceText, XmlConvert.VerifyXmlChars(sourceLanguageTipText.Text ?? string.Empty)), // source
                new XElement(TranslationXmlNames.TargetText, XmlConvert.VerifyXmlChars(provideExistingTextInTarget ? targetLanguageTipText?.Text ?? string.Empty : string.Empty)) // target
                );
        }
    }
}
