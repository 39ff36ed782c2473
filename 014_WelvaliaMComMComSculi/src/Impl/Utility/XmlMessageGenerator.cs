using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Welvalia.MCom.Internal;
using Welvalia.MCom.MessageProvider;

namespace Welvalia.MCom.MComSculi.Impl.Utility
{
    /// <summary>
    /// We have to transform a string we get back from replicated UEC3 
    /// code into a XML doc that corresponds to ADs message stack
    /// 
    ///        New file syntax:
    ///        1. Row: S C + , , StackCounter , MessageVersion , levels end with '+'
    ///        2. Row: O T I + , , , , , , , , originname end with '+'
    ///        3. Row: P C + , name , level , name, level level is always digit, names may differ
    ///        4. Row: M C END + , , , ...
    ///        5. Row: E C NP + , , SYN END + , , , different timestamp is possible here
    ///        column 1-5 corresponds to row 1, column 6-9 corresponds to row 3
    ///        
    ///        All other rows: 
    ///        StackEntryIndex
    ///        ShortTextIndex
    ///        Originname/Message-Opcode  (see spezifikation doc, or similar to old varx files)
    ///        ArgT      (=message)
    ///        Priority
    ///        Time (seconds since 1970)
    ///        FillingLevel
    ///        Active/Deactive
    ///        FirstSinceStartUp
    ///        SrvAcknowledged
    ///        UsrAcknowledged
    ///        ArgD      (= additional_infos
    /// </summary>
    internal class XmlMessageGenerator
    {
        /// <summary>
        /// Holds the value written as the origin ID. It is incremented after each origin, so
        /// successive documents from one instance get 1, 2, 3 and so on.
        /// </summary>
        private int _originPrimaryKey = 1;
        /// <summary>
        /// Maps each priority level to its name; it is filled from the priority row and looked up
        /// for each message's numeric priority.
        /// </summary>
        private Dictionary<int,string> _priorityList = new Dictionary<int,string>();
        private string _isoLanguage;

        internal string ParseUec3Messages(string content, string isoLanguage)
        {
            if (content.Equals(""))
            {
                Logger.GetInstance().Error(this, "Error retrieving message string from UEC3. Content must not contain an empty string.");
                throw new System.Exception("Error retrieving message string from UEC3. Content must not contain an empty string.");
            }
            string[] contentArray = content.Split('\n');
            _isoLanguage = isoLanguage;
            XmlDocument doc = new XmlDocument();
            CreateXmlHeader(doc);

            XmlElement rootNode = CreateXmlRootNode(doc);
            CreateOrigins(doc, rootNode, contentArray[1]);
            CreatePriorities(doc, rootNode, contentArray[2]);
            CreateMessages(doc, rootNode, contentArray);
            using (StringWriter outStr = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(outStr))
                {
                    doc.WriteTo(xmlWriter);
                    // Flushing before reading the builder makes sure any output the writer has
                    // buffered is in the returned string.
                    xmlWriter.Flush();
                    return outStr.GetStringBuilder().ToString();
                }
            }
        }

