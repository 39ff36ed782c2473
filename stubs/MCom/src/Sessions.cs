// Stand-in for the MCom core library: the application object, communication and monitoring
// sessions and their connection, communication, action and web data services
// (Welvalia.MCom.SpsMonitoring, Welvalia.MCom.CommunicationLayer.*). Only the members 014 calls;
// the work is done against the simulated controller (Simulation.SimulatedController).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.MCom.CommunicationLayer;
using Welvalia.MCom.CommunicationLayer.Impl.Connection;
using Welvalia.MCom.Connection;
using Welvalia.MCom.ConnectionLayer.Internal.LidatConnection;
using Welvalia.MCom.ConnectionLayer.Util;
using Welvalia.MCom.Internal;
using Welvalia.MCom.Internal.Connection;
using Welvalia.MCom.Simulation;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.MCom.SpsMonitoring.Variable;
using Welvalia.MCom.Streaming;
using Welvalia.MCom.Webservice;

namespace Welvalia.MCom
{
    /// <summary>Platform services the library runs on; set once by the host.</summary>
    public abstract class PlatformDependencies
    {
        public static PlatformDependencies Instance { get; private set; }

        public static void SetInstance(PlatformDependencies instance)
        {
            Instance = instance;
        }
    }

    public static class ConstantsSCULi
    {
        public const byte Cr = 0x0D;
        public const byte Lf = 0x0A;
        public const byte Esc = 0x1B;
    }

    /// <summary>Types of the values a controller variable holds.</summary>
    public enum ParameterType
    {
        Bool,
        Int,
        Line,
        Block,
        LInt,
        ULInt,
        Float,
        Double,
        DateTime,
        Date,
        Time,
        DateTimeString,
        String,
        Record
    }

    /// <summary>Runs a continuation on a task and hands it the parameters followed by the task's result.</summary>
    public static class AsyncThen
    {
        public static Task<TOut> Then<TIn, TOut>(this Task<TIn> task, Func<object[], Task<TOut>> next, object[] parameters = null)
        {
            return task.ContinueWith(t =>
            {
                var all = new List<object>(parameters ?? new object[0]) { t.Result };
                return next(all.ToArray());
            }).Unwrap();
        }
    }
}

namespace Welvalia.MCom.CommunicationLayer.NETFramework
{
    public class DotNetFrameworkPlatformDependencies : PlatformDependencies
    {
    }
}

namespace Welvalia.MCom.SpsMonitoring
{
    public enum ControllerType
    {
        Generic,
        MC4,
        MC5,
        UEC3,
        Master,
        Uec1,
        Uec2,
        Light,
        PME
    }

    public enum AccessCodeCalculationType
    {
        None,
        Master4,
        Master5
    }

    public enum SpsLoginType
    {
        LoginSps,
        LoginOpcMonitoring,
        LoginLidat
    }

    public interface IMComApplication
    {
        ICommunicationSession CreateCommunicationSession();
        ISpsMonitoringSession CreateSpsMonitoringSession();
        IMonitorEmulationSession CreateMonitorEmulationSession(ISocket socket);
    }

    /// <summary>A session that monitors a controller: connection and variables.</summary>
    public interface ISpsMonitoringSession
    {
        IConnectionService GetConnectionService();
        IVariableService GetVariableService();
        bool IsConnected { get; }
        void Close();
    }

    /// <summary>A full session: connection, communication, variables, files, actions and web data.</summary>
    public interface ICommunicationSession : ISpsMonitoringSession
    {
        ICommunicationService GetCommunicationService();
        IFileService GetFileService();
        IActionService GetActionService();
        IWebDataService GetDataService();
        void CreateRecorder(string recordFile);
    }

    public interface ILiuidProvider
    {
        string ControllerSubClass { get; }
    }

