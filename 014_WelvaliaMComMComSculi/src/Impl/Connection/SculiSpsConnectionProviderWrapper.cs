/*
 * Wraps a communication session and its connection service in a COM-visible object that opens
 * serial, Ethernet or teleservice links to a controller and reports progress through
 * client-supplied callbacks. Each connect method records the connection kind, scales the matching
 * timeouts by the configured factor and applies access-code, language and certificate settings. It
 * then hands the link to the connection service and either a ReconnectAgent or an asynchronous
 * teleservice task. Transport state changes arrive in TransportConnectionStateChanged1, are mapped
 * to MComSculiConnectionState values and forwarded through FireConnectionStateChangedEvent, which
 * also carries the errors caught here. Callbacks must be registered before the operations that
 * report through them, and Disconnect clears them and unsubscribes from the service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.MCom.CommunicationLayer.Impl.Connection;
using Welvalia.MCom.Connection;
using Welvalia.MCom.Internal;
using Welvalia.MCom.MessageProvider;
using Welvalia.MCom.MComSculi.CommunicationSession;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.SpsMonitoring;
using System.IO.Ports;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.ConnectionLayer.Util;
using ConnectionState = Welvalia.MCom.Connection.ConnectionState;
using ISocket = Welvalia.MCom.Internal.Connection.ISocket;
using Welvalia.MCom.Security.NETFramework;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    /// <summary>
    /// Holds one communication session and its connection service for its whole life. The
    /// constructor casts the session to the concrete CommunicationSession, and several members cast
    /// the service to the concrete ConnectionService, so other implementations fail with
    /// InvalidCastException. Most public members either pass straight through to the service or
    /// start an asynchronous request whose outcome goes to one of the four stored callbacks.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("5F1B7CE4-74BB-410A-B069-ECE1A100AD89")]
    public class SculiSpsConnectionProviderWrapper : ISculiSpsMonitoringConnectionProviderWrapper
    {
        private const int BlockedComPort = 0x2100001E;

        /// <summary>
        /// The session supplies the communication, connection and action services; the connection
        /// service is fetched from it once in the constructor and reused by every member.
        /// </summary>
        private readonly ICommunicationSession _communicationSession;
        private readonly IConnectionService _connectionService;

        /// <summary>
        /// Used only by Disconnect, to stop forced variable reads before the rest of the teardown.
        /// </summary>
        private readonly IMComSculiCommunicationSession _mcomSculiCommunicationSession;

        /// <summary>
        /// For serial links this is the COM port number, opened as "COM" plus the number, so 3
        /// opens COM3; for Ethernet it holds the TCP port. Each connect method overwrites it.
        /// </summary>
        private int _port;
        private int _baudratePreferred;
        /// <summary>
        /// Last rate confirmed by a successful SetBaudrate. Its starting value matches the 19200
        /// rate that ClearComPort sets before a serial connect.
        /// </summary>
        private int _baudRate = 19200;

        /// <summary>
        /// Reset to Disconnected at the start of each connect method, and set again when the UEC3
        /// access-code retries in PostSetAccessLevel run out.
        /// </summary>
        private MComSculiConnectionState _sculiConnectionState = MComSculiConnectionState.Disconnected;

        /// <summary>
        /// Multiplier used by the Prepare*Timeouts methods; the default of 1.0 leaves the
        /// configured timeouts as they are.
        /// </summary>
        private double _connectionTimeoutFactor = 1.0;

        private bool _useAsTransparentChannel = false;

        /// <summary>
        /// Client callbacks. Each stays null until its setter runs, a later setter call replaces
        /// rather than adds, and Disconnect sets all four back to null.
        /// </summary>
        private SpsStateChangedEvent _connectionStateChangedEvent;
        private RetrieveSystemCodeEvent _retrieveSystemCodeEvent;
        private SetAccessCodeEvent _setAccessCodeEvent;
        private SetBaudrateEvent _setBaudrateEvent;

        /// <summary>
        /// Set by each connect method and exposed as an int through ConnectionKind.
        /// </summary>
        private Welvalia.MCom.CommunicationLayer.Impl.Connection.ConnectionType _connectionType;

        private ILidatConnection _lidatConnection;
        /// <summary>
        /// Created on the first Ethernet connect and reused by later ones, while each serial
        /// connect replaces it; Disconnect stops it but keeps the reference.
        /// </summary>
        private ReconnectAgent _reconnectAgent;

        /// <summary>
        /// Cancellation source for the teleservice connect; CancelConnecting cancels it and
        /// ReleaseLidatEvents drops it.
        /// </summary>
        private CancellationTokenSource _cancellationToken;

        private bool _loggedIn;

        private string _activeTeleserviceTicket = "";

        /// <summary>
        /// Taken from the concrete session and used only to detach its DataReceived and DataSend
        /// handlers from the lidat connection.
        /// </summary>
        private Welvalia.MCom.CommunicationLayer.Impl.SessionTraceRecorder _sessionTraceRecorder;

        /// <summary>
        /// The constructor is the only place that subscribes the transport state handler. Because
        /// Disconnect removes that subscription, an instance forwards no further transport states
        /// once it has been disconnected.
        /// </summary>
        public SculiSpsConnectionProviderWrapper(IMComSculiCommunicationSession mcomSculiCommunicationSession,
            ICommunicationSession communicationSession)
        {
            _mcomSculiCommunicationSession = mcomSculiCommunicationSession;
            _communicationSession = communicationSession;
            _connectionService = _communicationSession.GetConnectionService();
            _sessionTraceRecorder = ((Welvalia.MCom.CommunicationLayer.Impl.CommunicationSession)_communicationSession).SessionTraceRecorder;

            _connectionService.ConnectionStateChangedEvent += TransportConnectionStateChanged1;
        }

        /// <summary>
        /// Returns 0, the enum's default, until a connect method has set the connection type.
        /// </summary>
        public int ConnectionKind
        {
            get
            {
                return (int)_connectionType;
            }
        }

        /// <summary>
        /// Accepts both ',' and '.' as the decimal separator, because ',' is replaced before
        /// parsing. Parsing uses the invariant culture. Input that does not parse leaves the
        /// previous factor in place. A factor of exactly 1 makes the Prepare*Timeouts methods leave
        /// every timeout unchanged.
        /// </summary>
        public void SetConnectionTimeoutFactor(string connectionTimeoutFactor)
        {
            connectionTimeoutFactor = connectionTimeoutFactor.Replace(',', '.');

            if (double.TryParse(connectionTimeoutFactor, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double timeout))
            {
                _connectionTimeoutFactor = timeout;
            }
        }

        /// <summary>
        /// Also called by the connect methods when the token hardware type is 2 or 8.
        /// </summary>
        public void SetAccessCodeCalculationType(AccessCodeCalculationType calculationType)
        {
            _connectionService.SetAccessCodeCalculationType(calculationType);
        }

        public ISocket Socket
        {
            get
            {
                return _connectionService.GetSocket;
            }
        }

        /// <summary>
        /// Managed overload that stores the delegate as given; any listener registered earlier is
        /// replaced.
        /// </summary>
        public void SetConnectionStateChangedEventListener(SpsStateChangedEvent callbackPointer)
        {
            this._connectionStateChangedEvent = callbackPointer;
        }

        /// <summary>
        /// Wraps an unmanaged function pointer, passed as an int, in a delegate of the listener
        /// type. The native function must stay callable for as long as the listener may be invoked.
        /// </summary>
        public void SetConnectionStateChangedEventListener(int callbackPointer)
        {
            this._connectionStateChangedEvent = (SpsStateChangedEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(SpsStateChangedEvent));
        }

        /// <summary>
        /// Same wrapping as above. This listener receives the system code and an error from
        /// PostRetrieveSystemCodeCallback.
        /// </summary>
        public void SetRetrieveSystemCodeEventListener(int callbackPointer)
        {
            this._retrieveSystemCodeEvent = (RetrieveSystemCodeEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RetrieveSystemCodeEvent));
        }

        /// <summary>
        /// SetAccessLevel requires this listener and throws while it is still null.
        /// </summary>
        public void SetAccessCodeEventListener(int callbackPointer)
        {
            this._setAccessCodeEvent = (SetAccessCodeEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(SetAccessCodeEvent));
        }

        public void SetAccessCodeEventListener(SetAccessCodeEvent callback)
        {
            this._setAccessCodeEvent = callback;
        }

        /// <summary>
        /// SetBaudrate invokes this listener with null after a successful rate change.
        /// </summary>
        public void SetBaudrateEventListener(int callbackPointer)
        {
            this._setBaudrateEvent = (SetBaudrateEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(SetBaudrateEvent));
        }

        /// <summary>
        /// The lines before the try run on every call, but the configuration block runs only while
        /// no reconnect agent exists. A second call on the same instance therefore skips the
        /// controller type, access-code type, language, certificate and PrepareConnectEthernet
        /// steps, so a new ip or license path is not applied, and it just triggers the existing
        /// agent.
        /// </summary>
        public void ConnectEthernetAsync(SculiControllerType controllerType, string ip, int port, int tokenHardwareType, string pathToLicenseFile, string certificateSerialNumber, string iSoLanguage)
        {
            _sculiConnectionState = MComSculiConnectionState.Disconnected;
            _connectionType = Welvalia.MCom.CommunicationLayer.Impl.Connection.ConnectionType.Ethernet;

            // The watchdog is reset to 3 s on every call before scaling, so with factor 2 it
            // becomes 6 s each time. The other Ethernet timeouts are scaled from whatever value
            // the configuration currently holds.
            _connectionService.GetConfiguration().SpsEthernetWatchdogTimeoutSeconds = 3;

            PrepareEthernetTimeouts();
            _port = port;

            try
            {
                if (_reconnectAgent == null)
                {
                    // Only CtMaster5 selects MC5; every other controller type, UEC3 included, is
                    // set as MC4.
                    if (controllerType == SculiControllerType.CtMaster5)
                    {
                        _communicationSession.GetCommunicationService().
                            SetControllerType(Welvalia.MCom.SpsMonitoring.ControllerType.MC5);
                    }
                    else
                    {
                        _communicationSession.GetCommunicationService().
                            SetControllerType(Welvalia.MCom.SpsMonitoring.ControllerType.MC4);
                    }

                    // Token hardware type 2 selects Master4 and 8 selects Master5; any other value
                    // leaves the previously set calculation type in place.
                    switch (tokenHardwareType)
                    {
                        case 2:
                            SetAccessCodeCalculationType(AccessCodeCalculationType.Master4);
                            break;
                        case 8:
                            SetAccessCodeCalculationType(AccessCodeCalculationType.Master5);
                            break;
                    }

                    _communicationSession.GetCommunicationService().Configuration.DoVarxFileDownload = false;

                    _communicationSession.GetConnectionService().GetConfiguration().VariableDescriptionLanguage =
                        iSoLanguage;

                    // With no serial number, null is passed as the certificate. Otherwise the
                    // certificate is looked up by its serial number through McomSecurity.
                    IUserCertificate userCertificate = null;
                    if (certificateSerialNumber != null)
                    {
                        McomSecurity mcomSecurity = new McomSecurity();
                        userCertificate = mcomSecurity.GetUserCertificateFromSerialNumber(certificateSerialNumber);
                    }
                    _communicationSession.GetConnectionService().PrepareConnectEthernet(
                        ip, port, true, pathToLicenseFile, userCertificate, null);

                    _reconnectAgent = new ReconnectAgent(_communicationSession, 2000);
                }

                // The connect attempt itself is started by the agent's Trigger, not by
                // PrepareConnectEthernet.
                _reconnectAgent.Trigger();
            }
            catch (AggregateException e)
            {
                // A failure wrapped in an AggregateException reaches the client as an Error state,
                // carrying the runtime error of the inner MComException.
                MComException exception = (MComException)e.InnerException;

                FireConnectionStateChangedEvent(MComSculiConnectionState.Error, new MComSculiRunTimeError(exception.RuntimeError));
            }
            catch (Exception exception)
            {
                // Any other exception is only logged, so the client gets no state callback for it.
                Logger.GetInstance().Error(this, exception.ToString());
            }
        }

        /// <summary>
        /// The socket connect timeout is set to 1 s on every call and is never scaled. The three
        /// SPS timeouts are scaled only when the factor differs from 1. For example, factor 0.5
        /// turns the 3 s watchdog into Convert.ToInt32(1.5) = 2 s.
        /// </summary>
        private void PrepareEthernetTimeouts()
        {
            _connectionService.GetConfiguration().EthernetSocketConnectTimeoutSeconds = 1;
            if (_connectionTimeoutFactor != 1)
            {
                _connectionService.GetConfiguration().SpsEthernetConnectTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SpsEthernetConnectTimeoutSeconds);
                _connectionService.GetConfiguration().SpsEthernetEnqAckTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SpsEthernetEnqAckTimeoutSeconds);
                _connectionService.GetConfiguration().SpsEthernetWatchdogTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SpsEthernetWatchdogTimeoutSeconds);
            }
        }

        /// <summary>
        /// Read and write timeouts are scaled first, because the probe time and the serial connect
        /// timeout are derived from their scaled values. Example: a scaled read of 2 s and a scaled
        /// write of 2 s give a probe of 4000 ms and a connect timeout of 4000 * 4 / 1000 = 16 s.
        /// </summary>
        private void PrepareSerialTimeouts()
        {
            if (_connectionTimeoutFactor != 1)
            {
                _connectionService.GetConfiguration().SerialSocketReadTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SerialSocketReadTimeoutSeconds);
                _connectionService.GetConfiguration().SerialSocketWriteTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SerialSocketWriteTimeoutSeconds);
                // These values are time in seconds for probe connection for each baudrate. Because we decrease read and write timeout, time for readChar forState Disconnected is reduced.
                // In worst case this would reduce time to 1 + 1 sec => Therefore this factorial.
                _connectionService.GetConfiguration().SerialSocketProbeStateTimeoutMilliseconds =
                    (_connectionService.GetConfiguration().SerialSocketReadTimeoutSeconds + _connectionService.GetConfiguration().SerialSocketWriteTimeoutSeconds) * 1000;

                // The connect timeout is derived rather than scaled: it is four probe periods in
                // seconds. Since read and write are each at least 1 s after
                // GetValidatedTimeoutValue, it is at least 8 s in this branch.
                _connectionService.GetConfiguration().SpsSerialConnectTimeoutSeconds = _connectionService.GetConfiguration().SerialSocketProbeStateTimeoutMilliseconds * 4 / 1000;
                _connectionService.GetConfiguration().SpsSerialEnqAckTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SpsSerialEnqAckTimeoutSeconds);
                _connectionService.GetConfiguration().SpsSerialWatchdogTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SpsSerialWatchdogTimeoutSeconds);
            }
        }

        /// <summary>
        /// When the factor differs from 1, all seven lidat timeouts are scaled. Each one is read
        /// from the configuration and the scaled value is written back.
        /// </summary>
        private void PrepareLidatTimeouts()
        {
            if (_connectionTimeoutFactor != 1)
            {
                _connectionService.GetConfiguration().LidatBridgeConnectTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().LidatBridgeConnectTimeoutSeconds);
                _connectionService.GetConfiguration().LidatVpnSocketConnectTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().LidatVpnSocketConnectTimeoutSeconds);
                _connectionService.GetConfiguration().LidatVpnConnectTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().LidatVpnConnectTimeoutSeconds);
                _connectionService.GetConfiguration().LidatSerialSocketClearTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().LidatSerialSocketClearTimeoutSeconds);

                _connectionService.GetConfiguration().SpsLidatWatchdogTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SpsLidatWatchdogTimeoutSeconds);
                _connectionService.GetConfiguration().SpsLidatConnectTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SpsLidatConnectTimeoutSeconds);
                _connectionService.GetConfiguration().SpsLidatEnqAckTimeoutSeconds = GetValidatedTimeoutValue(_connectionService.GetConfiguration().SpsLidatEnqAckTimeoutSeconds);
            }
        }

        /// <summary>
        /// Multiplies by the factor and rounds with Convert.ToInt32, which rounds to the nearest
        /// integer and sends halves to the even one, so 5 s at factor 0.5 gives 2.5, stored as 2. A
        /// result of 0 is raised to 1, for example 3 s at factor 0.1, where 0.3 rounds to 0.
        /// </summary>
        private int GetValidatedTimeoutValue(int timeoutSeconds)
        {
            int calculatedSeconds = Convert.ToInt32(timeoutSeconds * _connectionTimeoutFactor);

            // Prevent timeout values to be zero. Would cause endless Thread.Sleep(0);
            if (calculatedSeconds == 0)
            {
                return 1;
            }
            return calculatedSeconds;
        }

        /// <summary>
        /// Unlike the Ethernet path, every call reconfigures the service and creates a new
        /// ReconnectAgent. The BeforePrepareSocket handler is attached on each call, and Disconnect
        /// detaches it.
        /// </summary>
        public void ConnectSerialAsync(int port, int preferedBaudrate, int tokenHardwareType, string pathToLicenseFile, string certificateSerialNumber, string iSoLanguage)
        {
            _sculiConnectionState = MComSculiConnectionState.Disconnected;
            _connectionType = Welvalia.MCom.CommunicationLayer.Impl.Connection.ConnectionType.Serial;

            PrepareSerialTimeouts();
            _baudratePreferred = preferedBaudrate;
            _port = port;

            try
            {
                // Logs _baudRate, the last confirmed rate, not the preferred rate passed in.
                Logger.GetInstance().Info(this, "Starting serial connection with " + _baudRate + " baud.");
                
                ((Welvalia.MCom.CommunicationLayer.Impl.Connection.ConnectionService)_connectionService).BeforePrepareSocketEvent += BeforePrepareSocket;

                switch (tokenHardwareType)
                {
                    case 2:
                        SetAccessCodeCalculationType(AccessCodeCalculationType.Master4);
                        break;
                    case 8:
                        SetAccessCodeCalculationType(AccessCodeCalculationType.Master5);
                        break;
                }

                _communicationSession.GetConnectionService().GetConfiguration().DoVarxFileDownload = false;

                _communicationSession.GetConnectionService().GetConfiguration().VariableDescriptionLanguage = iSoLanguage;

                IUserCertificate userCertificate = null;
                if (certificateSerialNumber != null)
                {
                    McomSecurity mcomSecurity = new McomSecurity();
                    userCertificate = mcomSecurity.GetUserCertificateFromSerialNumber(certificateSerialNumber);
                }
                // The preferred rate goes to the service here; _baudRate changes only through
                // SetBaudrate.
                _communicationSession.GetConnectionService().PrepareConnectSerial(_baudratePreferred, _port,
                    true, pathToLicenseFile, userCertificate, null);

                _reconnectAgent = new ReconnectAgent(_communicationSession, 1000);
                _reconnectAgent.Trigger();
            }
            catch (Exception exception)
            {
                // If the inner exception of any exception is an MComException, its runtime error
                // is reported; anything else is reported as SocketErrorInternalError. Unlike the
                // Ethernet path, every failure here reaches the state callback.
                if (exception.InnerException is MComException runtimeError)
                {
                    FireConnectionStateChangedEvent(MComSculiConnectionState.Error, new MComSculiRunTimeError(runtimeError.RuntimeError));
                }
                else
                {
                    FireConnectionStateChangedEvent(MComSculiConnectionState.Error, new MComSculiRunTimeError(new MComRuntimeError(ConnectionError.SocketErrorInternalError)));
                }
            }            
        }

        /// <summary>
        /// Handler for the service's BeforePrepareSocketEvent. It resets the serial line through
        /// ClearComPort and reports failures through the state callback instead of rethrowing them
        /// to the code that raised the event.
        /// </summary>
        private void BeforePrepareSocket(object sender)
        {
            try
            {
                ClearComPort();
            }
            catch (UnauthorizedAccessException)
            {
                // SerialPort.Open throws UnauthorizedAccessException when access to the port is
                // denied, for example while another process holds it. That case is reported as
                // SerialPortOpenError.
                MComException exception = new MComException(new MComRuntimeError(ConnectionError.SerialPortOpenError));
                FireConnectionStateChangedEvent(MComSculiConnectionState.Error, new MComSculiRunTimeError(exception.RuntimeError));
            }
            catch (Exception exception)
            {
                // An AggregateException with an inner exception is reported with that inner
                // MComException's error; any other failure becomes SocketErrorInternalError.
                if (exception is AggregateException && exception.InnerException != null)
                {
                    MComException runtimeError = (MComException)exception.InnerException;
                    FireConnectionStateChangedEvent(MComSculiConnectionState.Error, new MComSculiRunTimeError(runtimeError.RuntimeError));
                }
                else
                {
                    FireConnectionStateChangedEvent(MComSculiConnectionState.Error, new MComSculiRunTimeError(new MComRuntimeError(ConnectionError.SocketErrorInternalError)));
                }
            }
        }

        /// <summary>
        /// Sends the logout sequence at each of five rates, so a controller listening at any one of
        /// them receives it at its own rate. Afterwards the service and the checked channel both
        /// start at 19200. Each ClearPort call waits about 800 ms, so this step takes roughly 4 s
        /// before ClearChannel adds its own waits.
        /// </summary>
        private void ClearComPort()
        {
            ClearPort(9600);
            ClearPort(19200);
            ClearPort(38400);
            ClearPort(57600);
            ClearPort(115200);

            int preferedStartBaudrate = 19200;
            // Puts the service on 19200, the same rate the channel is probed at next.
            _connectionService.Baudrate(preferedStartBaudrate, false);

            ClearChannel(preferedStartBaudrate);
        }

        /// <summary>
        /// Opens the port with 8N1 framing, no handshake and DTR/RTS raised, sends one carriage
        /// return and checks the reply to tell a UEC3 prompt from any other. The finally block
        /// always closes the port, but an exception from Open escapes before the try and reaches
        /// BeforePrepareSocket's handlers.
        /// </summary>
        private void ClearChannel(int baudrate)
        {
            SerialPort port = new SerialPort
            {
                BaudRate = baudrate,
                DataBits = 8,
                StopBits = StopBits.One,
                Parity = Parity.None,
                PortName = "COM" + _port,
                Handshake = Handshake.None,
                DtrEnable = true,
                RtsEnable = true,
                Encoding = Encoding.ASCII,
                ReadBufferSize = 1024 * 1024,
                WriteBufferSize = 1024 * 1024
            };

            port.Open();
            try
            {
                // Waits 400 ms after opening, then discards anything already buffered in both
                // directions, so only the reply to the carriage return is read.
                Thread.Sleep(400);

                Logger.GetInstance().Info(this, "Clearing serial channel @ " + baudrate);

                port.DiscardOutBuffer();
                port.DiscardInBuffer();

                // Clear controller only with new line
                
                byte[] request1 = Encoding.ASCII.GetBytes("\r");
                port.Write(request1, 0, request1.Length);

                // ReadExisting returns only what has arrived so far without blocking, so this 100
                // ms pause sets how long the reply has to come in.
                Thread.Sleep(100);
                var receivedData = "";
                receivedData = port.ReadExisting();
                
                Logger.GetInstance().Info(this, "Wrote 0x0d, got=" + receivedData);
                
                // A reply containing UEC3 is drained in 100 ms steps, and the loop ends only when
                // a read comes back empty.
                if (receivedData.Contains("UEC3"))
                {
                    Logger.GetInstance().Info(this, "Detected UEC3 controller at prompt, received data=" + receivedData);

                    Thread.Sleep(100);
                    string dataToClear = port.ReadExisting();
                    while (!dataToClear.Equals(""))
                    {
                        Logger.GetInstance().Info(this, "Wait for cleared UEC3 controller prompt..." + dataToClear);

                        Thread.Sleep(100);
                        dataToClear = port.ReadExisting();
                    }
                }                                    
                else
                {
                    // Any reply without UEC3, no reply at all included, is logged as a Master4
                    // prompt.
                    Logger.GetInstance().Info(this, "Detected Master4 controller at prompt");
                }
                
                // One last non-blocking read, used only for logging.
                receivedData = port.ReadExisting();

                Logger.GetInstance().Info(this, "Received data at prompt=" + receivedData);
            }
            finally
            {
                port.Close();
            }
        }

        /// <summary>
        /// Opens the port at the given rate with the same settings as ClearChannel, writes the
        /// logout sequence once and closes the port again; nothing is read back.
        /// </summary>
        private void ClearPort(int baudrate)
        {
            SerialPort port = new SerialPort
            {
                BaudRate = baudrate,
                DataBits = 8,
                StopBits = StopBits.One,
                Parity = Parity.None,
                PortName = "COM" + _port,
                Handshake = Handshake.None,
                DtrEnable = true,
                RtsEnable = true,
                Encoding = Encoding.ASCII,
                ReadBufferSize = 1024 * 1024,
                WriteBufferSize = 1024 * 1024
            };

            port.Open();

            try
            {
                // Waits 400 ms after opening before writing; together with the wait after the
                // write, each call takes about 800 ms.
                Thread.Sleep(400);

                Logger.GetInstance().Info(this, "Sending LO to logout from Sps-Protocol on " + baudrate + " bauds.");

                //UEC3 needs esc-character -> "exit\r\x1b\LO\r\"
                byte[] request = System.Text.Encoding.ASCII.GetBytes("exit\r\x1b"+"LO\r");
                port.Write(request, 0, request.Length);

                // Collecting time lost difference on Master4 while waiting.
                Thread.Sleep(400);
            }
            finally
            {
                port.Close();
            }
        }

        /// <summary>
        /// Returns a new wrapper on each call, and every such wrapper shares this instance's
        /// session.
        /// </summary>
        public IMComSculiLidatConnection GetLidatConnection()
        {
            return new MComSculiLidatConnection(_communicationSession);
        }

        /// <summary>
        /// Starts the teleservice connect without waiting for it. A continuation reports
        /// LidatConnectionConnected or an error, and that continuation is skipped if
        /// CancelConnecting cancels the token before it starts.
        /// </summary>
        private void ConnectTeleservice(string shortLiuid, string eTokenPassword, string pathToLicenseFile, string certificateSerialNumber, string iSoLanguage)
        {
            _communicationSession.GetConnectionService().GetConfiguration().VariableDescriptionLanguage = iSoLanguage;

            _sculiConnectionState = MComSculiConnectionState.Disconnected;
            _connectionType = Welvalia.MCom.CommunicationLayer.Impl.Connection.ConnectionType.Teleservice;

            PrepareLidatTimeouts();

            try
            {
                _cancellationToken = new CancellationTokenSource();

                // When no serial number is given, an empty X509Certificate2 is passed instead of
                // null.
                System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2();
                if (certificateSerialNumber != null)
                {
                    McomSecurity mcomSecurity = new McomSecurity();
                    IUserCertificate userCertificate = mcomSecurity.GetUserCertificateFromSerialNumber(certificateSerialNumber);
                    x509Certificate = userCertificate.GetX509Certificate();
                }

                Task<int> connectTask = _communicationSession.GetCommunicationService().
                    ConnectTeleserviceAsync(shortLiuid, _cancellationToken.Token, x509Certificate, eTokenPassword, pathToLicenseFile);

                connectTask.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        // A faulted task's Exception is an AggregateException, so SignalError
                        // examines the exception it wraps.
                        SignalError(t.Exception);
                    }
                    else
                    {
                        FireConnectionStateChangedEvent(MComSculiConnectionState.LidatConnectionConnected, null);
                    }

                    Logger.GetInstance().Info(this, "Teleservice connected");
                }, _cancellationToken.Token);
            }
            catch (Exception e)
            {
                Logger.GetInstance().Error(this, e.Message);
                // Exceptions thrown before the task exists take the same SignalError path as a
                // faulted task.
                SignalError(e);
            }
        }

        /// <summary>
        /// Uses the inner exception only when it is itself an MComRuntimeError; every other case, a
        /// null exception included, becomes UnknownTeleserviceBridgeError. The client always
        /// receives LidatConnectionError here, not the generic Error state.
        /// </summary>
        private void SignalError(Exception exception)
        {
            MComSculiRunTimeError runtimeError;
            if (exception != null && exception.InnerException != null &&
                (exception.InnerException is MComRuntimeError))
            {
                MComRuntimeError error = (MComRuntimeError)exception.InnerException;
                runtimeError = new MComSculiRunTimeError(error);
            }
            else
            {
                MComRuntimeError builtUnknownError = new MComRuntimeError(ConnectionError.UnknownTeleserviceBridgeError);
                MComException staticLayerException = new MComException(builtUnknownError);
                runtimeError = new MComSculiRunTimeError(staticLayerException.RuntimeError);
            }
            Logger.GetInstance().Error(this, "Failed to establish Connection to Lidat-Machine: " + exception);
            try
            {
                FireConnectionStateChangedEvent(MComSculiConnectionState.LidatConnectionError, runtimeError);
            }
            catch (Exception e)
            {
                Logger.GetInstance().Error(this, "Unknown MCOM-Sculi-Layer error: " + e);
            }
        }

        public void ConnectToLidatMachineEthernetAsync(string shortLiuid, string eTokenPassword, string pathToLicenseFile, string certificateSerialNumber, string iSoLanguage)
        {
            // Public entry point for the teleservice connect; all the work happens in
            // ConnectTeleservice.
            ConnectTeleservice(shortLiuid, eTokenPassword, pathToLicenseFile, certificateSerialNumber, iSoLanguage);
        }

        /// <summary>
        /// Detaches this wrapper's handlers from the lidat connection and drops the cancellation
        /// source, so CancelConnecting does nothing afterwards. Any exception raised while
        /// detaching is logged at info level and swallowed.
        /// </summary>
        private void ReleaseLidatEvents()
        {
            try
            {
                Logger.GetInstance().Info(this, "Releasing lidat Events");
                _lidatConnection.LidatConnectionStateChangedEvent -= TransportConnectionStateChanged1;

                _cancellationToken = null;

                if (_sessionTraceRecorder != null)
                {
                    _lidatConnection.DiagnosticDataReceivedEvent -= _sessionTraceRecorder.DataReceived;
                    _lidatConnection.DiagnosticDataSentEvent -= _sessionTraceRecorder.DataSend;
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance().Info(this, "Could not release sculi events: " + e);
            }
        }
        
        public string ActiveTicketId
        {
            get
            {
                return _activeTeleserviceTicket;
            }
        }

        /// <summary>
        /// Maps each transport state to a client state. States left at None are not forwarded,
        /// among them Connected, ConnectionOpening, ConnectionBlocked, WaitToBeCalled, the lidat
        /// bridge connected, VPN and reconnecting states, and any state not listed. Only the Error
        /// state carries a runtime error.
        /// </summary>
        private void TransportConnectionStateChanged1(object sender, ConnectionStateChangedEventArgs args)
        {
            MComSculiConnectionState connectionState = MComSculiConnectionState.None;
            MComSculiRunTimeError runtimeError = null;
            try
            {
                switch (args.State)
                {
                    case ConnectionState.Error:
                        {
                            runtimeError = new MComSculiRunTimeError(args.Error);
                            connectionState = MComSculiConnectionState.Error;
                            break;
                        }
                    case ConnectionState.ConnectedToLidat:
                        {
                            break;
                        }
                    // Lidat Connection
                    case ConnectionState.LidatBridgeSocketInit:
                        {
                            connectionState = MComSculiConnectionState.LidatConnectionInit;
                            break;
                        }
                    case ConnectionState.LidatBridgeSocketReady:
                        {
                            connectionState = MComSculiConnectionState.LidatConnectionReady;
                            break;
                        }
                    case ConnectionState.LidatBridgeConnectToMachine:
                        {
                            connectionState = MComSculiConnectionState.LidatConnectToMachine;
                            break;
                        }
                    case ConnectionState.WaitingForLidatMachine:
                        {
                            connectionState = MComSculiConnectionState.WaitForMachineConnectToBridge;
                            break;
                        }
                       
                    case ConnectionState.Connecting:
                        {
                            connectionState = MComSculiConnectionState.Connecting;
                            break;
                        }
                    case ConnectionState.LidatBridgeSocketConnected:
                        {
                            connectionState = MComSculiConnectionState.SocketConnected;
                            break;
                        }
                    case ConnectionState.LidatBridgeHeaderSend:
                        {
                            connectionState = MComSculiConnectionState.BridgeHeaderSend;
                            break;
                        }
                    // "Connected" state during teleservice connecting
                    case ConnectionState.LidatBridgeMachineConnected:
                        {
                            connectionState = MComSculiConnectionState.LidatConnectionConnected;
                            break;
                        }
                    case ConnectionState.LidatBridgeConnected:
                    case ConnectionState.LidatBridgeVpnConnected: break;
                    case ConnectionState.LidatBridgeControllerDetected:
                        {
                            connectionState = MComSculiConnectionState.ControllerDetected;
                            break;
                        }
                    // Connecting, Polling and PollingScan all reach the client as Connecting.
                    case ConnectionState.Polling:
                        {
                            connectionState = MComSculiConnectionState.Connecting;
                            break;
                        }
                    case ConnectionState.Connected:
                        {
                            break;
                        }
                    case ConnectionState.PollingScan:
                        {
                            connectionState = MComSculiConnectionState.Connecting;
                            break;
                        }
                    case ConnectionState.ConnectionOpening: break;
                    case ConnectionState.ConnectionBlocked:
                        {
                            break;
                        }
                    case ConnectionState.ConnectionStarting: break;
                    // The client's Connected state comes from ConnectionOpen, not from the
                    // transport's Connected state.
                    case ConnectionState.ConnectionOpen:
                        {
                            connectionState = MComSculiConnectionState.Connected;
                            break;
                        }
                    case ConnectionState.WaitToBeCalled: break;
                    case ConnectionState.ConnectionClosing:
                        {
                            connectionState = MComSculiConnectionState.Disconnecting;
                            break;
                        }
                    case ConnectionState.ConnectionNotConnected:
                        {
                            connectionState = MComSculiConnectionState.Disconnected;
                            break;
                        }
                    case ConnectionState.LidatBridgeReconnecting: break;
                }
                if (connectionState != MComSculiConnectionState.None) //For current states which doesn't have equivalent in MComSculi layer
                {
                    FireConnectionStateChangedEvent(
                        connectionState,
                        runtimeError);

                    string connectionStateType = Enum.GetName(typeof(MComSculiConnectionState), connectionState);
                    Logger.GetInstance().Info(this, $"TransportConnectionStateChanged1 -> {connectionStateType}");
                }
            }
            catch (Exception exception)
            {
                // Exceptions from mapping or logging are logged here and not passed back to the
                // service that raised the event.
                Logger.GetInstance().Error(this, "Exception in TransportConnectionStateChangedClient: " + exception.Message);
            }
        }

        /// <summary>
        /// Does nothing when no listener is set. Exceptions thrown by the listener are logged at
        /// info level, so a failing client callback does not interrupt the code that reported the
        /// state.
        /// </summary>
        private void FireConnectionStateChangedEvent(MComSculiConnectionState sculiConnectionState, MComSculiRunTimeError mComSculiRunTimeError)
        {
            if (_connectionStateChangedEvent != null)
            {
                try
                {
                    _connectionStateChangedEvent.Invoke(sculiConnectionState, mComSculiRunTimeError);
                }
                catch (Exception e)
                {
                    Logger.GetInstance().Info(this, "FireConnectionStateChangedEvent raised an exception " + e.Message);
                }
            }
        }

        /// <summary>
        /// Blocks until the rate change completes. For UEC3, rates above 38400 are capped, so a
        /// request for 115200 is sent and stored as 38400.
        /// </summary>
        public void SetBaudrate(int baudrate)
        {
            int baudrate_temp = baudrate;
            //Test for baudrates not supported on UEC3, change baudrate if neccessary
            try
            {
                if (_connectionService.ControllerType == Welvalia.MCom.SpsMonitoring.ControllerType.UEC3 && baudrate > 38400)
                {
                    baudrate_temp = 38400;
                }

                Logger.GetInstance().Info(this, "Set baudrate for Sculi serial connection to " + baudrate_temp);
                Task<int> baudrateTask = _connectionService.WriteConfigureCommandSetBaudrateAsync(baudrate_temp.ToString());
                // Wait rethrows a task failure as an AggregateException, which the catch below
                // reports as an Error state.
                baudrateTask.Wait();
                if (!baudrateTask.IsFaulted)
                {
                    // The stored rate changes only after a successful write; then the baud rate
                    // listener, if one is set, receives null as its error.
                    _baudRate = baudrate_temp;
                    if (_setBaudrateEvent != null)
                    {
                        _setBaudrateEvent.Invoke(null);
                    }
                }
                else
                {
                    if (baudrateTask.Exception != null)
                    {
                        MComException runtimeError = (MComException)baudrateTask.Exception.InnerException;
                        _setBaudrateEvent.Invoke(new MComSculiRunTimeError(runtimeError.RuntimeError));
                    }
                }
            }
            catch (AggregateException e)
            {
                MComException runtimeError = (MComException)e.InnerException;

                FireConnectionStateChangedEvent(MComSculiConnectionState.Error, new MComSculiRunTimeError(runtimeError.RuntimeError));
                // After the error is reported, the lidat event handlers are detached.
                ReleaseLidatEvents();
            }
        }

        public bool Connected
        {
            get
            {
                return _communicationSession.IsConnected;
            }
        }

        public bool LoggedIn
        {
            get { return _loggedIn; }
        }

        /// <summary>
        /// Every path reads the service's LIUID again; only for UEC3 can a field be patched.
        /// </summary>
        public string Liuid
        {
            get
            {
                // The EMT changed the liuid-response which results into an IndexOutOfRangeException. 8. Field (CountOfInstalledMcAxes) empty is interpreted as 0.
                if (_connectionService.ControllerType == Welvalia.MCom.SpsMonitoring.ControllerType.UEC3)
                {
                    // Fields are split on ':' with the record type at index 0. For example,
                    // PME1.ID:a:b:c:d:e:f:g::h has an empty field 8 and becomes
                    // PME1.ID:a:b:c:d:e:f:g:0:h.
                    String[] liuidSplit = _connectionService.Liuid.Split(':');
                    if (liuidSplit[0].Equals("PME1.ID") && liuidSplit[8].Equals(""))
                    {
                        liuidSplit[8] = "0";
                        return CreateValidLiuid(liuidSplit);
                    }
                    else
                    {
                        // The PME1.ID2 layout holds the same field at index 10. Both rebuilt
                        // values return before the comma-to-point replacement below, so any commas
                        // in them are kept.
                        if (liuidSplit[0].Equals("PME1.ID2") && liuidSplit[10].Equals(""))
                        {
                            liuidSplit[10] = "0";
                            return CreateValidLiuid(liuidSplit);
                        }
                    }
                }
                //Sculi and MComWin should return Liuid with floating point ".", because Liuid must be the same in upper and lower layer
                return _connectionService.Liuid.Replace(',', '.');
            }
        }

        /// <summary>
        /// Rejoins the fields with ':' and no trailing separator: A, B, C becomes A:, then A:B:,
        /// then A:B:C. A one-element array returns that element followed by ':'.
        /// </summary>
        private static string CreateValidLiuid(string[] buffer)
        {
            string liuid = buffer[0] + ":";
            for (int i = 1; i < buffer.Length; i++)
            {
                liuid = i < (buffer.Length - 1) ? liuid + buffer[i] + ":" : liuid + buffer[i];
            }
            return liuid;
        }

        /// <summary>
        /// Blocks the caller until the code has been read; a failed read surfaces from Wait as an
        /// AggregateException to the caller.
        /// </summary>
        public string SystemCode
        {
            get
            {
                Task<string> systemCodeTask = _communicationSession.GetConnectionService().RetrieveSystemCodeAsync();
                systemCodeTask.Wait();
                return systemCodeTask.Result;
            }
        }

        /// <summary>
        /// Non-blocking variant whose result reaches the system code listener from a continuation.
        /// The catch sees only exceptions thrown while the request is being started; later failures
        /// are handled in PostRetrieveSystemCodeCallback.
        /// </summary>
        public void RetrieveSystemCodeFromController()
        {
            try
            {
                Task<string> systemCodeTask = _connectionService.RetrieveSystemCodeAsync();
                systemCodeTask.ContinueWith(t1 => PostRetrieveSystemCodeCallback(systemCodeTask));
            }
            catch (AggregateException e)
            {
                Logger.GetInstance().Error(this, "Retrieve system code from Controller failed: " + e.Message);
            }
        }

        /// <summary>
        /// On success, passes the code with a null error. A faulted task is rethrown as its
        /// AggregateException so the catch reports it with an empty code, but only while the
        /// service is connected and a listener is set; otherwise the failure is dropped.
        /// </summary>
        private void PostRetrieveSystemCodeCallback(Task<string> task)
        {
            try
            {
                if (!task.IsFaulted)
                {
                    if (_retrieveSystemCodeEvent != null)
                    {
                        _retrieveSystemCodeEvent.Invoke(task.Result, null);
                    }
                    else
                    {
                        // This plain Exception is not an AggregateException, so the catch below
                        // does not handle it and it leaves this method.
                        throw new Exception("RetrieveSystemCode event was not set");
                    }

                }
                else
                {
                    if (task.Exception != null)
                    {
                        throw task.Exception;
                    }

                    throw new Exception("SystemCode could not be read from Controller");
                }
            }
            catch (AggregateException e)
            {
                if (_connectionService.IsConnected)
                {
                    if (_retrieveSystemCodeEvent != null)
                    {
                        MComException runtimeError = (MComException)e.InnerException;
                        _retrieveSystemCodeEvent.Invoke(
                        "",
                        new MComSculiRunTimeError(runtimeError.RuntimeError));
                    }
                }
            }
        }

        /// <summary>
        /// Without the access code listener a plain Exception is thrown, and it reaches the caller
        /// because the catch handles only AggregateException. With the listener set, the code is
        /// written asynchronously and PostSetAccessLevel reports the outcome.
        /// </summary>
        public void SetAccessLevel(string accessCode)
        {
            Logger.GetInstance().Info(this, "SetAccessLevel requested");

            try
            {
                if (_setAccessCodeEvent != null)
                {
                    Task<int> accessLevelTask = _connectionService.WriteAccessCodeAsync(accessCode);
                    accessLevelTask.ContinueWith(t1 => PostSetAccessLevel(accessLevelTask, accessCode));
                }
                else
                {
                    throw new Exception("AccessLevel event was not set. Set it with method SetAccessCodeEventListener(...)");
                }
            }
            catch (AggregateException e)
            {
                DispatchSculiMessage.ThrowApplicationException(e, "Set access level on Controller failed.");
            }
        }

        public void SetAccessLevelForInterface(string interfaceName, string accessCode)
        {
            try
            {
                // For code 1234 and interface eth0 the command sent is level /c "1234" eth0. A
                // UEC3 retry in PostSetAccessLevel goes through SetAccessLevel, which writes the
                // code with WriteAccessCodeAsync rather than resending this command.
                Task<int> accessLevelTask = _communicationSession.GetActionService().WriteActionAsync("level /c \"" + accessCode + "\" " + interfaceName, false);
                accessLevelTask.ContinueWith(t1 => PostSetAccessLevel(accessLevelTask, accessCode));
            }
            catch (AggregateException e)
            {
                DispatchSculiMessage.ThrowApplicationException(e, "Set access level on Controller failed.");
            }
        }

        /// <summary>
        /// On success the access code listener receives null. After a UEC3 failure the request is
        /// retried while the counter is below 3, so three retries follow the first failure, and the
        /// next failure closes the session. Other controller types report SetAccessCodeError at
        /// once.
        /// </summary>
        private void PostSetAccessLevel(Task task, string accessCode)
        {
            try
            {
                if (!task.IsFaulted)
                {
                    _setAccessCodeEvent.Invoke(null);
                }
                else
                {
                    // UEC3-Tryouts for setting access level during starting sculi connection.
                    if (ControllerType == SculiControllerType.CtUEC3)
                    {
                        // This branch runs only when ControllerType, read at failure time, reports
                        // CtUEC3. While disconnected that property returns CtUnknown, so the
                        // failure goes to the other branch.
                        if (task.Exception != null)
                        {
                            if (_accesCodeUec3TryCount < 3)
                            {
                                Logger.GetInstance().Warning(this, "Setting access level while connectiing to UEC3 failed due to ");
                                // Each retry increments the counter before calling SetAccessLevel
                                // again, and that call's result comes back to this method.
                                _accesCodeUec3TryCount++;
                                this.SetAccessLevel(accessCode);
                            }
                            else
                            {
                                // Retries exhausted: the state is set to Disconnected and the
                                // session is closed before the client hears of the error.
                                _sculiConnectionState = MComSculiConnectionState.Disconnected;
                                _communicationSession.Close();
                                MComException exception = (MComException)task.Exception.InnerException;

                                FireConnectionStateChangedEvent(MComSculiConnectionState.SetAccessCodeError, new MComSculiRunTimeError(exception.RuntimeError));
                            }
                        }
                        else
                        {
                            MComRuntimeError builtInError = new MComRuntimeError(new MComError("", "", 0, "AccessCode could not be set on Controller due to unknown error", "", ""));
                            FireConnectionStateChangedEvent(MComSculiConnectionState.SetAccessCodeError, new MComSculiRunTimeError(builtInError));
                        }
                    }
                    else
                    {
                        if (task.Exception != null)
                        {
                            MComException runtimeError = (MComException)task.Exception.InnerException;
                            FireConnectionStateChangedEvent(MComSculiConnectionState.SetAccessCodeError, new MComSculiRunTimeError(runtimeError.RuntimeError));
                        }
                        else
                        {
                            MComRuntimeError builtInError = new MComRuntimeError(new MComError("", "", 0, "AccessCode could not be set on Controller due to unknown error", "", ""));
                            FireConnectionStateChangedEvent(MComSculiConnectionState.SetAccessCodeError, new MComSculiRunTimeError(builtInError));
                        }
                    }
                }
            }
            catch (AggregateException e)
            {

                // An AggregateException raised while the result is being handled is reported only
                // when it wraps an MComException; otherwise it is just logged.
                if (e.InnerException != null && (e.InnerException is MComException))
                {
                    MComException runtimeError = (MComException)e.InnerException;
                    FireConnectionStateChangedEvent(MComSculiConnectionState.SetAccessCodeError, new MComSculiRunTimeError(runtimeError.RuntimeError));

                }
                else
                {
                    Logger.GetInstance().Error(this, "Set access level on Controller failed:" + e);
                }
            }
        }

        public bool LiuidChanged()
        {
            // Returns false while disconnected, without consulting the service's flag.
            if (_connectionService.IsConnected)
            {
                return _connectionService.LiuidChanged;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Affects only a teleservice connect started by ConnectToLidatMachineEthernetAsync. Does
        /// nothing if no such connect was started or if ReleaseLidatEvents has already dropped the
        /// source.
        /// </summary>
        public void CancelConnecting()
        {
            if (_cancellationToken != null)
            {
                _cancellationToken.Cancel();
            }
        }

        /// <summary>
        /// Clears all four callbacks before tearing down, so state changes raised while the lidat
        /// connection disconnects or the agent stops are dropped by
        /// FireConnectionStateChangedEvent's null check. The reconnect agent is stopped but kept,
        /// so a later ConnectEthernetAsync triggers it again without reconfiguring.
        /// </summary>
        public void Disconnect()
        {
            _mcomSculiCommunicationSession.GetVariableProvider().StopVariableReadForceState();
            _connectionStateChangedEvent = null;
            _retrieveSystemCodeEvent = null;
            _setBaudrateEvent = null;
            _setAccessCodeEvent = null;

            if (_lidatConnection != null)
            {
                _lidatConnection.Disconnect();
                ReleaseLidatEvents();
                _lidatConnection = null;
            }

            if (_reconnectAgent != null)
            {
                _reconnectAgent.Stop();
            }
            _connectionService.ConnectionStateChangedEvent -= this.TransportConnectionStateChanged1;
            ((Welvalia.MCom.CommunicationLayer.Impl.Connection.ConnectionService)_connectionService).BeforePrepareSocketEvent -= this.BeforePrepareSocket;
        }

        public bool AccessLevelActivated { get; private set; } = false;

        /// <summary>
        /// Counts UEC3 access code retries in PostSetAccessLevel; once it reaches 3, the next
        /// failure closes the session.
        /// </summary>
        private int _accesCodeUec3TryCount = 0;

        /// <summary>
        /// Maps the service's controller type only while the communication service reports
        /// connected. MC4 is split on the LIUID subclass, where EMT01 gives CtMaster4EMT and
        /// anything else gives CtMaster4MCC. Being disconnected, an unmapped type or any exception
        /// all give CtUnknown.
        /// </summary>
        public SculiControllerType ControllerType
        {
            get
            {
                try
                {
                    if (_communicationSession.GetCommunicationService().IsConnected)
                    {
                        switch (_connectionService.ControllerType)
                        {
                            case Welvalia.MCom.SpsMonitoring.ControllerType.MC4:
                                if (_connectionService.LiuidProvider.ControllerSubClass.Equals("EMT01"))
                                    return SculiControllerType.CtMaster4EMT;
                                else
                                    return SculiControllerType.CtMaster4MCC;
                            case Welvalia.MCom.SpsMonitoring.ControllerType.MC5:
                                return SculiControllerType.CtMaster5;
                            case Welvalia.MCom.SpsMonitoring.ControllerType.UEC3:
                                return SculiControllerType.CtUEC3;
                            default:
                                return SculiControllerType.CtUnknown;
                        }
                    }
                    else
                    {
                        return SculiControllerType.CtUnknown;
                    }
                }
                catch (Exception e)
                {
                    Logger.GetInstance().Error(this, "Exception in get ControllerType: " + e);
                    return SculiControllerType.CtUnknown;
                }
            }
        }

        public int Baudrate
        {
            get
            {
                // Returns the last rate confirmed by SetBaudrate, which is 19200 until the first
                // successful change.
                return _baudRate;
            }
        }

        /// <summary>
        /// Returns 0 without sending a request while the service is disconnected; otherwise it
        /// blocks on the access level request until that request completes.
        /// </summary>
        public int SetControllerUserLevel()
        {
            if (_connectionService.IsConnected)
            {
                // Activate access level
                Task<int> accessLevelTask = _connectionService.SetAccessLevel();
                accessLevelTask.Wait();

                if (accessLevelTask.IsFaulted)
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs the full Disconnect, including clearing every callback, but only if a reconnect
        /// agent was ever created on this instance.
        /// </summary>
        public void StopReconnecting()
        {
            if (_reconnectAgent != null)
            {
                Disconnect();
            }
        }

        public string ControllerInterface()
        {
            return _connectionService.ControllerInterface();
        }

        public int ControllerPort()
        {
            return _connectionService.ControllerPort();
        }

        public string PromptType()
        {
            return _connectionService.PromptType;
        }

        /// <summary>
        /// Requires the concrete ConnectionService; any other implementation throws
        /// InvalidCastException.
        /// </summary>
        public void StopWatchdog()
        {
            ((Welvalia.MCom.CommunicationLayer.Impl.Connection.ConnectionService)_connectionService).StopWatchdog();
        }

        public void ActivateTransparentChannel()
        {
            this._useAsTransparentChannel = true;
        }
        
        /// <summary>
        /// Returns true only when the service exists, has webserver info and that info reports
        /// SgWebservice; a null service or null info gives false.
        /// </summary>
        public bool IsEmergencyMode()
        {
            if(_connectionService != null)
                if(_connectionService.WebserverInfo != null)
                    return (_connectionService.WebserverInfo.Type == Webservice.WebserverType.SgWebservice);

            return false;
        }
    }
}
