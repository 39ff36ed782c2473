// Stand-in for the MCom core library: the monitor emulation (terminal) session that takes over
// the socket of a communication session (Welvalia.MCom.Streaming, CommunicationLayer.Impl.Streaming),
// and the controller agent that discovers controllers (CommunicationLayer.Impl.Web). Discovery asks
// the addresses in the environment variable MCOM_CONTROLLER_AGENT_HOSTS ("host:port;host:port",
// default 127.0.0.1:5012), as the simulated controllers answer there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.MCom.Connection;
using Welvalia.MCom.Internal;
using Welvalia.MCom.Internal.Connection;
using Welvalia.MCom.Simulation;

namespace Welvalia.MCom.Streaming
{
    public interface IMonitorEmulationConnectionService
    {
        event ConnectionStateChangedEventHandler ConnectionStateChangedEvent;
        void Send(byte[] data);
        void SetBaudrate(int baudrate);
        Task<int> ConnectLidatAsync(string shortLiuid, string password, CancellationToken token);
    }

    public interface IMonitorEmulationSession
    {
        IMonitorEmulationConnectionService GetConnectionService();
        void Close();
    }
}

namespace Welvalia.MCom.CommunicationLayer.Impl.Streaming
{
    using Welvalia.MCom.Streaming;

    public class MonitorEmulationSession : IMonitorEmulationSession
    {
        private readonly MonitorEmulationConnectionService _connectionService;

        public MonitorEmulationSession(ISocket socket)
        {
            _connectionService = new MonitorEmulationConnectionService(socket);
        }

        public IMonitorEmulationConnectionService GetConnectionService()
        {
            return _connectionService;
        }

        public void Close()
        {
            _connectionService.Close();
        }
    }

    /// <summary>Sends terminal bytes to the controller; its answer arrives through DataReceivedEvent.</summary>
    public class MonitorEmulationConnectionService : IMonitorEmulationConnectionService
    {
        private readonly object _sendLock = new object();
        private ControllerLink _link;

        public MonitorEmulationConnectionService(ISocket socket)
        {
            var controllerSocket = socket as ControllerSocket;
            _link = controllerSocket != null ? controllerSocket.Link : null;
        }

        public event ConnectionStateChangedEventHandler ConnectionStateChangedEvent;

        public ConnectionDataEventHandler DataReceivedEvent;

        public int Baudrate { get; private set; } = 19200;

        private void Fire(ConnectionState state, Welvalia.MCom.MComRuntimeError error)
        {
            ConnectionStateChangedEvent?.Invoke(this, new ConnectionStateChangedEventArgs(new ConnectionStateChangedEventSource("MonitorEmulation"), state, error, null));
        }

        public void Send(byte[] data)
        {
            var link = _link;
            if (link == null)
                throw new AggregateException(new MComException(new MComRuntimeError(ConnectionLayer.Util.ConnectionError.SocketErrorNotConnected)));
            Fire(ConnectionState.WRITE, null);
            string answer;
            try
            {
                lock (_sendLock)
                    answer = ControllerLink.FromB64(link.Request("TERM", ControllerLink.ToB64(Encoding.ASCII.GetString(data)))[0]);
            }
            catch (MComException e)
            {
                Fire(ConnectionState.ERROR, e.RuntimeError);
                throw new AggregateException(e);
            }
            var bytes = Encoding.ASCII.GetBytes(answer);
            Task.Run(() =>
            {
                Fire(ConnectionState.READ, null);
                DataReceivedEvent?.Invoke(this, new ConnectionDataEventArgs(bytes));
            });
        }

        public void SetBaudrate(int baudrate)
        {
            if (_link != null)
                _link.Request("BAUD", baudrate.ToString(CultureInfo.InvariantCulture));
            Baudrate = baudrate;
        }

        /// <summary>Opens the terminal to a machine through the Lidat bridge (MCOM_LIDAT_BRIDGE, host:port).</summary>
        public Task<int> ConnectLidatAsync(string shortLiuid, string password, CancellationToken token)
        {
            return Task.Run(() =>
            {
                Fire(ConnectionState.CONNECTING, null);
                string bridge = Environment.GetEnvironmentVariable("MCOM_LIDAT_BRIDGE") ?? "127.0.0.1:5012";
                var parts = bridge.Split(':');
                try
                {
                    _link = new ControllerLink(parts[0], int.Parse(parts[1], CultureInfo.InvariantCulture), 5000);
                    _link.Request("HELLO");
                }
                catch (MComException e)
                {
                    Fire(ConnectionState.ERROR, e.RuntimeError);
                    throw;
                }
                Fire(ConnectionState.CONNECTED, null);
                return 0;
            }, token);
        }

