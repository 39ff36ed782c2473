/*
 * Searches for reachable controllers on serial ports and on a few Ethernet addresses, reporting
 * through two client callbacks that must be set beforehand. The device callback is raised for each
 * attempt and again for each controller found. The finish callback is raised once, when a scan
 * ends or is stopped. Each public scan method starts a worker task: the serial scan walks every
 * COM port through several baud rates, and the Ethernet scan pings up to three addresses and
 * connects to those that answer. Each probe opens a throwaway MCom session that is closed
 * afterwards. A shared lock serializes callbacks and probes with StopScanning, which sets a stop
 * flag checked between probes.
 */
using System;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Welvalia.MCom.CommunicationLayer;
using Welvalia.MCom.CommunicationLayer.NETFramework;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.Internal;
using Welvalia.MCom.SpsMonitoring;

// ReSharper disable once CheckNamespace
namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [Guid("F6FF9A27-81CB-447C-8BDD-414D063AF850")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SculiConnectionScanner : ISculiConnectionScanner
    {
        /// <summary>
        /// Only StopScanning sets this flag, and nothing clears it, so a scanner that has been
        /// stopped ends any later scan at once.
        /// </summary>
        bool _stopScanning = false;
        private readonly object _lock = new object();

        private SculiConnectionDeviceEvent _sculiConnectionDeviceEvent;
        private PortScannerFinishEvent _portScannerFinishEvent;

        /// <summary>
        /// Holds the most recent serial connect so that StopScanning can close its session while it
        /// runs.
        /// </summary>
        private Task<int> _serialScanTask;
        private ICommunicationSession _serialScanCommunicationSession;

        public void SetPortConnectionScannerEventListener(int callbackPointer)
        {
            // The integer is read as the address of a native function with the
            // SculiConnectionDeviceEvent signature.
            _sculiConnectionDeviceEvent = (SculiConnectionDeviceEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(SculiConnectionDeviceEvent));
        }

        public void SetPortConnectionScannerFinishEventListener(int callbackPointer)
        {
            _portScannerFinishEvent = (PortScannerFinishEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(PortScannerFinishEvent));
        }

        public void SetPortConnectionScannerEventListener(SculiConnectionDeviceEvent callback)
        {
            _sculiConnectionDeviceEvent = callback;
        }

        public void SetPortConnectionScannerFinishEventListener(PortScannerFinishEvent callback)
        {
            _portScannerFinishEvent = callback;
        }

        public void ScanSerialAsync()
        {
            // Both public scan entry points run their scan on a worker task; the end is reported
            // through the finish listener.
            Task.Factory.StartNew(ScanSerial);
        }

        private void ScanSerial()
        {
            // Ports are scanned one after another in the order GetPortNames returns them. The stop
            // flag is checked between ports and inside each port's attempts.
            var portNames = SerialPort.GetPortNames();

            foreach (var port in portNames)
            {
                if (_stopScanning)
                {
                    ClearEvents();
                    return;
                }
                ScanAllBaudrates(port);
            }
            // This is reached after the last port, or at once when there are no ports, so the
            // finish callback fires even when nothing was found.
            ClearEvents();
        }

        private void ClearEvents()
        {
            // Calls the finish callback and then drops both listeners, so the finish event fires
            // at most once per registration. Later calls find it null and do nothing. If no finish
            // listener was set, the device listener is kept.
            lock (_lock)
            {
                Logger.GetInstance().Info(this, "Removing port scanner events");
                if (_portScannerFinishEvent != null)
                {
                    _portScannerFinishEvent();
                    _portScannerFinishEvent = null;
                    _sculiConnectionDeviceEvent = null;
                }
            }
        }

        private void ScanAllBaudrates(string port)
        {
            int portNumber;
            // Only names of the form COM<number> are scanned: "COM7" gives 7, and a name whose
            // remainder is not a number is skipped.
            if (int.TryParse(port.Replace("COM", ""), out portNumber))
            {
                // A connect that succeeds during the quick pass has already reported the
                // controller, so the full pass below is skipped for this port.
                if(LogoutFromProtocols(portNumber))return;

                // The full pass uses a 1000 timeout and tries 19200, 38400, 57600, 115200, then
                // 9600. It stops at the first baud rate that connects, or when scanning is
                // stopped.
                MComSculiConnectionDevice[] sculiconnectionDevice =
                    CreateSerialDevice(19200, portNumber, "");
                //scan event will create the entry. this call will cause the creation if it is the form that called the scan
                if (ScanConnect(portNumber, sculiconnectionDevice) || _stopScanning)
                {
                }
                else
                {
                    sculiconnectionDevice = CreateSerialDevice(38400, portNumber, "");
                    if (ScanConnect(portNumber, sculiconnectionDevice) || _stopScanning)
                    {
                    }
                    else
                    {
                        sculiconnectionDevice = CreateSerialDevice(57600, portNumber, "");
                        if (ScanConnect(portNumber, sculiconnectionDevice) || _stopScanning)
                        {
                        }
                        else
                        {
                            sculiconnectionDevice = CreateSerialDevice(115200, portNumber, "");
                            if (ScanConnect(portNumber, sculiconnectionDevice) || _stopScanning)
                            {
                            }
                            else
                            {
                                sculiconnectionDevice = CreateSerialDevice(9600, portNumber, "");
                                if (ScanConnect(portNumber, sculiconnectionDevice) || _stopScanning)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool ScanConnect(int portNumber, MComSculiConnectionDevice[] device)
        {
            lock (_lock)
            {
                if (!_stopScanning)
                {
                    // The device is reported before the attempt with an empty liuid, so the client
                    // can show which port and baud rate is being tried. A controller that is found
                    // is reported again by ConnectSerial. The device listener must be set before
                    // scanning.
                    _sculiConnectionDeviceEvent(device);
                    //start scanning device
                    if (ConnectSerial(portNumber, device[0].Baudrate, 1000, 2))
                    {
                        return true;
                    }
                }
                else
                {
                    // A stop counts as success here, so the caller tries no further baud rate.
                    return true;
                }
            } 
            return false;
        }

        private bool LogoutFromProtocols(int portNumber)
        {
            //without concurrent connection the port will get locked even when disconnecting. 
            //To avoid a connection fails due port locked, we test all baudrates to trigger a forced logout.
            lock (_lock)
            {
                // The quick pass uses a 500 timeout over 19200, 38400, 115200 and 9600. Each step
                // reports the attempt, and a connect or a stop ends the port's scan with true.
                MComSculiConnectionDevice[] sculiconnectionDevice = CreateSerialDevice(19200, portNumber, "");
                _sculiConnectionDeviceEvent(sculiconnectionDevice);
                if (ConnectSerial(portNumber, 19200, 500, 2) || _stopScanning)
                {
                    return true;
                }

                sculiconnectionDevice = CreateSerialDevice(38400, portNumber, "");
                _sculiConnectionDeviceEvent(sculiconnectionDevice);
                if (ConnectSerial(portNumber, 38400, 500, 2) || _stopScanning)
                {
                    return true;
                }

                sculiconnectionDevice = CreateSerialDevice(115200, portNumber, "");
                _sculiConnectionDeviceEvent(sculiconnectionDevice);
                if (ConnectSerial(portNumber, 115200, 500, 2) || _stopScanning)
                {
                    return true;
                }

                sculiconnectionDevice = CreateSerialDevice(9600, portNumber, "");
                _sculiConnectionDeviceEvent(sculiconnectionDevice);
                if (ConnectSerial(portNumber, 9600, 500, 2) || _stopScanning)
                {
                    return true;
                }
            }
            return false;
        }

        private bool ConnectSerial(int port, int baudRate, int connectTimeoutMiliseconds = 1000, int tokenHardwareType = 0x02)
        {
            Logger.GetInstance().Info(this, "Starting scanning serial ports with " + baudRate + " baud on COM" + port);

            IMComApplication application = new MComApplication("");
            // A fresh application and session is made for each attempt. The field keeps it so
            // StopScanning can reach it.
            _serialScanCommunicationSession = application.CreateCommunicationSession();
            //do not sync variable configuration during detect machine
            _serialScanCommunicationSession.GetConnectionService().GetConfiguration().DoVariableUpdate = false;
            try
            {
                // The caller's timeout becomes the serial socket's probe-state timeout: 1000 in
                // the full pass and 500 in the quick pass.
                _serialScanCommunicationSession.GetConnectionService().GetConfiguration().SerialSocketProbeStateTimeoutMilliseconds
                    = connectTimeoutMiliseconds;

                _serialScanTask = _serialScanCommunicationSession.GetCommunicationService().ConnectSerialAsync(port, baudRate);
                // Wait blocks this worker. A faulted connect makes Wait throw AggregateException,
                // which is handled below.
                _serialScanTask.Wait();

                if (!_serialScanTask.IsFaulted)
                {
                    MComSculiConnectionDevice[] sculiconnectionDevice =
                        CreateSerialDevice(baudRate, port, _serialScanCommunicationSession.GetConnectionService().Liuid);

                    _serialScanCommunicationSession.Close();
                    //scan event will create the entry. this call will cause the creation if it is the form that called the scan
                    _sculiConnectionDeviceEvent(sculiconnectionDevice);
                    return true;
                }
                // The session is closed on every path out of the attempt.
                _serialScanCommunicationSession.Close();
                return false;
            }
            catch (AggregateException e)
            {
                Logger.GetInstance().Info(this, "Serial scan failed due to " + e);
                _serialScanCommunicationSession.Close();
                return false;
            }

        }

        private MComSculiConnectionDevice[] CreateSerialDevice(int baudRate, int port, string liuid)
        {
            var device = new MComSculiConnectionDevice(liuid);
            device.ConnectionType = MComConnectionType.CnfRs232;
            device.Port = port;
            device.Baudrate = baudRate;
            device.IpAddress = "";
            return new[] { device };
        }

        private MComSculiConnectionDevice[] CreateEthernetDevice(string ip, int port, string liuid)
        {
            var device = new MComSculiConnectionDevice(liuid);
            device.ConnectionType = MComConnectionType.CnfEthernet;
            device.Port = port;
            device.IpAddress = ip;
            return new[] { device };
        }

        public void ScanEthernetAsync()
        {
            Task.Factory.StartNew(ScanEthernet);
        }

        /// <summary>
        /// The addresses scanned, separated by ';': the setting MCOM_SCAN_ADDRESSES (environment)
        /// or else the three controller default addresses. An address not configured is skipped.
        /// </summary>
        private static string ScanAddress(int index, string defaultAddress)
        {
            // The variable is read on every call, so a change made during a scan affects only the
            // addresses not yet probed.
            var setting = Environment.GetEnvironmentVariable("MCOM_SCAN_ADDRESSES");
            if (setting == null)
                return defaultAddress;
            var addresses = setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            return index < addresses.Length ? addresses[index].Trim() : "";
        }

        private void ScanEthernet()
        {
            // Each path through the nested checks ends in exactly one ClearEvents call. The finish
            // callback therefore fires after the last address, or as soon as a stop is seen.
            if (!_stopScanning)
            {
                // Up to three addresses are checked (ScanAddress), each on port 5012.
                ProbeControllerAddress(ScanAddress(0, "192.168.0.50"));
                if (!_stopScanning)
                {
                    ProbeControllerAddress(ScanAddress(1, "192.168.1.50"));
                    if (!_stopScanning)
                    {
                        ProbeControllerAddress(ScanAddress(2, "192.168.2.50"));
                        ClearEvents();
                    }
                    else
                    {
                        ClearEvents();
                    }
                }
                else
                {
                    ClearEvents();
                }
            }
            else
            {
                ClearEvents();
            }
        }

        private void ProbeControllerAddress(string ip)
        {
            if (ip.Length == 0)
                return;
            // Any exception from the callback, the ping or the connect is swallowed, for example a
            // name that cannot be resolved, so the remaining addresses are still tried.
            try
            {
                lock (_lock)
                {
                    // The address is reported to the client before the ping, with an empty liuid,
                    // whether or not a controller answers there.
                    _sculiConnectionDeviceEvent(CreateEthernetDevice(ip, 5012, ""));

                    if (PingInterface(ip))
                    {
                        ConnectEthernet(ip);
                    }
                }
            }
            catch
            {
            }
        }

        private bool PingInterface(string scanIp)
        {
            var ping = new Ping();
            var options = new PingOptions();
            options.DontFragment = true;
            // This sends one ping with a 1000 timeout and a one-byte payload that may not be
            // fragmented. Only a Success status lets the connect go ahead.
            var reply = ping.Send(scanIp, 1000, new byte[1], options);
            if (reply != null)
            {
                return reply.Status == IPStatus.Success;
            }
            return false;
        }

        private bool ConnectEthernet(string ip)
        {
            Logger.GetInstance().Info(this, "Starting scanning ethernet ports with " + ip + " on port 5012");


            IMComApplication application = new MComApplication("");
            // Ethernet probes use an SPS monitoring session, whereas serial probes use a
            // communication session.
            ISpsMonitoringSession spsMonitoringSession = application.CreateSpsMonitoringSession();
            //do not sync variable configuration during detect machine
            spsMonitoringSession.GetConnectionService().GetConfiguration().DoVariableUpdate = false;
            try
            {
                // The controller port is fixed at 5012 for every address.
                var task = spsMonitoringSession.GetConnectionService().ConnectEthernetAsync(ip, 5012);
                // Waits up to 10 seconds; a task still running then is not reported as found.
                bool completed = task.Wait(10000);
                if (completed && !task.IsFaulted)
                {
                    MComSculiConnectionDevice[] sculiconnectionDevice =
                        CreateEthernetDevice(ip, 5012, spsMonitoringSession.GetConnectionService().Liuid);

                    spsMonitoringSession.Close();
                    //scan event will create the entry. this call will cause the creation if it is the form that called the scan
                    _sculiConnectionDeviceEvent(sculiconnectionDevice);
                    return true;
                }
                // On a faulted or unfinished connect the monitoring session is closed here.
                spsMonitoringSession.Close();
                return false;
            }
            catch (AggregateException e)
            {
                Logger.GetInstance().Info(this, "Ethernet scan failed due to " + e);
                spsMonitoringSession.Close();
                return false;
            }
            catch (Exception e)
            {
                Logger.GetInstance().Error(this, e.ToString());
                spsMonitoringSession.Close();
                return false;
            }

        }

        public void StopScanning()
        {
            // The flag is set before the lock is taken. A probe that holds the lock sees the stop
            // at its next check, once its current attempt returns.
            _stopScanning = true;
            lock (_lock)
            {
                if (_serialScanTask != null)
                {
                    // Only a serial connect that is still running is closed; a finished serial
                    // attempt and any Ethernet attempt are left alone.
                    if (_serialScanTask.Status == TaskStatus.Running)
                    {
                        _serialScanCommunicationSession.Close();
                    }
                }

                // This fires the finish callback now. When the worker later reaches its own
                // ClearEvents, the listeners are already gone, so nothing is called twice.
                ClearEvents();
            }
        }
    }
}
