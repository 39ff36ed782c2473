/*
 * Bridges a monitor emulation session's connection service to COM clients, which register native
 * function pointers as callbacks. Outgoing bytes go through Send, which arms a response watchdog.
 * Incoming data either goes straight to the client callback or, during logoff, is appended to an
 * internal text buffer that a background scan thread searches for a login prompt. Transport state
 * changes are mapped to the client's state enum, and the first error or watchdog timeout signals
 * the client once and then disconnects. One of the Prepare methods has to run before data delivery
 * and protocol logoff work, since it attaches the data handler and sets the watchdog interval and
 * connection type.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Welvalia.MCom.CommunicationLayer.Impl.Streaming;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.Connection;
using Welvalia.MCom.Internal;
using Welvalia.MCom.Internal.Connection;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.Streaming;
using Welvalia.MCom.ConnectionLayer.Util;
using Timer = System.Timers.Timer;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
  /// <summary>
  /// Class that is exposed via COM to Sculi clients.
  /// It uses the connection service of a monitor emulation session
  /// and exposes a subset of the monitor protocol API.
  /// </summary>
  [Guid("B70AAA86-CE04-4A2E-8D1F-42BDF68E3242")]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  [ComVisible(true)]
  public class SculiMonitorEmulationConnectionProviderWrapper : ISculiMonitorEmulationConnectionProviderWrapper
  {
    #region internal class

    /// <summary>
    /// Parameters handed to a scan thread. The struct is boxed and copied when passed to
    /// Thread.Start, but Source is a reference, so completing it still completes the task the
    /// caller holds.
    /// </summary>
    private struct ScanParameter
    {
      public TaskCompletionSource<int> Source;
      public string RegularExpresssion;
    }

    #endregion

    #region private attributes

    private readonly IMonitorEmulationSession _monitorEmulationSession;
    private readonly IMonitorEmulationConnectionService _connectionService;
    /// <summary>
    /// Client callbacks are set from native function pointers or a delegate, and are cleared on
    /// disconnect or after an error is signalled.
    /// </summary>
    private NativeCallback _dataReceivedClientEvent;
    private MonitorStateChangedEvent _connectionStateChangedEvent;
    private LogoutEvent _logoutEvent;
    /// <summary>
    /// One-shot timer that bounds how long ScanPrompt waits for a prompt; its interval is set per
    /// connection type before each logoff.
    /// </summary>
    private readonly Timer _scanningTimer;
    /// <summary>
    /// Response watchdog: each Send starts it and any received data stops it, so it fires only when
    /// the controller stays silent for the whole interval.
    /// </summary>
    private Timer _enqAckTimer;
    private int _baudRate = 19200;
    /// <summary>
    /// Guards the internal buffer, delivery to the client callback and baud rate changes;
    /// ScanPrompt holds it while matching, so appends and clears do not interleave.
    /// </summary>
    private readonly object _lock = new object();
    /// <summary>
    /// Collects received bytes as ASCII text only while _routeDataIntern is true; ScanPrompt
    /// empties it on a match or a timeout.
    /// </summary>
    private string _internalDataBuffer = "";
    /// <summary>
    /// When true, received data is kept for prompt scanning instead of reaching the client.
    /// </summary>
    private bool _routeDataIntern;
    private string _accessLevel = "None";
    private string _liuid = "";
    /// <summary>
    /// Stays None until a Prepare method or ConnectToLidatMachine sets it; while it is None,
    /// Disconnect skips protocol logoff.
    /// </summary>
    private MComConnectionType _connectionType = MComConnectionType.None;
    private string _controllerPrompt;
    /// <summary>
    /// The constructor overwrites this with CsConnected; Connected reports true only in that state.
    /// </summary>
    private MonitorConnectionState _monitorConnectionState = MonitorConnectionState.CsDisconnected;

    #endregion

    #region constructor

    /// <summary>
    /// The wrapper starts in the connected state and subscribes to transport state changes at once;
    /// the enquiry timer gets its interval only in PrepareConnection.
    /// </summary>
    public SculiMonitorEmulationConnectionProviderWrapper(IMonitorEmulationSession monitorEmulationSession)
    {
      _monitorEmulationSession = monitorEmulationSession;
      _connectionService = _monitorEmulationSession.GetConnectionService();
      _connectionService.ConnectionStateChangedEvent += TransportConnectionStateChanged;
      _monitorConnectionState = MonitorConnectionState.CsConnected;
      // Configure scanning prompt timeout
      _scanningTimer = new Timer();
      _scanningTimer.Elapsed += ScanTimeout;
      // AutoReset false makes the scanning timer fire once per Start; the enquiry timer below is
      // set the same way.
      _scanningTimer.AutoReset = false;
      _scanningTimer.Interval = 3000;
      _scanningTimer.Enabled = false;
      _enqAckTimer = new Timer();
      _enqAckTimer.Elapsed += EnqAckTimeout;
      _enqAckTimer.AutoReset = false;
    }

    #endregion

    #region public Event callback setter

    /// <summary>
    /// Sets method that is invoked to deliever the received data to the client.
    /// </summary>
    /// <param name="callbackPointer"></param>
    public void SetDataReceivedEventListener(int callbackPointer)
    {
      // Turns the integer function pointer from the COM client into a callable delegate and stores
      // it for data delivery.
      _dataReceivedClientEvent = (NativeCallback) Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(NativeCallback));
    }

    public void SetDataReceivedEventListener(NativeCallback callback)
    {
      _dataReceivedClientEvent = callback;
    }

    /// <summary>
    /// Sets the method that has to be invoked when the connection state changed.
    /// </summary>
    /// <param name="callbackPointer"></param>
    public void SetConnectionStateChangedEventListener(int callbackPointer)
    {
      _connectionStateChangedEvent = (MonitorStateChangedEvent) Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(MonitorStateChangedEvent));
    }

    /// <summary>
    /// Sets the method that has to be invoked when the connection state of the logout event changed.
    /// </summary>
    /// <param name="callbackPointer"></param>
    public void SetLogoutEventListener(int callbackPointer)
    {
      _logoutEvent = (LogoutEvent) Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(LogoutEvent));
    }

    #endregion public Event callback setter

    #region public connection handling

    private void DataReceivedEvent(object sender, ConnectionDataEventArgs args)
    {
      // On the normal path the raw bytes go to the client under the lock; during logoff they are
      // decoded as ASCII and appended for ScanPrompt. Either way, the arrival of data stops the
      // watchdog.
      if (!_routeDataIntern)
        lock (_lock)
        {
          try
          {
            if (_enqAckTimer != null)
            {
              _enqAckTimer.Stop();
            }
            if (_dataReceivedClientEvent != null)
              _dataReceivedClientEvent(args.Data);
            else
              Logger.GetInstance().Warning(this, "_dataReceivedClientEvent Event not assigned in client (SCULi)");
          }
          catch (Exception ex)
          {
            // Exceptions from the client callback are logged and not rethrown to the connection
            // service.
            Logger.GetInstance().Error(this, "Unknown error in client (SCULI) while delegate data received= " + ex);
          }
        }
      else
      {
        _enqAckTimer.Stop();
        lock (_lock)
        {
          _internalDataBuffer += Encoding.ASCII.GetString(args.Data);
        }
      }
    }
    public void PrepareEthernetConnection(int controllerComPort, string promptType, int enqAckInterval)
    {
      PrepareConnection(promptType, controllerComPort, MComConnectionType.CnfEthernet, enqAckInterval);
    }

    public void PrepareSerialConnection(int controllerComPort, string promptType, int enqAckInterval)
    {
      PrepareConnection(promptType, controllerComPort, MComConnectionType.CnfRs232, enqAckInterval);
    }

    public void PrepareLidatConnection(int controllerComPort, string promptType, int enqAckInterval)
    {
      PrepareConnection(promptType, controllerComPort, MComConnectionType.CnfLidat, enqAckInterval);
    }

    /// <summary>
    /// Example: promptType "P" with controllerComPort 2 stores the prompt "P2". The data handler is
    /// attached here, so received data reaches this wrapper only after one of the Prepare methods
    /// has run.
    /// </summary>
    private void PrepareConnection(string promptType, int controllerComPort, MComConnectionType connectionType, int enqAckInterval)
    {
      _enqAckTimer.Interval = enqAckInterval;
      _controllerPrompt = promptType + controllerComPort;
      _connectionType = connectionType;
      ((MonitorEmulationConnectionService)_connectionService).DataReceivedEvent = DataReceivedEvent;
    }

    public void ConnectToLidatMachine(string shortLiuid)
    {
      _connectionType = MComConnectionType.CnfLidat;

      try
      {
        var cancellationTokenSource = new CancellationTokenSource();
        // The method returns without waiting for the connect task; only exceptions thrown while
        // starting it are rewrapped.
        var connectionTask = _connectionService.ConnectLidatAsync(shortLiuid, null, cancellationTokenSource.Token);
        connectionTask.ContinueWith(t1 =>
        {

        });
      }
      catch (Exception e)
      {
        throw new Exception("Serial connection to Controller failed: " + e);
      }
    }

    /// <summary>
    /// Fires when no data arrived within the enquiry interval after a Send. It feeds a synthetic
    /// ERROR with a socket timeout into the same path as a transport error, so the client is
    /// notified and the session is disconnected.
    /// </summary>
    private void EnqAckTimeout(object sender, ElapsedEventArgs e)
    {
      Welvalia.MCom.Internal.Logger.GetInstance().Warning(this, "No response after " + _enqAckTimer.Interval + " ms.");
      TransportConnectionStateChanged(this, new Welvalia.MCom.Connection.ConnectionStateChangedEventArgs(
        new ConnectionStateChangedEventSource("SculiMonitorConnection"), Welvalia.MCom.Connection.ConnectionState.ERROR,
        new MComRuntimeError(ConnectionError.SocketErrorTimeout), null));
    }

    /// <summary>
    /// Only AggregateException is caught. It is forwarded to the client as an Error state when its
    /// inner exception is an MComException and a state callback is registered; otherwise it is
    /// dropped.
    /// </summary>
    public void Send(byte[] bytes)
    {
      try
      {
        // Start watch dog timer for enquiry (ENQ)
        _enqAckTimer.Start();
        _connectionService.Send(bytes);
      }
      catch (AggregateException exception)
      {
        if (_connectionStateChangedEvent != null)
        {
          var mcomException = exception.InnerException as MComException;
          if (mcomException != null)
          {
            _connectionStateChangedEvent(MComSculiConnectionState.Error,
              new MComSculiRunTimeError(mcomException.RuntimeError));
          }
        }
      }
    }

    private void TransportConnectionStateChanged(object sender, Welvalia.MCom.Connection.ConnectionStateChangedEventArgs args)
    {
      try
      {
        MComRuntimeError runtimeError = null;
        // The runtime error is passed on only when the event reports ERROR with an error object;
        // otherwise the client gets null.
        if (args.Error != null && args.State == Welvalia.MCom.Connection.ConnectionState.ERROR)
        {
          Logger.GetInstance().Error(this, "Connection changed error=" + args.Error.Error);
          runtimeError = args.Error;
        }
        // Without a registered state callback no case runs, including the error handling that
        // stops the watchdog and disconnects.
        if (_connectionStateChangedEvent != null)
        {
          switch (args.State)
          {
            case Welvalia.MCom.Connection.ConnectionState.CONNECTED:
              _connectionStateChangedEvent(MComSculiConnectionState.Connected, null);
              break;
            case Welvalia.MCom.Connection.ConnectionState.CONNECTING:
              _connectionStateChangedEvent(MComSculiConnectionState.Connecting, null);
              break;
            case Welvalia.MCom.Connection.ConnectionState.DISCONNECTED:
              _connectionStateChangedEvent(MComSculiConnectionState.Disconnected, null);
              break;
            case Welvalia.MCom.Connection.ConnectionState.DISCONNECTING:
              _connectionStateChangedEvent(MComSculiConnectionState.Disconnecting, null);
              break;
            case Welvalia.MCom.Connection.ConnectionState.ERROR:
              if (_enqAckTimer != null)
              {
                _enqAckTimer.Stop();
              }
              // This check makes error handling run only once: the first ERROR moves the state to
              // CsError, so later errors such as a watchdog timeout are ignored. Because the state
              // is already CsError, Disconnect skips protocol logoff and the Disconnected
              // notification; the client instead receives Error from the task started just before.
              if (_monitorConnectionState == MonitorConnectionState.CsConnected)
              {
                Logger.GetInstance().Info(this, "In TransportConnectionChanged, signaling error to Sculi client");
                _monitorConnectionState = MonitorConnectionState.CsError;
                Task.Factory.StartNew(() => SignalConnectionError(runtimeError));
                Disconnect();
              }
              break;
            // Read, write and waiting states are not forwarded to the client.
            case Welvalia.MCom.Connection.ConnectionState.READ:
              break;
            case Welvalia.MCom.Connection.ConnectionState.WRITE:
              break;
            case Welvalia.MCom.Connection.ConnectionState.WAITING:
              break;
          }
        }
      }
      catch (AggregateException e)
      {
        Logger.GetInstance().Info(this, "Exception in TransportConnectionChanged for transparent connection: " + e);
      }
    }

    /// <summary>
    /// Runs on a pool task. After unsubscribing and reporting Error, it clears the callback so no
    /// further state reaches the client, then marks the wrapper disconnected.
    /// </summary>
    private void SignalConnectionError(MComRuntimeError runtimeError)
    {
      try
      {
        _connectionService.ConnectionStateChangedEvent -= TransportConnectionStateChanged;
        _connectionStateChangedEvent(MComSculiConnectionState.Error, new MComSculiRunTimeError(runtimeError));
        _connectionStateChangedEvent = null;
        _monitorConnectionState = MonitorConnectionState.CsDisconnected;
      }
      catch (Exception exception)
      {
        Logger.GetInstance().Error(this, "Received error from client callback (Sculi)=" + exception);
      }
    }

    #endregion

    public bool Connected
    {
      get { return _monitorConnectionState == MonitorConnectionState.CsConnected; }
    }
    
    /// <summary>
    /// The watchdog is stopped and detached first, so a late timeout cannot re-enter the error path
    /// while the session is being torn down.
    /// </summary>
    public void Disconnect()
    {
      _enqAckTimer.Stop();
      _enqAckTimer.Elapsed -= EnqAckTimeout;
      // The protocol logoff only runs when a connection type was prepared and the wrapper is
      // still connected.
      if (_connectionType != MComConnectionType.None && _monitorConnectionState == MonitorConnectionState.CsConnected)
      {
        LogOffFromProtocol();
      }
      _connectionService.ConnectionStateChangedEvent -= TransportConnectionStateChanged;
      _dataReceivedClientEvent = null;
      _logoutEvent = null;
      // Skipped after an error, since SignalConnectionError already reports Error and clears the
      // callback.
      if (_connectionStateChangedEvent != null && _monitorConnectionState != MonitorConnectionState.CsError)
      {
        _connectionStateChangedEvent(MComSculiConnectionState.Disconnected, null);
        _connectionStateChangedEvent = null;
      }
      _monitorEmulationSession.Close();
    }

    /// <summary>
    /// Tries a fixed sequence of commands, each with a fresh scan for a login prompt, and stops at
    /// the first one that brings the prompt. Returns false if none does or an exception escapes;
    /// Disconnect ignores the result.
    /// </summary>
    private bool LogOffFromProtocol()
    {
      try
      {
        _routeDataIntern = true;
        try
        {
          // Ethernet has no case here, so it keeps whatever scan interval was set last (3000 ms
          // initially).
          switch (_connectionType)
          {
            case MComConnectionType.CnfRs232:
              _scanningTimer.Interval = 500;
              break;
            case MComConnectionType.CnfLidat:
              _scanningTimer.Interval = 10000;
              break;
          }
          // The scan thread is started as an argument, before the command is sent, so the timeout
          // clock runs from before the send.
          if (SendAndWaitForLogout("\x1bLO\r", StartScanThread("(.*)login:(.*)", ScanPrompt)))
          {
            return true;
          }
          
          if (SendAndWaitForLogout("sx\r", StartScanThread("(.*)login:(.*)", ScanPrompt)))
          {
            return true;
          }

          if (SendAndWaitForLogout("\r", StartScanThread("(.*)login:(.*)", ScanPrompt)))
          {
            return true;
          }
          
          if (SendAndWaitForLogout("s\r", StartScanThread("(.*)login:(.*)", ScanPrompt)))
          {
            return true;
          }

          if(SendAndWaitForLogout("xxxx\r", StartScanThread("(.*)login:(.*)", ScanPrompt)))
          {
            return true;
          }

          if (SendAndWaitForLogout("exit\r", StartScanThread("(.*)login:(.*)", ScanPrompt)))
          {
            return true;
          }
        }
        finally
        {
          _routeDataIntern = false;
        }
      }
      catch (Exception e)
      {
        Logger.GetInstance().Warning(this, "Could not clear serial socket on controller: " + e);
      }
      return false;
    }

    /// <summary>
    /// Example: "sx\r" has length 3, so a 4-byte array holds its three ASCII bytes followed by
    /// ConstantsSCULi.Cr. A timed-out scan makes Wait throw, and the empty catch turns that into
    /// false so the caller moves on to the next command.
    /// </summary>
    private bool SendAndWaitForLogout(string commandString, Task<int> waitTask)
    {
      Logger.GetInstance().Info(this, "Send and wait for Logout:" + commandString);
      var characters = new byte[commandString.Length + 1];
      Array.Copy(Encoding.ASCII.GetBytes(commandString), characters, commandString.Length);
      characters[commandString.Length] = ConstantsSCULi.Cr;
      try
      {
        Send(characters);
        waitTask.Wait();
        if (waitTask.IsFaulted == false)
        {
          Logger.GetInstance().Info(this, "Successfully wait for Logout:" + commandString);
          return true;
        }
        else
        {
          Logger.GetInstance().Info(this, "Could not Logout:" + commandString);
        }
      }
      catch (Exception)
      {
      }
      return false;
    }
 

    /// <summary>
    /// The new rate is applied to the connection service before it is stored, so if SetBaudrate
    /// throws, the old value remains.
    /// </summary>
    public int Baudrate
    {
      get { return _baudRate; }
      set
      {
        lock (_lock)
        {
          _monitorEmulationSession.GetConnectionService().SetBaudrate(value);
          _baudRate = value;
        }
      }
    }

    /// <summary>
    /// Extension: method not exported to Sculi.
    /// Logs out from the SPS protocol and reports the result via the logout event.
    /// </summary>
    public void LogoutFromSpsProtocol(bool isPrireren)
    {
      // Set before the connected check, so the finally block resets it on every path.
      _routeDataIntern = true;
      try
      {
        if (Connected)
        {
          switch (_connectionType)
          {
            case MComConnectionType.CnfEthernet :
              _scanningTimer.Interval = 3000;
              break;
            case MComConnectionType.CnfRs232:
              _scanningTimer.Interval = 6000;
              break;
            case MComConnectionType.CnfLidat :
              _scanningTimer.Interval = 10000;
              break;
          }
          MComError mComError = null;
          try
          {
            mComError = CommunicationError.MonitorSetAccessLevelSpsLogoutError;
            if (!isPrireren)
            {
              // With isPrireren the escape sequence is skipped and only the bare carriage return is
              // sent.
              SendBytes("\x1bLO\r");
            }
            // Pauses between the two sends.
            Thread.Sleep(500);
            SendBytes("\r");
      
            // Started after the sends, so the scan timeout counts from the last carriage return.
            var taskLoginSCULi = StartScanThread("(.*)login:(.*)", ScanPrompt);
            // A timed-out scan makes Wait throw an AggregateException, which the catch below
            // reports through the logout event with the SPS logout error.
            if (!SendAndWaitForCommand(taskLoginSCULi))
            {
              SignalLogoutEvent(new AggregateException("Logout from SpsProtocol failed."), mComError);
              return;
            }
            // A null argument tells the client the logout succeeded.
            _logoutEvent(null);
          }
          catch (AggregateException exception)
          {
            SignalLogoutEvent(exception, mComError);
            Logger.GetInstance().Warning(this, "Could not Logout from SpsProtocol: " + exception);
          }
          catch (Exception exception)
          {
            SignalLogoutEvent(new AggregateException(exception.Message), mComError);
            Logger.GetInstance().Warning(this, "Could not Logout from SpsProtocol: " + exception);
          }
        }
        else
        {
          // When not connected, the message is handed to DispatchSculiMessage and nothing is sent.
          DispatchSculiMessage.ThrowApplicationException(null, "Could not set access level on connected port.");
        }
      }
      finally
      {
        _routeDataIntern = false;
      }
    }

    /// <summary>
    /// Same framing as SendAndWaitForLogout: ASCII bytes plus a trailing ConstantsSCULi.Cr, sent
    /// through Send so the watchdog is armed.
    /// </summary>
    private void SendBytes(string commandString)
    {
      var characters = new byte[commandString.Length + 1];
      Array.Copy(Encoding.ASCII.GetBytes(commandString), characters, commandString.Length);
      characters[commandString.Length] = ConstantsSCULi.Cr;
      Send(characters);
    }

    /// <summary>
    /// Wraps the given error code and exception into a runtime error and passes it to the client
    /// logout callback.
    /// </summary>
    private void SignalLogoutEvent(AggregateException exception, MComError mComError)
    {
      var runtimeError = new MComException(new MComRuntimeError(mComError, exception));
      _logoutEvent(new MComSculiRunTimeError(runtimeError.RuntimeError));
    }

    private bool SendAndWaitForCommand(Task<int> waitTask)
    {
      waitTask.Wait();

      if (waitTask.IsFaulted)
      {
        Logger.GetInstance().Error(this, "Preparing Monitoring Connection failed due to: " + waitTask.Exception);
        return false;
      }
      return true;
    }

    #region private methods

    /// <summary>
    /// Runs scanMethod on a new thread with the pattern and a completion source. Returns the task
    /// that the scan completes with 0 on a match or faults on timeout.
    /// </summary>
    private Task<int> StartScanThread(string regularExpresssion, Action<object> scanMethod)
    {
      var scanParameter = new ScanParameter
      {
        Source = new TaskCompletionSource<int>(),
        RegularExpresssion = regularExpresssion
      };
      var thredStart = new ParameterizedThreadStart(scanMethod);
      var thread = new Thread(thredStart);
      thread.Start(scanParameter);
      return scanParameter.Source.Task;
    }

    private void ScanPrompt(Object parameter)
    {
      var scanParameter = (ScanParameter) parameter;
      // Collapses doubled backslashes in the pattern to single ones before matching.
      var regularExpressionString = scanParameter.RegularExpresssion.Replace("\\\\", "\\");
      _stopScanning = false;
      _scanningTimer.Start();
      Logger.GetInstance().Info(this, "Scan timer started in ScanPrompt.");
      // Polls the buffer under the lock until the case-insensitive pattern matches or ScanTimeout
      // sets _stopScanning. Either outcome clears the buffer, so the next scan starts empty.
      while (true)
      {
        lock (_lock)
        {
          var match = Regex.Match(_internalDataBuffer, regularExpressionString, RegexOptions.IgnoreCase);
          if (match.Success)
          {
            _scanningTimer.Stop();
            Logger.GetInstance().Info(this, "Scan timer stopped in ScanPrompt.");
            _internalDataBuffer = "";
            scanParameter.Source.SetResult(0);
            return;
          }
          if (_stopScanning)
          {
            _internalDataBuffer = "";
            scanParameter.Source.SetException(new Exception("Reached timeout while scanning connection."));
            return;
          }
        }
      }
    }

    private bool _stopScanning = false;

    /// <summary>
    /// Elapsed handler of the one-shot scanning timer; it only raises the flag that the polling
    /// loop checks.
    /// </summary>
    private void ScanTimeout(object sender, ElapsedEventArgs e)
    {
      _scanningTimer.Stop();
      Logger.GetInstance().Info(this, "Scan timer stopped.");
      _stopScanning = true;
    }

    #endregion

    #region public properties

    /// <summary>
    /// Starts as "None" and has no setter.
    /// </summary>
    public string AccessLevel
    {
      get
      {
        return _accessLevel;
      }
    }

    /// <summary>
    /// Plain read-write storage, not used by the connection logic.
    /// </summary>
    public string Liuid
    {
      get { return _liuid; }
      set { _liuid = value; }
    }

    #endregion
  }
}
