/*
 * Builds variable objects from the XML text of a varx file and returns them as a list. The public
 * entry point checks the content and the dongle level and stores the variable service and the
 * parsed level in fields. It then picks one of two private parsers by controller type. Both
 * parsers read every Variable element with the shared GetAttribute helper and fill a new Variable
 * before raising its Defined event. Because the level and service live in fields, each parse must
 * go through the entry point so that they are set first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Welvalia.MCom.CommunicationLayer.Impl.Variable;
using Welvalia.MCom.Internal;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.MCom.SpsMonitoring.Variable;

namespace Welvalia.MCom.MComSculi.Impl.Utility
{
    public class VarxFileParser
    {
        private VariableService _variableService;
        /// <summary>
        /// Holds the integer form of the dongle level string; the Uec3 parser uses it as a bit mask
        /// against each variable's WriteLevel.
        /// </summary>
        private int _dongleLevel;

        /// <summary>
        /// Returns null in three cases: the content equals the empty string, the dongle level is
        /// not an integer (for example "abc"), or an exception occurs while parsing, which is
        /// logged. A file with no accepted variables yields an empty list instead. The empty check
        /// runs outside the try, so a null fileContent throws to the caller.
        /// </summary>
        public List<IVariable> ParseVarxFile_donotuse(VariableService variableService, string dongleLevel, string fileContent, ControllerType controllerType)
        {
            int dongleLevelValue;
            if (fileContent.Equals("") || !int.TryParse(dongleLevel, out dongleLevelValue))
            {
                return null;
            }
            _variableService = variableService;
            _dongleLevel = dongleLevelValue;
            try
            {
                // UEC3 and PME controllers use the Master4 parser, and every other controller type
                // uses the Uec3 parser.
                if (controllerType == ControllerType.UEC3 || controllerType == ControllerType.PME)
                {
                    return ParseMaster4String_donotuse(fileContent);
                }
                return ParseUec3String_donotuse(fileContent);
            }
            catch (System.Exception e)
            {
                Logger.GetInstance().Error(this, "Error while parsinf varx file: " + e);
            }
            return null;
        }

        private List<IVariable> ParseMaster4String_donotuse(string fileContent)
        {
            List<IVariable> serviceVariables = new List<IVariable>();
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the file
            // references.
            doc.XmlResolver = null;
            doc.LoadXml(fileContent);
            // The XPath selects every Variable element at any depth, not only the children of the
            // root.
            var varList = doc.SelectNodes(@"//Variable");

            if (varList != null)
            {
                foreach (XmlNode node in varList)
                {
                    if (node.Attributes != null)
                    {
                        string identifier = GetAttribute(node, "Identifier");
                        string address = GetAttribute(node, "Address");
                        string category = GetAttribute(node, "Category");
                        // Category names are matched in any casing and shortened to one letter;
                        // for example, "Input" becomes "I". Any other value is kept as written.
                        if(category.ToUpper().Equals("INITIALIZED")){
                            category = "M";
                        }
                        if(category.ToUpper().Equals("INPUT")){
                            category = "I";
                        }
                        if(category.ToUpper().Equals("OUTPUT")){
                            category = "Q";
                        }
                        if(category.ToUpper().Equals("PERSISTANT")){
                            category = "C";
                        }
                        if(category.ToUpper().Equals("RETAIN")){
                            category = "R";
                        }
                        string writeable = GetAttribute(node,"Writeable"); 
                        string description = "";
                        string matMin = "";
                        string matMax = "";
                        string matDefault = "";
                        string matUnit = "";
                        string matFormat = "";
                        
                        XmlNodeList childList = node.ChildNodes;
                        // If a node has several Description or Single children, the values from
                        // the last one win.
                        foreach (XmlNode childNode in childList)
                        {
                            if (childNode.Name.Equals("Description"))
                            {
                                description = childNode.InnerText;
                            }
                            if (childNode.Name.Equals("Single"))
                            {
                                matMin = GetAttribute(childNode, "RangeMin");
                                matMax = GetAttribute(childNode, "RangeMax");
                                matDefault = GetAttribute(childNode, "DefaultValue");
                                matUnit = GetAttribute(childNode, "Unit");
                                matFormat = GetAttribute(childNode, "Format");
                            }
                        }
                        // Because && binds tighter than ||, a node is accepted in two cases: every
                        // listed field is present and is not "?" or "???", or the node has a
                        // non-empty Description on its own. In the second case, any missing fields
                        // stay as empty strings, including the identifier.
                        if (identifier != ""
                            && address != ""
                            && category != ""
                            && category != "?"
                            && writeable != ""
                            && description != ""
                            && matMin != ""
                            && matMin != "???"
                            && matMax != ""
                            && matMax != "???"
                            && matDefault != ""
                            && matDefault != "???"
                            && matFormat != ""
                            || description != ""
                            )
                        {
                            Welvalia.MCom.CommunicationLayer.Impl.Variable.Variable serviceVariable = new Welvalia.MCom.CommunicationLayer.Impl.Variable.Variable(_variableService, new VariableIdentifier(identifier));
                            serviceVariable.AbsoluteAddress = address;
                            serviceVariable.Category = category;
                            // A Writeable value of "true" in any casing gives state "1"; any other
                            // value, including a missing attribute, gives "0".
                            if (writeable.ToUpper().Equals("TRUE"))
                            {
                                serviceVariable.SetWriteAllowanceState("1");
                            }
                            else
                            {
                                serviceVariable.SetWriteAllowanceState("0");
                            }
                            serviceVariable.MinValue = matMin;
                            serviceVariable.MaxValue = matMax;
                            serviceVariable.BaseDefaultValue = matDefault;
                            serviceVariable.PhysicalUnit = matUnit;
                            serviceVariable.DefaultFormatString = matFormat;
                            // The Defined event is raised only after every property is set, and
                            // the variable is added to the result after that.
                            serviceVariable.FireVariableStateEvent(VariableStateEvent.Defined);
                            serviceVariables.Add(serviceVariable);
                        }
                    }
                }
            }
            return serviceVariables;
        }

        private List<IVariable> ParseUec3String_donotuse(string fileContent)
        {
            List<IVariable> serviceVariables = new List<IVariable>();
            // Collects the identifiers seen so far. An identifier is recorded before the
            // read-level test, so if its first definition is skipped for a low read level, later
            // definitions with the same identifier are skipped too. Nodes without an Identifier
            // all share the empty string, and only the first of them is examined.
            List<string> alreadyParsedIdentifiers = new List<string>();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(fileContent);
            var varList = doc.SelectNodes(@"//Variable");

            if (varList != null)
            {
                foreach (XmlNode node in varList)
                {
                    if (node.Attributes != null)
                    {
                        string identifier = GetAttribute(node, "Identifier");

                        //new file version defines varDefinition of variable multiple times due currentbit
                        //only use first definition
                        if (!alreadyParsedIdentifiers.Contains(identifier))
                        {
                            alreadyParsedIdentifiers.Add(identifier);

                            string address = GetAttribute(node, "Address");
                            string category = GetAttribute(node, "Category");
                            string readLevel = GetAttribute(node, "ReadLevel");
                            string writeLevel = GetAttribute(node, "WriteLevel");
                            string description = "";
                            string rangeMin = "";
                            string rangeMax = "";
                            string defaultValue = "";
                            string unit = "";
                            string format = "";

                            XmlNodeList childList = node.ChildNodes;
                            foreach (XmlNode childNode in childList)
                            {
                                if (childNode.Name.Equals("Description"))
                                {
                                    description = childNode.InnerText;
                                }
                                if (childNode.Name.Equals("Single"))
                                {
                                    rangeMin = GetAttribute(childNode, "RangeMin");
                                    rangeMax = GetAttribute(childNode, "RangeMax");
                                    defaultValue = GetAttribute(childNode, "DefaultValue");
                                    unit = GetAttribute(childNode, "Unit");
                                    format = GetAttribute(childNode, "Format");
                                }
                            }

                            // we are only interested in variables with a readlevel > 1
                            int readlevel;
                            // A missing or non-numeric ReadLevel is handled like a level of 1 or
                            // below, and the variable is skipped. For example, ReadLevel "2" is
                            // kept and "1" is not.
                            if (Int32.TryParse(readLevel, out readlevel) && readlevel > 1)
                            {
                                Welvalia.MCom.CommunicationLayer.Impl.Variable.Variable serviceVariable = new Welvalia.MCom.CommunicationLayer.Impl.Variable.Variable(_variableService, new VariableIdentifier(identifier));
                                serviceVariable.AbsoluteAddress = address;
                                serviceVariable.Category = category;
                                int bitMaskForLevel;
                                // WriteLevel is used as a bit mask. With WriteLevel "6" and a
                                // dongle level of 4, 6 & 4 = 4 gives "W"; with a dongle level of
                                // 1, 6 & 1 = 0 gives "R". A WriteLevel that does not parse gives
                                // "R".
                                if (Int32.TryParse(writeLevel, out bitMaskForLevel))
                                {
                                    serviceVariable.SetWriteAllowanceState((bitMaskForLevel & _dongleLevel) != 0 ? "W" : "R");
                                }
                                else
                                {
                                    serviceVariable.SetWriteAllowanceState("R");
                                }
                                serviceVariable.MinValue = rangeMin;
                                serviceVariable.MaxValue = rangeMax;
                                serviceVariable.BaseDefaultValue = defaultValue;
                                serviceVariable.PhysicalUnit = unit;
                                serviceVariable.DefaultFormatString = format;
                                serviceVariable.FireVariableStateEvent(VariableStateEvent.Defined);
                                serviceVariables.Add(serviceVariable);
                            }
                        }
                    }
                }
            }
            alreadyParsedIdentifiers.Clear();
            return serviceVariables;
        }

        /// <summary>
        /// Returns the attribute's text, or the empty string when the node is null, has no
        /// attributes, lacks the named attribute or holds an empty value, so callers treat "" as
        /// absent.
        /// </summary>
        private string GetAttribute(XmlNode node, string searchString)
        {
            if (node != null && node.Attributes != null)
            {

                XmlNode attributeNode = node.Attributes.GetNamedItem(searchString);
                if (attributeNode != null)
                {
                    string attribute = attributeNode.InnerText;
                    if (!attribute.Equals(""))
                    {
                        return attribute;
                    }
                }
            }
            return "";
        }
    }
}