    public interface IConnectionService
    {
        event ConnectionStateChangedEventHandler ConnectionStateChangedEvent;
        ConnectionConfiguration GetConfiguration();
        SpsLoginType PreferredSpsLoginType { get; set; }
        void SetAccessCodeCalculationType(AccessCodeCalculationType calculationType);
        ISocket GetSocket { get; }
        void PrepareConnectEthernet(string ip, int port, bool reconnect, string pathToLicenseFile, IUserCertificate userCertificate, string password);
        void PrepareConnectSerial(int baudrate, int port, bool reconnect, string pathToLicenseFile, IUserCertificate userCertificate, string password);
        Task<int> ConnectEthernetAsync(string ip, int port);
        void Baudrate(int baudrate, bool writeToController);
        ControllerType ControllerType { get; }
        bool IsMaster5 { get; }
        string Liuid { get; }
        bool LiuidChanged { get; }
        ILiuidProvider LiuidProvider { get; }
        bool IsConnected { get; }
        Task<string> RetrieveSystemCodeAsync();
        Task<int> WriteAccessCodeAsync(string accessCode);
        Task<int> SetAccessLevel();
        Task<int> WriteConfigureCommandSetBaudrateAsync(string baudrate);
        string ControllerInterface();
        int ControllerPort();
        string PromptType { get; }
        WebserverInfo WebserverInfo { get; }
    }

    public interface ICommunicationService
    {
        ConnectionConfiguration Configuration { get; }
        void SetControllerType(ControllerType controllerType);
        ControllerType ControllerType { get; }
        bool IsConnected { get; }
        Task<int> ConnectSerialAsync(int port, int baudrate);
        Task<int> ConnectTeleserviceAsync(string shortLiuid, CancellationToken token, X509Certificate2 certificate, string eTokenPassword, string pathToLicenseFile);
        Task<IEnumerable<ILidatDevice>> RetrieveLidatMachines(string machineFilter, CancellationToken token, string password);
        Task<IEnumerable<ILidatDevice>> RetrieveLidatModems(string modemFilter, CancellationToken token, string password);
    }

    /// <summary>Runs commands on the controller's command line.</summary>
    public interface IActionService
    {
        Task<int> WriteActionAsync(string command, bool waitForAnswer);
        Task<string> RetrieveSystemInfoAsync();
    }

    public interface ILidatConnection
    {
        event ConnectionStateChangedEventHandler LidatConnectionStateChangedEvent;
        event ConnectionDataEventHandler DiagnosticDataReceivedEvent;
        event ConnectionDataEventHandler DiagnosticDataSentEvent;
        void Disconnect();
    }

    /// <summary>
    /// Keeps a prepared connection up: connects when triggered and again after the connection
    /// was lost, every interval milliseconds, until stopped.
    /// </summary>
    public class ReconnectAgent
    {
        private readonly ConnectionService _connectionService;
        private readonly int _intervalMilliseconds;
        private Thread _thread;
        private volatile bool _stopped;

        public ReconnectAgent(ICommunicationSession communicationSession, int intervalMilliseconds)
        {
            _connectionService = (ConnectionService)communicationSession.GetConnectionService();
            _intervalMilliseconds = intervalMilliseconds;
        }

        public void Trigger()
        {
            _stopped = false;
            if (_thread != null && _thread.IsAlive)
                return;
            _thread = new Thread(Run) { IsBackground = true, Name = "ReconnectAgent" };
            _thread.Start();
        }

        private void Run()
        {
            while (!_stopped)
            {
                if (!_connectionService.IsConnected)
                {
                    try
                    {
                        _connectionService.ConnectPrepared();
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().Info(this, "Connect failed, retrying: " + e.Message);
                    }
                }
                Thread.Sleep(_intervalMilliseconds);
            }
        }

        /// <summary>Stops reconnecting; an open connection stays open.</summary>
        public void Stop()
        {
            _stopped = true;
        }
    }
}

namespace Welvalia.MCom.Webservice
{
    public enum WebserverType
    {
        None,
        Webservice,
        SgWebservice
    }

    /// <summary>The web server a controller offers, if any.</summary>
    public class WebserverInfo
    {
        public WebserverType Type { get; set; }
    }

    public interface IWebDataService
    {
        Task<string> RetrieveScottiAsync(string storeFolder);
        Task<List<string>> RetrieveWizardsAsync(string storeFolder);
    }
}

namespace Welvalia.MCom.CommunicationLayer
{
    using Welvalia.MCom.SpsMonitoring;

    public class MComApplication : IMComApplication
    {
        public MComApplication() : this("")
        {
        }

        public MComApplication(string applicationName)
        {
        }

        public ICommunicationSession CreateCommunicationSession()
        {
            return new Impl.CommunicationSession();
        }

        public ISpsMonitoringSession CreateSpsMonitoringSession()
        {
            return new Impl.CommunicationSession();
        }

        public IMonitorEmulationSession CreateMonitorEmulationSession(ISocket socket)
        {
            return new Impl.Streaming.MonitorEmulationSession(socket);
        }
    }