        private void CreateMessages(XmlDocument doc, XmlElement rootNode, string[] contentArray)
        {
            if (contentArray.Count() > 3)
            {
                XmlElement messagesNode = doc.CreateElement("Messages");
                rootNode.AppendChild(messagesNode);

                // Messages start at index 3, and the last two elements of the split are never
                // read; for example, ten lines yield messages from indices 3 through 7.
                for (int messageIndex = 3; messageIndex < contentArray.Count() - 2; messageIndex++)
                {
                    XmlElement messageNode = null;
                    try
                    {
                        // Fields are separated by ';' in this order: 0 stack entry index, 1 code,
                        // 2 grouping element name, 3 grouping text, 4 priority level, 5 Unix time,
                        // 6 text, 7 active flag, 8 to 10 startup and acknowledgement flags, 11
                        // optional additional info.
                        string[] messageLine = contentArray[messageIndex].Split(';');
                        string argD = "";
                        // A twelfth field that is only "\r" is the remainder of a CRLF line ending
                        // and counts as no additional info.
                        if (messageLine.Length > 11 && messageLine[11] != "\r")
                        {
                            argD = messageLine[11];
                        }
                        messageNode = doc.CreateElement("Message");
                        // A "0" in field 7 means the message is deactivated. For fields 8 to 10,
                        // "0" is false and any other value is true.
                        messageNode.SetAttribute("Deactive", messageLine[7] == "0" ? "true" : "false");
                        messageNode.SetAttribute("FirstSinceStartup", messageLine[8] == "0" ? "false" : "true");
                        messageNode.SetAttribute("ServiceAcknowledged", messageLine[9] == "0" ? "false" : "true");
                        messageNode.SetAttribute("UserAcknowledged", messageLine[10] == "0" ? "false" : "true");
                        messagesNode.AppendChild(messageNode);

                        CreateNodeAndAppend(doc, messageNode, "Code", messageLine[1]);

                        XmlElement additionalInfosNode;
                        // An AdditionalInfos element is always present, but it holds an
                        // AdditionalInfo only when field 11 had content.
                        if (argD != "")
                        {
                            additionalInfosNode = doc.CreateElement("AdditionalInfos");
                            CreateNodeAndAppend(doc, additionalInfosNode, "AdditionalInfo", argD);
                            messageNode.AppendChild(additionalInfosNode);
                        }
                        else
                        {
                            additionalInfosNode = doc.CreateElement("AdditionalInfos");
                            messageNode.AppendChild(additionalInfosNode);
                        }

                        XmlElement timeStampNode = doc.CreateElement("TimeStamp");
                        CreateNodeAndAppend(doc, timeStampNode, "AbsoluteTime", MessageProvider.Utility.ConvertUnixTimeToDateTime(messageLine[5]));
                        messageNode.AppendChild(timeStampNode);

                        XmlElement groupingNode = doc.CreateElement("Grouping");
                        // Field 2 becomes an element name, so a value that is not a valid XML name
                        // throws and the catch below drops the message.
                        CreateNodeAndAppend(doc, groupingNode, messageLine[2], messageLine[3]);
                        messageNode.AppendChild(groupingNode);
                        
                        int priority;

                        // A Priority element is written only when field 4 is an integer found in
                        // the priority map; otherwise the message gets none.
                        if (Int32.TryParse(messageLine[4], out priority))
                        {
                            string priorityName;
                            if (_priorityList.TryGetValue(priority, out priorityName ))
                            {
                                CreateNodeAndAppend(doc, messageNode, "Priority", priorityName);
                            }
                        }
                        CreateNodeAndAppend(doc, messageNode, "StackEntryIndex", messageLine[0]);
                        
                        XmlElement textNode = CreateNodeAndAppend(doc, messageNode, "Text", messageLine[6]);
                        textNode.SetAttribute("Language", _isoLanguage);
                    }
                    catch (System.Exception)
                    {
                        // A line with too few fields throws. If its Message was already appended,
                        // it is removed again; if the failure came before the append, the node is
                        // simply discarded. The other messages are kept.
                        if (messageNode != null)
                        {
                            //removeFromList if something comes wrong
                            XmlNodeList childNodes = messagesNode.ChildNodes;
                            for (int i = 0; i < childNodes.Count; i++)
                            {
                                if (childNodes[i] == messageNode)
                                {
                                    messagesNode.RemoveChild(messageNode);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void CreatePriorities(XmlDocument doc, XmlElement rootNode, string priorityContent)
        {
            XmlElement prioritiesNode = CreateNodeAndAppend(doc, rootNode, "Priorities");
            string[] priorityArray = priorityContent.Split(';');
            // Fields are read from the end in pairs, level before name, and the last element is
            // skipped. For example, "X;1;Warn;2;Alarm;" splits into six elements, so the first
            // pair is indices 3 and 4 (level 2, Alarm), the next is 1 and 2 (level 1, Warn), and
            // the loop stops at 0.
            int priorityIndex = priorityArray.Count() - 2;

            while (priorityIndex > 0)
            {
                // A Priority element is added even when the level does not parse; it then stays
                // empty and no map entry is made.
                XmlElement pNode = CreateNodeAndAppend(doc, prioritiesNode, "Priority");
                int levelWithoutQuotes;
                // The loop stops before index 0, so the level index never goes below 0.
                if (Int32.TryParse(priorityArray[priorityIndex - 1], out levelWithoutQuotes))
                {
                    // Dictionary.Add throws ArgumentException for a level already in the map,
                    // which is not cleared between calls on this instance.
                    _priorityList.Add(levelWithoutQuotes, priorityArray[priorityIndex]);
                    CreateNodeAndAppend(doc, pNode, "PriorityName", priorityArray[priorityIndex]);
                    CreateNodeAndAppend(doc, pNode, "Level", priorityArray[priorityIndex - 1]);
                }
                priorityIndex = priorityIndex - 2;
            }
        }

        private void CreateOrigins(XmlDocument doc, XmlElement rootNode, string originContent)
        {
            XmlElement originsNode = CreateNodeAndAppend(doc, rootNode, "Origins");
            XmlElement originNode = CreateNodeAndAppend(doc, originsNode, "Origin");
            // The origin row needs at least seven ';'-separated fields; index 2 is not used.
            string[] orginArray = originContent.Split(';');
            
            // TimeStamp holds the literal text "dd/mm/yy" rather than a time.
            CreateNodeAndAppend(doc, originNode, "TimeStamp", "dd/mm/yy");
            CreateNodeAndAppend(doc, originNode, "OriginDescription", orginArray[1]);
            XmlElement moduleNode = CreateNodeAndAppend(doc, originNode, "Module");
            CreateNodeAndAppend(doc, moduleNode, "IdentificationNumber", orginArray[3]);
            CreateNodeAndAppend(doc, moduleNode,"IdentificationIndex",orginArray[4]);
            CreateNodeAndAppend(doc, moduleNode,"SerialNumber",orginArray[5]);
            XmlElement machineNode = CreateNodeAndAppend(doc, originNode, "Machine");
            CreateNodeAndAppend(doc,machineNode,"MachineSerialNumber",orginArray[6]);
            // The Liuid value is a fixed literal, the same in every document.
            CreateNodeAndAppend(doc, machineNode, "Liuid", "PME1.ID2:FoundationEquipment:Welvalia:RotaryDrillingRig:LB 44:44.04:100002:PME1 MASTER:MCC01:300501677:4.414:10577592:006");
            CreateNodeAndAppend(doc, originNode, "ID", _originPrimaryKey.ToString());
            _originPrimaryKey++;
        }

        private XmlElement CreateNodeAndAppend(XmlDocument doc, XmlElement parentNode, string nodeName)
        {
            XmlElement childNode = doc.CreateElement(nodeName);
            parentNode.AppendChild(childNode);
            return childNode;
        }

        private XmlElement CreateNodeAndAppend(XmlDocument doc, XmlElement parentNode, string nodeName, string content)
        {
            XmlElement childNode = doc.CreateElement(nodeName);
            childNode.InnerText = content;
            parentNode.AppendChild(childNode);
            return childNode;
        }

        private XmlElement CreateXmlRootNode(XmlDocument doc)
        {
            XmlElement rootNode = doc.CreateElement("MessageStack");
            rootNode.SetAttribute("Version", "2");
            rootNode.SetAttribute("xmlns:xsi", @"http://www.w3.org/2001/XMLSchema-instance");
            rootNode.SetAttribute("xsi:noNamespaceSchemaLocation", @"MessageStack.xsd");
            doc.AppendChild(rootNode);
            return rootNode;
        }

        private void CreateXmlHeader(XmlDocument doc)
        {
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            // DocumentElement is still null here, so InsertBefore with a null reference node
            // appends the declaration as the document's first child, ahead of the root added next.
            XmlElement root = doc.DocumentElement;
            doc.InsertBefore(xmldecl, root);
        }
    }
}
