/*
 * Builds one communication session for the SCULI client and hands out the wrappers around it. The
 * constructor creates the underlying session and a peer registry, applies settings from a config
 * file and logs the assembly file version. Only then does it create the connection, variable, file
 * and message wrappers. They share that session, and the variable and file wrappers also share the
 * registry. The config step can create a recorder, choose the preferred SPS login type and replace
 * the three monitor-emulation interval defaults read through the properties. Close tears down the
 * wrappers first and then the session and registry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Welvalia.MCom.CommunicationLayer;
using Welvalia.MCom.CommunicationLayer.NETFramework;
using Welvalia.MCom.Internal;
using Welvalia.MCom.Internal.Connection;
using Welvalia.MCom.MComSculi.CommunicationSession;
using Welvalia.MCom.MComSculi.Communication;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Files;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Files;
using Welvalia.MCom.MComSculi.Impl.Messages;
using Welvalia.MCom.MComSculi.Impl.Variable;
using Welvalia.MCom.MComSculi.Messages;
using Welvalia.MCom.MComSculi.Variable;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.MCom.Streaming;

namespace Welvalia.MCom.MComSculi.Impl.CommunicationSession
{
    [Guid("17422C7A-5A35-4589-918A-A21C641D959A")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class MComSculiCommunicationSession : IMComSculiCommunicationSession
    {
        private readonly ICommunicationSession _communicationSession;
        private PeerRegistry _peerRegistry;
        private readonly SculiSpsConnectionProviderWrapper _connectionProviderWrapper;
        private readonly SculiVariableProviderWrapper _variableProviderWrapper;
        private readonly SculiFileProviderWrapper _fileProviderWrapper;
        private readonly ISculiMessageProviderWrapper _messageProviderWrapper;

        /// <summary>
        /// These defaults are kept when the config file is missing or has no matching entry. Only
        /// ConfigureFromConfig can overwrite them, and there is no setter afterwards.
        /// </summary>
        private int _monitorEmulationEnqAckIntervalEthernet = 4000;
        private int _monitorEmulationEnqAckIntervalSerial = 20000;
        private int _monitorEmulationEnqAckIntervalLidat = 30000;

        public void ActivateTransparentChannel()
        {
            // Both wrappers are switched, the variable wrapper first.
            _variableProviderWrapper.ActivateTransparentChannel();
            _connectionProviderWrapper.ActivateTransparentChannel();
        }

        public int MonitorEmulationEnqAckIntervalEthernet
        {
            get { return _monitorEmulationEnqAckIntervalEthernet; }
        }

        public int MonitorEmulationEnqAckIntervalSerial
        {
            get { return _monitorEmulationEnqAckIntervalSerial; }
        }

        public int MonitorEmulationEnqAckIntervalLidat
        {
            get { return _monitorEmulationEnqAckIntervalLidat; }
        }


        public MComSculiCommunicationSession()
        {
            _communicationSession = new MComApplication().CreateCommunicationSession();
            _peerRegistry = new PeerRegistry();

            // This runs after _communicationSession is created, because it calls CreateRecorder
            // and sets the preferred login type on that session. It runs before any wrapper is
            // constructed.
            ConfigureFromConfig();

            Assembly TheAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo TheVersionInfo = FileVersionInfo.GetVersionInfo(TheAssembly.Location);
            string TheVersion = TheVersionInfo.FileVersion;
            Logger.GetInstance().Info(this, "MComSculi Assembly:" + TheVersion);

            _connectionProviderWrapper = new SculiSpsConnectionProviderWrapper(this, _communicationSession);
            _variableProviderWrapper = new SculiVariableProviderWrapper(_communicationSession, _peerRegistry);
            _fileProviderWrapper = new SculiFileProviderWrapper(_communicationSession, this, _peerRegistry);
            _messageProviderWrapper = new SculiMessageProviderWrapper(_communicationSession, "english");
        }

        private void ConfigureFromConfig()
        {
            try
            {
                // The path is built from the process's current directory, not the assembly
                // location. The file is found only when the working directory has a Lib folder
                // that contains it.
                string ConfigFile = Path.Combine(Environment.CurrentDirectory, "Lib", "Welvalia.MCom.MComSculi.dll.config");

                if (File.Exists(ConfigFile))
                {
                    bool AppSettingsFound = false;

                    FileStream fs = new FileStream(ConfigFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    XmlTextReader reader = new XmlTextReader(fs);
                    // DTDs are refused. A file that contains one makes Read throw, and the catch
                    // at the end shows the message.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "appSettings")
                            {
                                // The flag is never reset, so every add element after the first
                                // appSettings start tag is examined, whether or not it lies inside
                                // that section.
                                AppSettingsFound = true;
                            }

                            if (AppSettingsFound && reader.Name.CompareTo("add") == 0)
                            {
                                string sAttribute;
                                // Each add element is tested against every key in turn. At most
                                // one key can match, because GetAttributes compares only the first
                                // attribute's value.
                                if (GetAttributes(reader, "CreateRecorder", out sAttribute))
                                {
                                    // The comparison ignores case, so "True" and "TRUE" also turn
                                    // recording on. Any other value leaves it off.
                                    if (sAttribute.ToLower().Equals("true"))
                                    {
                                        string logPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Sculi\\Logs";

                                        if (!Directory.Exists(logPath))
                                        {
                                            Directory.CreateDirectory(logPath);
                                        }
                                        string recordFile = Path.Combine(logPath, "SculiMcomSpsConnection.xml");

                                        // An existing record file is deleted first. If the delete
                                        // fails, the loop moves to a numbered name. For example,
                                        // with the base file locked, IndexCounter becomes 1 and
                                        // SculiMcomSpsConnection1.xml is deleted; File.Delete does
                                        // not throw when the file is absent. That numbered name is
                                        // then passed to the recorder.
                                        if (File.Exists(recordFile))
                                        {
                                            bool Retry = true;
                                            int IndexCounter = 0;

                                            while (Retry)
                                            {
                                                try
                                                {
                                                    if (IndexCounter > 0)
                                                    {
                                                        recordFile = string.Format(Path.Combine(logPath, "SculiMcomSpsConnection{0}.xml"), IndexCounter);
                                                        File.Delete(recordFile);
                                                    }
                                                    else
                                                    {
                                                        File.Delete(recordFile);
                                                    }
                                                    Retry = false;
                                                }
                                                catch (Exception)
                                                {
                                                    Retry = true;
                                                    IndexCounter++;
                                                }
                                            }
                                        }
                                        _communicationSession.CreateRecorder(recordFile);
                                    }
                                }

                                if (GetAttributes(reader, "LoginMode", out sAttribute))
                                {
                                    // Both sides are upper-cased, so "li" or "Li" select the OPC
                                    // monitoring login and "ls" selects the LIDAT login. Any other
                                    // value leaves the preferred type as it was.
                                    if (sAttribute.ToUpper().Equals("LI".ToUpper()))
                                    {
                                        _communicationSession.GetConnectionService().PreferredSpsLoginType = SpsLoginType.LoginOpcMonitoring;
                                    }
                                    if (sAttribute.ToUpper().Equals("LS".ToUpper()))
                                    {
                                        _communicationSession.GetConnectionService().PreferredSpsLoginType = SpsLoginType.LoginLidat;
                                    }
                                }

                                if (GetAttributes(reader, "MonitorEmulation.EnqAckIntervalEthernet", out sAttribute))
                                {
                                    // int.Parse throws on text that is not an integer. The catch
                                    // then shows the message, and the rest of the file is not
                                    // read, so later settings keep their defaults.
                                    _monitorEmulationEnqAckIntervalEthernet = int.Parse(sAttribute);
                                }
                                if (GetAttributes(reader, "MonitorEmulation.EnqAckIntervalSerial", out sAttribute))
                                {
                                    _monitorEmulationEnqAckIntervalSerial = int.Parse(sAttribute);
                                }
                                if (GetAttributes(reader, "MonitorEmulation.EnqAckIntervalLidat", out sAttribute))
                                {
                                    _monitorEmulationEnqAckIntervalLidat = int.Parse(sAttribute);
                                }
                            }
                        }
                    }
                    fs.Close();
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure while reading the config is shown to the user in a message box
                // instead of failing the constructor.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Matches by position, not by attribute name. The element must have exactly two
        /// attributes, the first holding the key and the second the value, as in &lt;add
        /// key="LoginMode" value="LS"/&gt;. An element with one or three attributes never matches,
        /// and value is then set to an empty string.
        /// </summary>
        private bool GetAttributes(XmlTextReader reader, string keyValue, out string value)
        {
            if (reader.AttributeCount == 2)
            {
                if (reader.GetAttribute(0).CompareTo(keyValue) == 0)
                {
                    value = reader.GetAttribute(1);
                    return true;
                }
            }
            value = "";
            return false;
        }

        public ISculiSpsMonitoringConnectionProviderWrapper GetConnectionProvider()
        {
            return _connectionProviderWrapper;
        }

        public ISculiVariableProviderWrapper GetVariableProvider()
        {
            return _variableProviderWrapper;
        }

        public ISculiFileProviderWrapper GetFileProvider()
        {
            return _fileProviderWrapper;
        }

        public ISculiMessageProviderWrapper GetMessageProvider()
        {
            return _messageProviderWrapper;
        }

        public ISculiConnectionScanner GetConnectionScanner()
        {
            // A new scanner is made on each call, so each has its own stop flag and listeners, and
            // stopping one does not stop another.
            return new SculiConnectionScanner();
        }

        public void SetMessageProviderLanguage(string language)
        {
            // Only the language is changed; the wrapper was created with "english".
            _messageProviderWrapper.NativeLanguage = language;
        }

        public void StopWatchdog()
        {
            _connectionProviderWrapper.StopWatchdog();
        }

        public ISocket Socket
        {
            get { return _connectionProviderWrapper.Socket; }
        }

        public void Close()
        {
            // Teardown order is file provider, connection, session, then registry. An exception in
            // any step skips the remaining steps and is only logged, so a repeated Close does not
            // throw.
            try
            {
                _fileProviderWrapper.Close();
                _connectionProviderWrapper.Disconnect();
                _communicationSession.Close();
                _peerRegistry.Close();
            }
            catch (Exception)
            {
                // maybe another task has already cleaned up this session...
                Logger.GetInstance().Info(this, "Another task has already cleaned up this session");
            }
        }
    }
}
