/*
 * Export writes the start to the export log, queries the template's full data set and loads a map
 * from language id to locale. It then builds an in-memory XDocument and writes it to one output
 * file, either saved as it is or passed through the given XSL stylesheet, and finally logs the
 * end. Missing child collections on message types and tips become empty elements. A text whose
 * language id is not in the map gets an empty language attribute. The file is named after Filename
 * or, when that is null, after the template name, plus FileExtension.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.API.Utility;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Services.Export.Exporters
{
    /// <summary>
    /// Writes the whole data set of an export template (message types with their texts and
    /// taxonomy links, tips with their texts, and the links between them) into one XML file. When
    /// an XSL transformation is given, the file holds the transformation's output instead.
    /// </summary>
    public class XmlExporter : IExporter
    {
        public IExportQueryExecutor ExportQueryExecutor { get; }
        public ILiMsgContext LiMsgContext { get; }
        public ILoginService LoginService { get; }
        public ISystemTime SystemTime { get; }
        public IVersionRetriever VersionRetriever { get; }

        public XmlExporter(IExportQueryExecutor exportQueryExecutor, ILiMsgContext liMsgContext, ILoginService loginService, ISystemTime systemTime, IVersionRetriever versionRetriever)
        {
            ExportQueryExecutor = exportQueryExecutor;
            LiMsgContext = liMsgContext;
            LoginService = loginService;
            SystemTime = systemTime;
            VersionRetriever = versionRetriever;
        }

        public async Task Export(ExportParameters exportParameters, IExportFolder exportFolder)
        {
            var exportLog = exportFolder.ExportLog;

            // The start is logged before any query runs. EndExport is reached only when every step
            // succeeds, so an exception leaves the export logged as started but not ended.
            await exportLog.StartExport(exportParameters.ExportTemplate.Name);

            // ExportEntities.All asks for every part of the data set.
            var dataSet = await ExportQueryExecutor.QueryExportDataSet(exportParameters.ExportTemplate.Id, ExportEntities.All, null);
            // Texts carry only a language id; the file names each language by its locale.
            var languages = (await LiMsgContext.Languages.ToListAsync()).ToDictionary(language => language.Id, language => language.Locale);
            // The whole document is built before the output file is created, so a failure while
            // querying or building leaves no file behind.
            var document = BuildDocument(exportParameters, dataSet, languages);

            // Example: with Filename null, a template named Brakes and extension xml, the file is
            // Brakes.xml. An empty Filename is not null, so it would give .xml.
            using (var destinationFile = exportFolder.CreateOutputFile($"{exportParameters.Filename ?? exportParameters.ExportTemplate.Name}.{exportParameters.FileExtension}"))
            {
                if (string.IsNullOrEmpty(exportParameters.XslTransformation))
                {
                    document.Save(destinationFile);
                }
                else
                {
                    // The stylesheet text is compiled anew on each export, and its reader is
                    // closed once loaded. The document reaches the transform through a reader, so
                    // the file's format follows the stylesheet's own output settings. The null
                    // argument list means no parameters or extension objects are passed.
                    var transformation = new XslCompiledTransform();
                    using (var stylesheetReader = XmlReader.Create(new StringReader(exportParameters.XslTransformation)))
                    {
                        transformation.Load(stylesheetReader);
                    }
                    transformation.Transform(document.CreateReader(), null, destinationFile);
                }
                destinationFile.Close();
            }

            await exportLog.EndExport();
        }

        /// <summary>
        /// The tree is built eagerly, because each XElement constructor enumerates its Select right
        /// away. The header records the template, the current UTC time in the yyyy-MM-dd HH:mm:ss
        /// UTC pattern, the logged-in user's AdName, and the program and database versions; each is
        /// empty when unavailable. Booleans such as operationrelevant are written as lowercase true
        /// or false. A message text holds activation and deactivation children, while a tip text
        /// holds its text directly. Each messagetypetip refers by attribute to the id attributes of
        /// a messagetype and a tip.
        /// </summary>
        private XDocument BuildDocument(ExportParameters exportParameters, ExportDataSet dataSet, IDictionary<int, string> languages)
        {
            return new XDocument(
                new XElement("export",
                    new XAttribute("template", exportParameters.ExportTemplate.Name),
                    new XAttribute("exportedAt", SystemTime.CurrentUtc.ToString("yyyy-MM-dd HH:mm:ss UTC")),
                    new XAttribute("exportedBy", LoginService.GetLoggedInUser()?.AdName ?? string.Empty),
                    new XAttribute("programVersion", VersionRetriever.GetApplicationVersion() ?? string.Empty),
                    new XAttribute("databaseVersion", VersionRetriever.GetDatabaseVersion() ?? string.Empty),
                    new XElement("messagetypes", dataSet.MessageTypes.Select(messageType => new XElement("messagetype",
                        new XAttribute("id", messageType.Id),
                        new XElement("group", messageType.MessageGroupName),
                        new XElement("subgroup", messageType.MessageSubgroupName),
                        new XElement("code", messageType.Code),
                        new XElement("hexcode", messageType.CodeAsHexString),
                        new XElement("spn", messageType.Spn),
                        new XElement("fmi", messageType.Fmi),
                        new XElement("define", messageType.DefineName),
                        new XElement("operationrelevant", messageType.IsOperationRelevant),
                        new XElement("servicerelevant", messageType.IsServiceRelevant),
                        new XElement("texts", (messageType.MessageTexts ?? new MessageText[0]).Select(text => new XElement("text",
                            new XAttribute("language", languages.GetOrDefault(text.LanguageId) ?? string.Empty),
                            new XAttribute("version", text.Version),
                            new XAttribute("questionable", text.IsQuestionable),
                            new XElement("activation", text.ActivationText),
                            new XElement("deactivation", text.DeactivationText)))),
                        new XElement("liuids", (messageType.MessageTypeLiuids ?? new MessageTypeTaxonomyLink[0]).Select(link => new XElement("liuid", link.TaxonomyItemId))),
                        new XElement("components", (messageType.MessageTypeComponents ?? new MessageTypeTaxonomyLink[0]).Select(link => new XElement("component", link.TaxonomyItemId)))))),
                    new XElement("tips", dataSet.Tips.Select(tip => new XElement("tip",
                        new XAttribute("id", tip.Id),
                        new XElement("type", tip.TipTypeCode),
                        new XElement("operationrelevant", tip.IsOperationRelevant),
                        new XElement("servicerelevant", tip.IsServiceRelevant),
                        new XElement("texts", (tip.TipTexts ?? new TipText[0]).Select(text => new XElement("text",
                            new XAttribute("language", languages.GetOrDefault(text.LanguageId) ?? string.Empty),
                            new XAttribute("version", text.Version),
                            new XAttribute("questionable", text.IsQuestionable),
                            text.Text)))))),
                    new XElement("messagetypetips", dataSet.MessageTypeTips.Select(link => new XElement("messagetypetip",
                        new XAttribute("messagetype", link.MessageTypeId),
                        new XAttribute("tip", link.TipId),
                        new XAttribute("priority", link.Priority),
                        new XElement("liuid", link.LiuidFullPath),
                        new XElement("component", link.ComponentFullPath))))));
        }
    }
}