    /// <summary>Timeouts and switches of a connection.</summary>
    public class ConnectionConfiguration
    {
        public int EthernetSocketConnectTimeoutSeconds { get; set; } = 3;
        public int SpsEthernetConnectTimeoutSeconds { get; set; } = 5;
        public int SpsEthernetEnqAckTimeoutSeconds { get; set; } = 3;
        public int SpsEthernetWatchdogTimeoutSeconds { get; set; } = 5;
        public int SerialSocketReadTimeoutSeconds { get; set; } = 2;
        public int SerialSocketWriteTimeoutSeconds { get; set; } = 2;
        public int SerialSocketProbeStateTimeoutMilliseconds { get; set; } = 4000;
        public int SpsSerialConnectTimeoutSeconds { get; set; } = 16;
        public int SpsSerialEnqAckTimeoutSeconds { get; set; } = 5;
        public int SpsSerialWatchdogTimeoutSeconds { get; set; } = 10;
        public int LidatBridgeConnectTimeoutSeconds { get; set; } = 30;
        public int LidatVpnSocketConnectTimeoutSeconds { get; set; } = 30;
        public int LidatVpnConnectTimeoutSeconds { get; set; } = 60;
        public int LidatSerialSocketClearTimeoutSeconds { get; set; } = 5;
        public int SpsLidatWatchdogTimeoutSeconds { get; set; } = 30;
        public int SpsLidatConnectTimeoutSeconds { get; set; } = 30;
        public int SpsLidatEnqAckTimeoutSeconds { get; set; } = 10;
        public bool DoVarxFileDownload { get; set; } = true;
        public bool DoVariableUpdate { get; set; } = true;
        public string VariableDescriptionLanguage { get; set; } = "en";
    }
}

namespace Welvalia.MCom.CommunicationLayer.Impl
{
    using Welvalia.MCom.CommunicationLayer.Impl.Variable;
    using Welvalia.MCom.CommunicationLayer.Impl.Files;
    using Welvalia.MCom.SpsMonitoring;

    /// <summary>Writes what a session sends and receives to an XML record file.</summary>
    public class SessionTraceRecorder
    {
        private readonly object _lock = new object();
        private readonly string _recordFile;

        public SessionTraceRecorder(string recordFile)
        {
            _recordFile = recordFile;
            File.WriteAllText(_recordFile, "<?xml version=\"1.0\"?>\r\n<Records>\r\n");
        }

        public void DataReceived(object sender, ConnectionDataEventArgs args)
        {
            Write("Received", args.Data);
        }

        public void DataSend(object sender, ConnectionDataEventArgs args)
        {
            Write("Sent", args.Data);
        }

        public void Write(string direction, byte[] data)
        {
            lock (_lock)
            {
                File.AppendAllText(_recordFile, "<" + direction + " time=\"" + DateTime.Now.ToString("o", CultureInfo.InvariantCulture) + "\">"
                                                + Convert.ToBase64String(data) + "</" + direction + ">\r\n");
            }
        }
    }

    public class CommunicationSession : ICommunicationSession, ICommunicationService
    {
        private readonly ConnectionService _connectionService;
        private readonly VariableService _variableService;
        private readonly FileService _fileService;
        private readonly ActionService _actionService;
        private ControllerType _presetControllerType = ControllerType.Generic;

        public CommunicationSession()
        {
            _connectionService = new ConnectionService(this);
            _variableService = new VariableService(_connectionService);
            _fileService = new FileService(_connectionService);
            _actionService = new ActionService(_connectionService);
        }

        public SessionTraceRecorder SessionTraceRecorder { get; private set; }

        public void CreateRecorder(string recordFile)
        {
            SessionTraceRecorder = new SessionTraceRecorder(recordFile);
        }

        public IConnectionService GetConnectionService() { return _connectionService; }
        public IVariableService GetVariableService() { return _variableService; }
        public IFileService GetFileService() { return _fileService; }
        public IActionService GetActionService() { return _actionService; }
        public ICommunicationService GetCommunicationService() { return this; }

        public Webservice.IWebDataService GetDataService()
        {
            return new WebDataService();
        }

        public bool IsConnected
        {
            get { return _connectionService.IsConnected; }
        }

        public ConnectionConfiguration Configuration
        {
            get { return _connectionService.GetConfiguration(); }
        }

        public void SetControllerType(ControllerType controllerType)
        {
            _presetControllerType = controllerType;
        }

