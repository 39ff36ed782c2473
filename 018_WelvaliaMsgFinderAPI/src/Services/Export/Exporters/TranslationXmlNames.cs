using System.Xml.Linq;

namespace Welvalia.MsgFinder.API.Services.Export.Exporters
{
    /// <summary>
    /// Contains a set of constants for element and attribute names that
    /// are used in an xliff-formatted translations file.
    /// </summary>
    public static class TranslationXmlNames
    {
        /// <summary>
        /// Names built on this namespace become the default (unprefixed) elements of the XLIFF 1.2
        /// document.
        /// </summary>
        public static readonly XNamespace XliffNamespace = "urn:oasis:names:tc:xliff:document:1.2";
        public static readonly XNamespace LmfNamespace = "http://www.company.example/LiMsg/XliffExtensions/1.0";

        /// <summary>
        /// Used as the xmlns prefix declared on the root, so lmf elements serialize as "lmf:...".
        /// </summary>
        public static readonly string LmfNamespacePrefix = "lmf";

        public static readonly XName Root = XliffNamespace + "xliff";
        public static readonly XName Group = XliffNamespace + "group";
        public static readonly XName File = XliffNamespace + "file";
        public static readonly XName Header = XliffNamespace + "header";
        public static readonly XName Body = XliffNamespace + "body";

        public static readonly XName TranslationUnit = XliffNamespace + "trans-unit";
        public static readonly XName SourceText = XliffNamespace + "source";
        public static readonly XName TargetText = XliffNamespace + "target";

        public static readonly XName MessageType = LmfNamespace + "message-type";
        public static readonly XName LmfSourceVersion = LmfNamespace + "source-version";
        public static readonly XName LmfTargetVersion = LmfNamespace + "target-version";

        public static readonly XName LmfExportTemplate = LmfNamespace + "export-template";
        public static readonly XName LmfId = LmfNamespace + "id";
        public static readonly XName LmfName = LmfNamespace + "name";
        public static readonly XName LmfModifiedAt = LmfNamespace + "modified-at";
        public static readonly XName LmfModifiedBy = LmfNamespace + "modified-by";

        public static readonly XName Tip = LmfNamespace + "tip";
        public static readonly XName TipType = LmfNamespace + "tip-type";

        /// <summary>
        /// Builds the xml:space name. XNamespace.Xml is always bound to the "xml" prefix, so it
        /// needs no declaration.
        /// </summary>
        public static readonly XName XmlSpaceAttribute = XNamespace.Xml + "space";

        /// <summary>
        /// Attribute names without a namespace. Unqualified attributes on XLIFF elements belong to
        /// that element, not to a namespace.
        /// </summary>
        public static readonly XName VersionAttribute = "version";
        /// <summary>
        /// The template name is written into the XLIFF "original" attribute of the file element.
        /// </summary>
        public static readonly XName ExportTemplateNameAttribute = "original";
        public static readonly XName SourceLanguageAttribute = "source-language";
        public static readonly XName TargetLanguageAttribute = "target-language";
        public static readonly XName DataTypeAttribute = "datatype";
        public static readonly XName ToolAttribute = "tool";

        public static readonly XName IdAttribute = "id";
        public static readonly XName TranslateAttribute = "translate";
        /// <summary>
        /// Declared as XName but used as attribute values. They serialize as the plain strings
        /// "yes" and "no".
        /// </summary>
        public static readonly XName Yes = "yes";
        public static readonly XName No = "no";

        /// <summary>
        /// These become the id attributes of the two top-level groups in the body.
        /// </summary>
        public static readonly string MessageTypesGroup = "Message Types";
        public static readonly string TipsGroup = "Tips";

        [System.Obsolete]
        public static readonly string TextVersionDefaultValue = "0";

        /// <summary>
        /// Appended after a colon to the message type id to make each trans-unit id unique within
        /// its group.
        /// </summary>
        public static readonly string ActivationTextIdSuffix = "activation";
        public static readonly string DeactivationTextIdSuffix = "deactivation";
    }
}