        public void Close()
        {
            if (_link != null)
            {
                Fire(ConnectionState.DISCONNECTING, null);
                _link = null;
                Fire(ConnectionState.DISCONNECTED, null);
            }
        }
    }
}

namespace Welvalia.MCom.CommunicationLayer.Impl.Web
{
    /// <summary>A controller found by the controller agent.</summary>
    public class Master5Server
    {
        public string Liuid { get; set; }
        public string MachineSerialNumber { get; set; }
        public string ControllerClass { get; set; }
        public decimal OuterCoreVersion { get; set; }
        public string OemName { get; set; }
        public string MachineTypeSeries { get; set; }
        public string MachineType { get; set; }
        public string SpecificType { get; set; }
        public string ControllerSerialNumber { get; set; }
        public decimal SoftwareProjectIdentNumber { get; set; }
        public decimal SoftwareProjectIndexNumber { get; set; }
        public string MachineClass { get; set; }
        public string Host { get; set; }
        public string Url { get; set; }
    }

    public class Master5ServerEventArgs : EventArgs
    {
        private readonly Dictionary<string, Master5Server> _servers;

        public Master5ServerEventArgs(Dictionary<string, Master5Server> servers)
        {
            _servers = servers;
        }

        public Dictionary<string, Master5Server> Server()
        {
            return _servers;
        }

        public int ServerCount()
        {
            return _servers.Count;
        }
    }

    public delegate void Master5ServerEventHandler(object sender, Master5ServerEventArgs args);

    /// <summary>Looks for controllers until stopped and reports the found ones whenever they change.</summary>
    public class ControllerAgent
    {
        private Timer _timer;
        private string _lastReported;

        public event Master5ServerEventHandler OnNewControllerEvent;

        private const int IntervalMilliseconds = 2000;

        public void Trigger()
        {
            Stop();
            _lastReported = null;
            _timer = new Timer(Scan, null, 0, IntervalMilliseconds);
        }

        public void Stop()
        {
            var timer = _timer;
            _timer = null;
            if (timer != null)
                timer.Dispose();
        }

        private void Scan(object state)
        {
            var servers = new Dictionary<string, Master5Server>();
            string hosts = Environment.GetEnvironmentVariable("MCOM_CONTROLLER_AGENT_HOSTS") ?? "127.0.0.1:5012";
            foreach (var entry in hosts.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Trim().Split(':');
                int port = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 5012;
                try
                {
                    var link = new ControllerLink(parts[0], port, 1000);
                    try
                    {
                        var hello = link.Request("HELLO");
                        var liuid = hello[0].Split(':');
                        servers[hello[0]] = new Master5Server
                        {
                            Liuid = hello[0],
                            ControllerClass = hello[1],
                            MachineClass = liuid.Length > 1 ? liuid[1] : "",
                            MachineType = liuid.Length > 2 ? liuid[2] : "",
                            MachineSerialNumber = liuid.Length > 4 ? liuid[4] : "",
                            ControllerSerialNumber = liuid.Length > 7 ? liuid[7] : "",
                            OemName = "Welvalia",
                            Host = parts[0],
                            Url = "tcp://" + parts[0] + ":" + port
                        };
                    }
                    finally
                    {
                        link.Close();
                    }
                }
                catch (MComException e)
                {
                    Logger.GetInstance().Debug(this, "No controller at " + entry + ": " + e.Message);
                }
                catch (Exception e)
                {
                    Logger.GetInstance().Debug(this, "No controller at " + entry + ": " + e.Message);
                }
            }
            string key = string.Join(";", servers.Keys.OrderBy(k => k));
            if (_timer != null && key != _lastReported)
            {
                _lastReported = key;
                OnNewControllerEvent?.Invoke(this, new Master5ServerEventArgs(servers));
            }
        }
    }
}