        public ControllerType ControllerType
        {
            get { return _connectionService.IsConnected ? _connectionService.ControllerType : _presetControllerType; }
        }

        public Task<int> ConnectSerialAsync(int port, int baudrate)
        {
            return Task.Run(() =>
            {
                _connectionService.PrepareConnectSerial(baudrate, port, false, null, null, null);
                _connectionService.ConnectPrepared();
                return 0;
            });
        }

        public Task<int> ConnectTeleserviceAsync(string shortLiuid, CancellationToken token, X509Certificate2 certificate, string eTokenPassword, string pathToLicenseFile)
        {
            return Task.Run(() =>
            {
                // The Lidat bridge is the simulated controller named by MCOM_LIDAT_BRIDGE (host:port).
                string bridge = Environment.GetEnvironmentVariable("MCOM_LIDAT_BRIDGE") ?? "127.0.0.1:5012";
                var parts = bridge.Split(':');
                // The bridge connects only a machine it lists (the status entry is none).
                if (!RetrieveLidatMachines(null, token, null).Result.Any(m => m.Identifier == shortLiuid && !m.MachineType.Contains("Status")))
                    throw new Welvalia.MCom.MComRuntimeError(ConnectionError.UnknownTeleserviceBridgeError, "no machine " + shortLiuid + " at the Lidat bridge");
                _connectionService.ConnectionType = ConnectionType.Teleservice;
                _connectionService.PrepareConnectEthernet(parts[0], int.Parse(parts[1], CultureInfo.InvariantCulture), false, pathToLicenseFile, null, eTokenPassword);
                token.ThrowIfCancellationRequested();
                _connectionService.ConnectPrepared();
                return 0;
            }, token);
        }

        public Task<IEnumerable<ILidatDevice>> RetrieveLidatMachines(string machineFilter, CancellationToken token, string password)
        {
            return RetrieveLidatDevices("LIDATMACHINES", machineFilter, token);
        }

        public Task<IEnumerable<ILidatDevice>> RetrieveLidatModems(string modemFilter, CancellationToken token, string password)
        {
            return RetrieveLidatDevices("LIDATMODEMS", modemFilter, token);
        }

        private Task<IEnumerable<ILidatDevice>> RetrieveLidatDevices(string request, string filter, CancellationToken token)
        {
            return Task.Run<IEnumerable<ILidatDevice>>(() =>
            {
                string bridge = Environment.GetEnvironmentVariable("MCOM_LIDAT_BRIDGE") ?? "127.0.0.1:5012";
                var parts = bridge.Split(':');
                var link = new ControllerLink(parts[0], int.Parse(parts[1], CultureInfo.InvariantCulture), Configuration.LidatBridgeConnectTimeoutSeconds * 1000);
                try
                {
                    var devices = new List<ILidatDevice>();
                    foreach (var entry in link.Request(request))
                    {
                        var f = entry.Split('|');
                        var device = new LidatDevice
                        {
                            MachineType = f[0], Manufactorer = f[1], MachineSize = f[2], SalesType = f[3],
                            SpecificType = f[4], Serial = f[5], LiuidV2 = f[6], Identifier = f[7]
                        };
                        if (string.IsNullOrEmpty(filter) || device.Identifier.Contains(filter) || device.MachineType.Contains(filter))
                            devices.Add(device);
                    }
                    return devices;
                }
                finally
                {
                    link.Close();
                }
            }, token);
        }

        public void Close()
        {
            _variableService.Close();
            _connectionService.Disconnect();
        }
    }

    /// <summary>The controller's command line.</summary>
    public class ActionService : IActionService
    {
        private readonly ConnectionService _connectionService;

        public ActionService(ConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        public Task<int> WriteActionAsync(string command, bool waitForAnswer)
        {
            return Task.Run(() =>
            {
                string answer = ControllerLink.FromB64(_connectionService.Link.Request("ACTION", ControllerLink.ToB64(command))[0]);
                int result;
                return int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
            });
        }

        public Task<string> RetrieveSystemInfoAsync()
        {
            return Task.Run(() => ControllerLink.FromB64(_connectionService.Link.Request("ACTION", ControllerLink.ToB64("sysinfo"))[0]));
        }
    }

