// Stand-in for the MCom core library's message provider (Welvalia.MCom.MessageProvider): reads the
// message stack of the simulated controller and hands it on as XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Welvalia.MCom.CommunicationLayer.Impl.Connection;
using Welvalia.MCom.Internal;
using Welvalia.MCom.Simulation;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.MCom.SpsMonitoring.Files;

namespace Welvalia.MCom.MessageProvider
{
    public enum AgentProceeding
    {
        SyncronousMessageListing,
        AsyncronousMessageListing
    }

    public class MessageEventArgs : EventArgs
    {
        public MComRuntimeError Error { get; set; }
        public bool IsFinished { get; set; }
        public int LowerIndex { get; set; }
        public int UpperIndex { get; set; }
        public string MessagesAsString { get; set; }
        public string AllMessages { get; set; }
    }

    public delegate void MessageEventHandler(object sender, MessageEventArgs args);

    public static class Utility
    {
        /// <summary>Seconds since 1970 (UTC) as an ISO time stamp.</summary>
        public static string ConvertUnixTimeToDateTime(string unixTime)
        {
            double seconds;
            if (!double.TryParse(unixTime, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                return "";
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Reads the controller's message stack: all at once, or in packets as events.</summary>
    public class MessageAgent
    {
        private const int PacketSize = 2;
        private readonly ICommunicationSession _session;
        private readonly string _isoLanguage;
        private CancellationTokenSource _cancellation;
        private readonly HashSet<int> _reported = new HashSet<int>();

        public MessageAgent(ICommunicationSession session, string nativeLanguage, string isoLanguage)
        {
            _session = session;
            _isoLanguage = string.IsNullOrEmpty(isoLanguage) ? "en" : isoLanguage;
        }

        public event MessageEventHandler OnNewMessageEvent;

        public AgentProceeding AgentProceeding { get; set; }

        public FileOperationEventHandler FileDownloadProgressDelegate { get; set; }

        private ControllerLink Link
        {
            get { return ((ConnectionService)_session.GetConnectionService()).Link; }
        }

        private class StackEntry
        {
            public int Index;
            public string Code;
            public DateTime Time;
            public string Text;
        }

        private List<StackEntry> ReadStack()
        {
            return Link.Request("MESSAGES").Where(s => s.Length > 0).Select(s =>
            {
                var f = s.Split('|');
                return new StackEntry
                {
                    Index = int.Parse(f[0], CultureInfo.InvariantCulture),
                    Code = f[1],
                    Time = DateTime.Parse(f[2], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                    Text = ControllerLink.FromB64(f[3])
                };
            }).ToList();
        }

        private string ToXml(IEnumerable<StackEntry> entries)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("Messages");
            doc.AppendChild(root);
            foreach (var entry in entries)
            {
                var message = doc.CreateElement("Message");
                message.SetAttribute("UserAcknowledged", "false");
                root.AppendChild(message);
                Append(doc, message, "Code", entry.Code);
                var timeStamp = doc.CreateElement("TimeStamp");
                Append(doc, timeStamp, "AbsoluteTime", entry.Time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
                message.AppendChild(timeStamp);
                Append(doc, message, "StackEntryIndex", entry.Index.ToString(CultureInfo.InvariantCulture));
                Append(doc, message, "Text", entry.Text).SetAttribute("Language", _isoLanguage);
            }
            return doc.OuterXml;
        }

        private static XmlElement Append(XmlDocument doc, XmlElement parent, string name, string text)
        {
            var element = doc.CreateElement(name);
            element.InnerText = text;
            parent.AppendChild(element);
            return element;
        }

        /// <summary>All messages now on the stack, as XML.</summary>
        public string GetCurrentMessages()
        {
            var entries = ReadStack();
            foreach (var entry in entries)
                _reported.Add(entry.Index);
            return ToXml(entries);
        }

        /// <summary>The messages that arrived since the last read, as XML.</summary>
        public string GetNewMessages()
        {
            var entries = ReadStack().Where(e => !_reported.Contains(e.Index)).ToList();
            foreach (var entry in entries)
                _reported.Add(entry.Index);
            return ToXml(entries);
        }

        /// <summary>Starts reading the history: one event per packet, then one with IsFinished.</summary>
        public void Trigger()
        {
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            Task.Run(() =>
            {
                try
                {
                    var entries = ReadStack();
                    for (int i = 0; i < entries.Count && !token.IsCancellationRequested; i += PacketSize)
                    {
                        var packet = entries.Skip(i).Take(PacketSize).ToList();
                        foreach (var entry in packet)
                            _reported.Add(entry.Index);
                        Raise(new MessageEventArgs { LowerIndex = packet.First().Index, UpperIndex = packet.Last().Index, MessagesAsString = ToXml(packet) });
                    }
                    if (!token.IsCancellationRequested)
                        Raise(new MessageEventArgs { IsFinished = true, AllMessages = ToXml(entries) });
                }
                catch (MComException e)
                {
                    Raise(new MessageEventArgs { Error = e.RuntimeError });
                }
            }, token);
        }

        /// <summary>
        /// UEC3: the service card writes its message list into a file that is then downloaded;
        /// the result comes as one event with IsFinished and all messages.
        /// </summary>
        public void AsyncRetrieveServiceCardMessagesUec3()
        {
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            Task.Run(() =>
            {
                try
                {
                    var entries = ReadStack();
                    string xml = ToXml(entries);
                    uint size = (uint)System.Text.Encoding.UTF8.GetByteCount(xml);
                    FileDownloadProgressDelegate?.Invoke("UEC3FileSytem\\messages.xml", size, FileOperationState.Started, 0);
                    FileDownloadProgressDelegate?.Invoke("UEC3FileSytem\\messages.xml", size, FileOperationState.Finished, size);
                    if (!token.IsCancellationRequested)
                        Raise(new MessageEventArgs { IsFinished = true, LowerIndex = entries.Count > 0 ? entries.First().Index : 0, UpperIndex = entries.Count > 0 ? entries.Last().Index : 0, AllMessages = xml });
                }
                catch (MComException e)
                {
                    Raise(new MessageEventArgs { Error = e.RuntimeError });
                }
            }, token);
        }

        private void Raise(MessageEventArgs args)
        {
            try
            {
                OnNewMessageEvent?.Invoke(this, args);
            }
            catch (Exception e)
            {
                Logger.GetInstance().Warning(this, "Message event handler failed: " + e.Message);
            }
        }

        public void Stop()
        {
            if (_cancellation != null)
                _cancellation.Cancel();
        }
    }
}
