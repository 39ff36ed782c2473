/*
 * Turns the XML text of a translation import into a ParsedTranslationsImport. Parse checks the
 * root and file elements and reads the source and target languages. ParseBody then picks at most
 * one message-types group and one tips group by id, ignoring case, and hands them to ParseMessages
 * and ParseTips. Those walk the units, skip any whose translate attribute is "no" unless
 * UseAllTranslations is set, and add one parsed entry per unit. Small helpers read required
 * attributes and elements, convert them with Convert.ChangeType and put the element's line number
 * into error messages; XML and format errors come out as ImportException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Welvalia.MsgFinder.API.Services.Export.Exporters;
using Welvalia.MsgFinder.Common.Exceptions;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

// ReSharper disable PossibleNullReferenceException

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Translations
{
    public class TranslationsParser : ITranslationsParser
    {
        public TranslationsParser()
        {
        }

        public ParsedTranslationsImport Parse(TranslationImportParameters importParameters)
        {
            try
            {
                // SetLineInfo keeps line numbers on each element; without it GetErrorLine could
                // only report an unknown line.
                var xDoc = XDocument.Parse(importParameters.Content, LoadOptions.SetLineInfo);
                if (xDoc.Root == null || xDoc.Root?.Name != TranslationXmlNames.Root)
                {
                    throw new ImportException("Invalid root element in translation file.");
                }

                // If the root has no file element this is null, and it is rejected before any
                // attribute is read.
                XElement fileElement = xDoc.Root.Element(TranslationXmlNames.File);
                if (fileElement == null)
                {
                    throw new ImportException($"Missing tag: <{TranslationXmlNames.File}> at line {GetErrorLine(xDoc.Root)}.");
                }
                ParsedTranslationsImport import = new ParsedTranslationsImport
                {
                    SourceLanguage = ParseAttribute<string>(fileElement, TranslationXmlNames.SourceLanguageAttribute),
                    TargetLanguage = ParseAttribute<string>(fileElement, TranslationXmlNames.TargetLanguageAttribute)
                };

                // A missing attribute already throws inside ParseAttribute, so this check catches
                // attributes that are present but empty, e.g. source-language="".
                if (string.IsNullOrEmpty(import.TargetLanguage) || string.IsNullOrEmpty(import.SourceLanguage))
                {
                    throw new ImportException("Invalid language definition in translation file, both source and target language must be present.");
                }

                ParseBody(fileElement, import, importParameters);
                return import;
            }
            catch (XmlException e)
            {
                throw new ImportException("Invalid input file: " + e.Message);
            }
            catch (FormatException e)
            {
                throw new ImportException("Invalid input file: " + e.Message);
            }
        }

        private void ParseBody(XElement fileElement, ParsedTranslationsImport import, TranslationImportParameters importParameters)
        {
            // With no body element the null-conditional yields null and the file is rejected. A
            // body with no groups gives an empty list, which fails the next check instead.
            List<XElement> groups = fileElement.Element(TranslationXmlNames.Body)?.Elements(TranslationXmlNames.Group).ToList();
            if (groups == null)
            {
                throw new ImportException("Invalid translation file contents: No groups found.");
            }

            // Both sides are lowercased, so the id matches in any case. Groups without an id give
            // null and match neither list; groups with other ids are ignored.
            List<XElement> msgGroups = groups.Where(group => group.Attribute(TranslationXmlNames.IdAttribute)?.Value.ToLower() == TranslationXmlNames.MessageTypesGroup.ToLower()).ToList();
            List<XElement> tipGroups = groups.Where(group => group.Attribute(TranslationXmlNames.IdAttribute)?.Value.ToLower() == TranslationXmlNames.TipsGroup.ToLower()).ToList();
            if (!msgGroups.Any() && !tipGroups.Any())
            {
                throw new ImportException("Invalid translation file contents: No message type or tip groups found.");
            }

            // Rejecting duplicates here is what lets Single() below succeed.
            if (msgGroups.Count > 1 || tipGroups.Count > 1)
            {
                throw new ImportException("Invalid translation file contents: Multiple groups with Id '" + TranslationXmlNames.MessageTypesGroup + "' or '" + TranslationXmlNames.TipsGroup +  "' found.");
            }

            if (msgGroups.Any())
            {
                ParseMessages(msgGroups.Single(), import, importParameters);
            }

            if (tipGroups.Any())
            {
                ParseTips(tipGroups.Single(), import, importParameters);
            }
        }

        private void ParseMessages(XElement group, ParsedTranslationsImport import, TranslationImportParameters importParameters)
        {
            IEnumerable<XElement> messageTypeGroups = group.Elements(TranslationXmlNames.Group);
            foreach (XElement messageTypeGroup in messageTypeGroups)
            {
                string unitId = ParseAttribute<string>(messageTypeGroup, TranslationXmlNames.IdAttribute);
                // The id must be group:subgroup:code with a numeric code; e.g. "A:B:12" gives
                // group A, subgroup B and code 12. "A:B:C:12" fails because no part may contain a
                // colon.
                var match = Regex.Match(unitId, @"^(?<group>[^:]+):(?<subgroup>[^:]+):(?<code>\d+)$");
                if (!match.Success)
                {
                    throw new ImportException("Invalid value for attribute id: <" + unitId + "> at line " + GetErrorLine(messageTypeGroup) + ".");
                }

                string messageGroup = match.Groups["group"].Value;
                string messageSubgroup = match.Groups["subgroup"].Value;
                long messageCode = long.Parse(match.Groups["code"].Value);
                // The id is checked before this skip, so groups that are skipped still need a
                // valid id. ShouldBeTranslated runs first, so a bad translate value throws even
                // when UseAllTranslations is true.
                if (!ShouldBeTranslated(messageTypeGroup) && !importParameters.UseAllTranslations)
                {
                    continue;
                }

                XElement messageType = messageTypeGroup.Element(TranslationXmlNames.MessageType);
                if (messageType == null)
                {
                    throw new ImportException($"Missing tag: <{TranslationXmlNames.MessageType}> at line {GetErrorLine(messageTypeGroup)}.");
                }
                // Missing deactivation texts come back as "" and become null below. Missing
                // activation texts stay "". TargetVersion is null when its element is absent.
                var transUnits = ParseMessageTranslationTexts(messageTypeGroup);
                import.ParsedMessageTexts.Add(new ParsedMessageText
                {
                    MessageGroup = messageGroup,
                    MessageSubgroup = messageSubgroup,
                    MessageCode = messageCode,
                    SourceVersion = ParseElementValue<int>(messageType, TranslationXmlNames.LmfSourceVersion),
                    TargetVersion = ParseOptionalElementValue<int>(messageType, TranslationXmlNames.LmfTargetVersion),
                    TargetActivationText = transUnits.Item1,
                    TargetDeactivationText = string.IsNullOrEmpty(transUnits.Item2) ? null : transUnits.Item2,
                    SourceActivationText = transUnits.Item3,
                    SourceDeactivationText = string.IsNullOrEmpty(transUnits.Item4) ? null : transUnits.Item4
                });
            }
        }

        /// <summary>
        /// Unlike messages, messageTypeGroups are trans-units directly inside the group, and their id must
        /// convert to int.
        /// </summary>
        private void ParseTips(XElement group, ParsedTranslationsImport import, TranslationImportParameters importParameters)
        {
            IEnumerable<XElement> tips = group.Elements(TranslationXmlNames.TranslationUnit);
            foreach (XElement tip in tips)
            {
                // As with messages, the translate attribute is checked before the flag, so a
                // missing or invalid value throws even if all translations are used.
                if (!ShouldBeTranslated(tip) && !importParameters.UseAllTranslations)
                {
                    continue;
                }

                // The id must convert to int, so a message-style id such as "A:B:12" fails here
                // with FormatException.
                int tipId = ParseAttribute<int>(tip, TranslationXmlNames.IdAttribute);
                XElement tipElement = tip.Element(TranslationXmlNames.Tip);
                if (tipElement == null)
                {
                    throw new ImportException($"Missing tag: <{TranslationXmlNames.Tip}> at line {GetErrorLine(tip)}.");
                }
                // The tip type and both texts are required; a missing element throws with the line
                // of the parent element.
                string tipType = ParseElementValue<string>(tipElement, TranslationXmlNames.TipType);
                string sourceText = ParseElementValue<string>(tip, TranslationXmlNames.SourceText);
                string targetText = ParseElementValue<string>(tip, TranslationXmlNames.TargetText); 
                import.ParsedTipTexts.Add(new ParsedTipText
                {
                    TipId = tipId,
                    SourceVersion = ParseElementValue<int>(tipElement, TranslationXmlNames.LmfSourceVersion),
                    TargetVersion = ParseOptionalElementValue<int>(tipElement, TranslationXmlNames.LmfTargetVersion),
                    TipType = tipType,
                    SourceText = sourceText,
                    TargetText = targetText,
                });
            }
        }

        private bool ShouldBeTranslated(XElement element)
        {
            // Only the exact, case-sensitive values "yes" and "no" pass. A missing attribute
            // throws inside ParseAttribute.
            string translate = ParseAttribute<string>(element, TranslationXmlNames.TranslateAttribute);
            switch (translate)
            {
                case "yes":
                    return true;
                case "no":
                    return false;
                default:
                    throw new ImportException("Invalid value for attribute translate: <" + translate + "> at line " + GetErrorLine(element) + ".");
            }
        }

        private (string targetAct, string targetDeAct, string sourceAct, string sourceDeAct) ParseMessageTranslationTexts(XElement group)
        {
            // The unit ids are only checked for their text-type suffix; their group, subgroup and
            // code are not compared with the parent group's id.
            IEnumerable<XElement> transUnits = group.Elements(TranslationXmlNames.TranslationUnit);
            (string targetAct, string targetDeAct, string sourceAct, string sourceDeAct) retVal = ("", "", "", "");
            foreach (XElement transUnit in transUnits)
            {
                string textType = ParseTranslationUnitMessageTextType(transUnit);
                switch (textType)
                {
                    case "activation":
                        retVal.Item1 = ParseElementValue<string>(transUnit, TranslationXmlNames.TargetText);
                        retVal.Item3 = ParseElementValue<string>(transUnit, TranslationXmlNames.SourceText);
                        break;
                    case "deactivation":
                        retVal.Item2 = ParseElementValue<string>(transUnit, TranslationXmlNames.TargetText);
                        retVal.Item4 = ParseElementValue<string>(transUnit, TranslationXmlNames.SourceText);
                        break;
                    default:
                        throw new ImportException("Unexpected message text type: <" + textType + "> at line " + GetErrorLine(transUnit) + ".");
                }
            }

            // If two units have the same text type, the later one overwrites the earlier. E.g. two
            // "activation" units leave the second unit's texts in Item1 and Item3.
            return retVal;
        }

        private string ParseTranslationUnitMessageTextType(XElement transUnit)
        {
            string unitId = ParseAttribute<string>(transUnit, TranslationXmlNames.IdAttribute);
            // For "G:S:5:deactivation" this returns "deactivation"; "G:S:5:Activation" fails
            // because the match is case-sensitive.
            var unitRegEx = new Regex(@"^[^:]+:[^:]+:\d+:(?<textType>activation|deactivation)$");
            var match = unitRegEx.Match(unitId);
            if (!match.Success)
            {
                throw new ImportException("Invalid trans-unit id: <" + unitId + "> at line " + GetErrorLine(transUnit) + ".");
            }

            return match.Groups["textType"].Value;
        }

        /// <summary>
        /// Conversion uses the current culture, and a value that does not convert throws
        /// FormatException, which Parse wraps in ImportException.
        /// </summary>
        private TType ParseAttribute<TType>(XElement element, XName attributeName) where TType : IConvertible
        {
            XAttribute xAttribute = element.Attribute(attributeName);
            if (xAttribute == null)
            {
                throw new ImportException($"Missing attribute: <{attributeName}> at line {GetErrorLine(element)}.");
            }

            // For TType string the attribute text is returned as it stands.
            return (TType) Convert.ChangeType(xAttribute.Value, typeof(TType));
        }

        private TType ParseElementValue<TType>(XElement element, XName elementName) where TType : IConvertible
        {
            XElement xElement = element.Element(elementName);
            if (xElement == null)
            {
                throw new ImportException($"Missing tag: <{elementName}> at line {GetErrorLine(element)}.");
            }

            // Value joins all text inside the element, so an empty element gives "" for a string
            // and a FormatException for an int.
            return (TType)Convert.ChangeType(xElement.Value, typeof(TType));
        }

        private TType? ParseOptionalElementValue<TType>(XElement element, XName elementName) where TType : struct, IConvertible
        {
            XElement xElement = element.Element(elementName);
            // Value is never null for an existing element, so only an absent element gives null.
            // An empty element still goes to Convert and throws for int.
            return xElement?.Value == null ? (TType?) null : (TType) Convert.ChangeType(xElement.Value, typeof(TType));
        }

        private string GetErrorLine(XElement errorElement)
        {
            // XElement implements IXmlLineInfo; it has line info only because Parse loads the
            // document with SetLineInfo.
            var info = (IXmlLineInfo)errorElement;
            if (!info.HasLineInfo())
            {
                // This placeholder is put into the error message in place of a number.
                return "<unkown line-number>";
            }

            return info.LineNumber.ToString();
        }
    }
}