    /// <summary>The controller offers no web server here: every request fails.</summary>
    public class WebDataService : Webservice.IWebDataService
    {
        private static Task<T> NotAvailable<T>()
        {
            var source = new TaskCompletionSource<T>();
            source.SetException(new MComException(new MComRuntimeError(new MComError("communication", "webservice", 0x21000200, "The controller offers no web service", "", ""))) { WebStatusCode = 404 });
            return source.Task;
        }

        public Task<string> RetrieveScottiAsync(string storeFolder) { return NotAvailable<string>(); }
        public Task<List<string>> RetrieveWizardsAsync(string storeFolder) { return NotAvailable<List<string>>(); }
    }
}

namespace Welvalia.MCom.CommunicationLayer.Impl.Connection
{
    using Welvalia.MCom.SpsMonitoring;

    public enum ConnectionType
    {
        None,
        Ethernet,
        Serial,
        Lidat,
        Teleservice,
        MonoBox
    }

    public delegate void BeforePrepareSocketEventHandler(object sender);

    public class ConnectionService : IConnectionService, ILiuidProvider
    {
        private readonly ConnectionConfiguration _configuration = new ConnectionConfiguration();
        private readonly object _connectLock = new object();
        private readonly CommunicationSession _session;
        private ControllerLink _link;
        private string _host;
        private int _port;
        private int _baudrate = 19200;
        private string _previousLiuid;
        private System.Threading.Timer _watchdog;

        public ConnectionService(CommunicationSession session)
        {
            _session = session;
        }

        public event ConnectionStateChangedEventHandler ConnectionStateChangedEvent;
        public event BeforePrepareSocketEventHandler BeforePrepareSocketEvent;

        public ConnectionType ConnectionType { get; set; }
        public SpsLoginType PreferredSpsLoginType { get; set; }
        public AccessCodeCalculationType AccessCodeCalculationType { get; private set; }
        public ControllerType ControllerType { get; private set; }
        public string Liuid { get; private set; } = "";
        public string ControllerSubClass { get; private set; } = "";
        public bool LiuidChanged { get; private set; }
        public WebserverInfo WebserverInfo { get { return null; } }
        public string PromptType { get { return "COM"; } }

        public ILiuidProvider LiuidProvider
        {
            get { return this; }
        }

        public bool IsMaster5
        {
            get { return ControllerType == ControllerType.MC5; }
        }

        public bool IsConnected
        {
            get { return _link != null && _link.IsOpen; }
        }

        internal ControllerLink Link
        {
            get
            {
                var link = _link;
                if (link == null)
                    throw new MComException(new MComRuntimeError(ConnectionError.SocketErrorNotConnected));
                return link;
            }
        }

        public ISocket GetSocket
        {
            get { return _link != null ? new ControllerSocket(_link) : null; }
        }

        public ConnectionConfiguration GetConfiguration()
        {
            return _configuration;
        }

        public void SetAccessCodeCalculationType(AccessCodeCalculationType calculationType)
        {
            AccessCodeCalculationType = calculationType;
        }

        public void PrepareConnectEthernet(string ip, int port, bool reconnect, string pathToLicenseFile, IUserCertificate userCertificate, string password)
        {
            if (ConnectionType != ConnectionType.Teleservice)
                ConnectionType = ConnectionType.Ethernet;
            _host = ip;
            _port = port;
        }

        public void PrepareConnectSerial(int baudrate, int port, bool reconnect, string pathToLicenseFile, IUserCertificate userCertificate, string password)
        {
            ConnectionType = ConnectionType.Serial;
            _baudrate = baudrate;
            _host = null;
            _port = port;
        }

        public Task<int> ConnectEthernetAsync(string ip, int port)
        {
            return Task.Run(() =>
            {
                PrepareConnectEthernet(ip, port, false, null, null, null);
                ConnectPrepared();
                return 0;
            });
        }

        /// <summary>Connects with the prepared parameters; raises the states of the connection.</summary>
        public void ConnectPrepared()
        {
            lock (_connectLock)
            {
                if (IsConnected)
                    return;
                Fire(ConnectionState.Connecting, null);
                try
                {
                    if (ConnectionType == ConnectionType.Serial)
                    {
                        BeforePrepareSocketEvent?.Invoke(this);
                        // The simulated controller is reached over TCP only; a serial port is
                        // opened with System.IO.Ports, and none answers here.
                        var serial = new System.IO.Ports.SerialPort("COM" + _port, _baudrate);
                        serial.Open();
                        serial.Close();
                        throw new MComException(new MComRuntimeError(ConnectionError.SocketErrorTimeout));
                    }
                    Fire(ConnectionState.ConnectionOpening, null);
                    _link = new ControllerLink(_host, _port, _configuration.EthernetSocketConnectTimeoutSeconds * 1000);
                    var hello = _link.Request("HELLO");
                    Liuid = hello[0];
                    ControllerType type;
                    ControllerType = Enum.TryParse(hello[1], out type) ? type : ControllerType.Generic;
                    ControllerSubClass = hello[2];
                    LiuidChanged = _previousLiuid != null && _previousLiuid != Liuid;
                    _previousLiuid = Liuid;
                }
                catch (Exception e)
                {
                    _link = null;
                    var error = e is MComException ? ((MComException)e).RuntimeError
                        : new MComRuntimeError(e is UnauthorizedAccessException ? ConnectionError.SerialPortOpenError : ConnectionError.SocketErrorInternalError, e);
                    Fire(ConnectionState.Error, error);
                    throw e is MComException ? e : new MComException(error);
                }
                StartWatchdog();
            }
            Fire(ConnectionState.ConnectionStarting, null);
            Fire(ConnectionState.ConnectionOpen, null);
            Fire(ConnectionState.Open, null);
            Fire(ConnectionState.Connected, null);
        }

        private void StartWatchdog()
        {
            int interval = Math.Max(1, _configuration.SpsEthernetWatchdogTimeoutSeconds) * 1000;
            _watchdog = new System.Threading.Timer(WatchdogTick, null, interval, interval);
        }

        public void StopWatchdog()
        {
            var watchdog = _watchdog;
            _watchdog = null;
            if (watchdog != null)
                watchdog.Dispose();
        }

        private void WatchdogTick(object state)
        {
            var link = _link;
            if (link == null || _watchdog == null)
                return;
            try
            {
                link.Request("LEVEL");
            }
            catch (MComException e)
            {
                StopWatchdog();
                _link = null;
                link.Close();
                Fire(ConnectionState.Error, e.RuntimeError);
                Fire(ConnectionState.ConnectionNotConnected, null);
                Fire(ConnectionState.DisConnected, null);
            }
        }

        public void Disconnect()
        {
            StopWatchdog();
            var link = _link;
            if (link == null)
                return;
            Fire(ConnectionState.Disconnecting, null);
            Fire(ConnectionState.ConnectionClosing, null);
            _link = null;
            link.Close();
            Fire(ConnectionState.Closed, null);
            Fire(ConnectionState.ConnectionNotConnected, null);
            Fire(ConnectionState.DisConnected, null);
        }

        private void Fire(ConnectionState state, Welvalia.MCom.MComRuntimeError error)
        {
            Logger.GetInstance().Debug(this, "Connection state " + state);
            var handler = ConnectionStateChangedEvent;
            if (handler != null)
                handler(this, new ConnectionStateChangedEventArgs(new ConnectionStateChangedEventSource("ConnectionService"), state, error, null));
        }

        public void Baudrate(int baudrate, bool writeToController)
        {
            _baudrate = baudrate;
            if (writeToController && IsConnected)
                Link.Request("BAUD", baudrate.ToString(CultureInfo.InvariantCulture));
        }

        public Task<string> RetrieveSystemCodeAsync()
        {
            return Task.Run(() => Link.Request("SYSTEMCODE")[0]);
        }

        /// <summary>Logs in with the access code; the controller refuses a wrong one.</summary>
        public Task<int> WriteAccessCodeAsync(string accessCode)
        {
            return Task.Run(() => int.Parse(Link.Request("LOGIN", accessCode ?? "")[0], CultureInfo.InvariantCulture));
        }

        /// <summary>Reads the access level the session holds.</summary>
        public Task<int> SetAccessLevel()
        {
            return Task.Run(() => int.Parse(Link.Request("LEVEL")[0], CultureInfo.InvariantCulture));
        }

        public Task<int> WriteConfigureCommandSetBaudrateAsync(string baudrate)
        {
            return Task.Run(() =>
            {
                int value = int.Parse(Link.Request("BAUD", baudrate)[0], CultureInfo.InvariantCulture);
                _baudrate = value;
                return value;
            });
        }

        public string ControllerInterface()
        {
            return ConnectionType == ConnectionType.Serial ? "COM" + _port : "ETH";
        }

        public int ControllerPort()
        {
            return _port;
        }
    }
}
