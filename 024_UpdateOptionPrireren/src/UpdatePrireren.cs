/*
 * Drives a remote device over an SSH or Telnet shell from a desktop or command-line host.
 * SetupDirectories reads working folders and separators from an XML file next to the program.
 * IsConnected walks a list of IP addresses and credentials and builds the updaters and the options
 * runner for whichever link works. The update, reboot, snapshot and options operations query the
 * device with shell commands and are gated by shared static busy flags. Text passed to the static
 * Log while a flag is set is collected into a per-operation buffer, and a marker in that text or a
 * timer ends the operation. Because much of the state is static, every instance shares the same
 * flags, messages, timer and options object, and IsConnected must succeed before anything that
 * uses _updater, _fwUpdater or _prirerenOptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Xml.Linq;
using UpdateOptionPrireren.BusinessLayer;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.CommunicationLayer;
using UpdateOptionPrireren.Interfaces;

using System.Net;

namespace UpdateOptionPrireren
{
    /// <summary>
    /// ComVisible(true) lets COM clients create and call this class as well as .NET callers,
    /// through IUpdatePrireren, IOptionPrireren and IDisposable.
    /// </summary>
    [Serializable, ComVisible(true)]
    public class UpdatePrireren : IDisposable, IUpdatePrireren, IOptionPrireren
    {
        /// <summary>
        /// Shell link picked in IsConnected(ip, password), which tries Ssh first and falls back to
        /// Telnet. An existing Telnet link is reused as it is, while an existing Ssh link is
        /// re-established on the same object.
        /// </summary>
        private ICommunicationPrireren _prirerenConnection;
        /// <summary>
        /// File-transfer client matched to the link: ScpClient with Ssh, FtpClient with Telnet.
        /// </summary>
        private IDataTransferPrireren dataTransfer = null;
        /// <summary>
        /// PrirerenUpdateSsh or PrirerenUpdateTelnet, chosen by link type; null until IsConnected
        /// has succeeded once.
        /// </summary>
        private PrirerenUpdate _updater = null;
        /// <summary>
        /// Rebuilt with the current connection each time IsConnected sets up a new link.
        /// </summary>
        private PrirerenFirmwareUpdate _fwUpdater = null;

        /// <summary>
        /// Static, so the static timer handlers and Log can stop its terminal thread. Each
        /// successful new connection replaces it for all instances.
        /// </summary>
        static PrirerenOptions _prirerenOptions = null;

        /// <summary>
        /// Single-operation gate: the options, snapshot, reboot and command entry points start only
        /// when all five flags are false. StartUpdate checks only the update and reboot flags.
        /// </summary>
        static bool _isUpdateExecuting = false;
        static bool _optionReportExecuting = false;
        static bool _availableOptionsExecuting = false;
        static bool _cmdsExecuting = false;
        static bool _rebootExecuting = false;
        /// <summary>
        /// When true, Log forwards text to the file logger. InitApp sets it to true, and
        /// GetPrirerenOptionsReport sets it from its argument.
        /// </summary>
        static bool _doLog = false;

        /// <summary>
        /// Set when only the recovery address answered. StartUpdate then skips the uptime wait and
        /// the version checks.
        /// </summary>
        bool recoveryMode = false;

        /// <summary>
        /// Makes Dispose run CleanUp at most once.
        /// </summary>
        private bool _mBlnIsDisposed = false;

        static Logging _logger = null;
        /// <summary>
        /// Used by the Telnet updater; the SSH updater gets _updateDirL3 instead.
        /// </summary>
        private string _updateDir;
        private string _updateDirL3;
        private string _firmwareDir;

        // toby firmware. Don't remove!
        private string _tobyFirmwareDir;

        private string _logDir;
        /// <summary>
        /// Created by SetupDirectories and then emptied by every InitApp and DeleteTmpFolder, so it
        /// may be gone again after construction.
        /// </summary>
        private string _tmpDir;
        static string _snpDir;
        /// <summary>
        /// Joins entries in the option strings; "@" when the config gives no value.
        /// </summary>
        string _sepOptions;
        /// <summary>
        /// Joins the fields inside one option entry; "€" when the config gives no value.
        /// </summary>
        string _sepOptionsDesc;

        /// <summary>
        /// Exception or timeout text from the last operation, read through ErrorMessage.
        /// </summary>
        static string _errorMessage;
        /// <summary>
        /// Filled by Log only while no option, command or reboot flag is set.
        /// </summary>
        static string _updateMessage;
        /// <summary>
        /// Report text collected by Log while _optionReportExecuting is true.
        /// </summary>
        static string _optionPrirerenMessage;
        /// <summary>
        /// Command output collected by Log while _cmdsExecuting is true.
        /// </summary>
        static string _cmdPrirerenMessage;
        /// <summary>
        /// Menu text that Log parses into the two option lists when the menu's exit line arrives.
        /// </summary>
        static string _availableOptionPrirerenMessage;
        static string _logMessages;
        /// <summary>
        /// Filled in place by Log, and returned as the same object by GetAvailableOptions.
        /// </summary>
        static List<string> _availOptionsList;
        /// <summary>
        /// Replaced with a new list by Log, and also cleared in place at the start of each options
        /// query.
        /// </summary>
        static List<KeyValuePair<string, string>> _availOptionsWithDescList;

        /// <summary>
        /// Gates ReadLineAndLogToFile and is passed to the updater. It is false after the default
        /// constructor and after a reboot test.
        /// </summary>
        static bool _requireInput = false;
        /// <summary>
        /// ExecuteCmdOnPrireRen sets this to true before it starts. Only Log clears it, when the
        /// success text appears, so it stays true on a timeout or if the text never comes.
        /// </summary>
        static bool _timerCmdElapsed = true;

        /// <summary>
        /// Passed as the timeout argument to every EstablishConnection call.
        /// </summary>
        const uint TargetConnectionTimeout = 40;

        /// <summary>
        /// Text that Log looks for in command output to mark success.
        /// </summary>
        static string _cmdSuccessMessage;

        /// <summary>
        /// One shared timer. Each new operation replaces it, and the handlers and Log disable
        /// whichever one is current.
        /// </summary>
        static System.Timers.Timer _timer;

        /// <summary>
        /// Receives this instance; started by both constructors and stopped only through
        /// StopDeviceFinder.
        /// </summary>
        static DeviceFinder deviceFinder;

        /// <summary>
        /// Becomes true after the first SSH success and is never reset. From then on IsConnected no
        /// longer falls back to Telnet, and IsPrireRen2 returns false.
        /// </summary>
        static bool _connectOnlyToSsh = false;


        /// <summary>
        /// Interactive construction: the logger gets the serial "UpdateTool" and no console input
        /// is required.
        /// </summary>
        public UpdatePrireren()
        {
            // Only the constructing thread's UI culture changes; timer callbacks run on pool
            // threads that keep their own.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

            // These lists are static, so a new instance also empties the lists that earlier
            // instances returned.
            _availOptionsList = new List<string>();
            _availOptionsWithDescList = new List<KeyValuePair<string, string>>();

            // Must run before the logger setup, because it sets _logDir.
            SetupDirectories();

            _logger = Logging.GetInstance(null);
            _logger.SetLogDir(_logDir);
            _logger.SetMachineSerial("UpdateTool");
            _logger.SetupLogging();

            // Clears buffers and the tmp folder but keeps the logger running.
            InitApp();

            _requireInput = false;

            deviceFinder = new DeviceFinder(this);
            deviceFinder.Start();
        }

        /// <summary>
        /// Command-line construction. With no arguments cmdMode ends false and the default logger
        /// is used. With "-u" as the first argument, the serial is "RunTest" and input is not
        /// required. Any other first argument keeps cmdMode true and requires input.
        /// </summary>
        public UpdatePrireren(string[] args, ref bool cmdMode)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

            // Set early and overwritten below when there are no arguments.
            cmdMode = true;
            bool reqInput = true;

            _availOptionsList = new List<string>();
            _availOptionsWithDescList = new List<KeyValuePair<string, string>>();

            SetupDirectories();

            if (args != null && args.Length >= 1)
            {
                cmdMode = true;
                _logger = Logging.GetInstance("UpdatePrireRen_CmdMode");
                // Only the first argument is inspected; the others are ignored here.
                if (args[0] == "-u") // in cmdMode only for execute tests from RunAllTests.bat connection is tested once at the beginning.
                {
                    _logger.SetMachineSerial("RunTest");
                    reqInput = false;
                }
            }
            else
            {
                cmdMode = false;
                _logger = Logging.GetInstance(null);
            }
            // SetMachineSerial is called only in the "-u" case; otherwise the logger keeps
            // whatever serial it had.
            _logger.SetLogDir(_logDir);
            _logger.SetupLogging();

            InitApp();

            // Assigned after InitApp, so the updaters built later by IsConnected pick up this
            // value.
            _requireInput = reqInput;

            deviceFinder = new DeviceFinder(this);
            deviceFinder.Start();
        }


        /// <summary>
        /// Passes false, so the finalizer only sets the disposed flag and never touches
        /// connections, files or the logger.
        /// </summary>
        ~UpdatePrireren()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        /// <summary>
        /// Explicit implementation, so it is reachable only through an IDisposable reference or a
        /// using block.
        /// </summary>
        void IDisposable.Dispose()
        {

            // Dispose of managed and unmanaged resources  
            Dispose(true);

            // Tell the garbage collector that the object doesn't require any  
            // cleanup when collected since Dispose was called explicitly.  
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// CleanUp runs only for an explicit dispose on the first call. The flag is set on every
        /// path, so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool blnDisposing)
        {
            if (!_mBlnIsDisposed)
            {
                if (blnDisposing)
                {
                    CleanUp();
                }
            }

            _mBlnIsDisposed = true;
        }

        public string GetSnapshotLocation()
        {
            return _snpDir;
        }

        public string GetLogLocation()
        {
            return _logDir;
        }

        /// <summary>
        /// Returns true until an SSH connection has succeeded once, because _connectOnlyToSsh only
        /// ever turns true.
        /// </summary>
        public bool IsPrireRen2()
        {
            return !_connectOnlyToSsh;
        }

        public string GetTmpLocation()
        {
            return _tmpDir;
        }

        public string GetUpdateLocation()
        {
            return _updateDir;
        }

        public string GetUpdateLocationL3()
        {
            return _updateDirL3;
        }

        public string GetFirmwareLocation()
        {
            return _firmwareDir;
        }

        // toby firmware. Don't remove!
        public string GetTobyFirmwareLocation()
        {
            return _tobyFirmwareDir;
        }

        /// <summary>
        /// Log prefixes lines with "\n", so leading and trailing newlines are trimmed before the
        /// text is returned.
        /// </summary>
        public string ErrorMessage()
        {
            if (!string.IsNullOrEmpty(_errorMessage))
            {
                return _errorMessage.Trim('\n');
            }
            else
            {
                return string.Empty;
            }
        }

        public string ToolVersion()
        {
            return "3.1";
        }

        
        /// <summary>
        /// Tries two stored credentials in turn. IsConnected(string) assigns
        /// PrirerenConstants.Password only while it is null, so after the first call the second
        /// password is not taken up and the stored one is used again.
        /// </summary>
        public bool IsConnected()
        {
            bool connected = IsConnected(Crypto.DecryptPassword(PrirerenConstants.Prireren3MainPasswordCipher));

            if (!connected)
            {
                connected = IsConnected(Crypto.DecryptPassword(PrirerenConstants.RootPasswordCipher));
            }

            return connected;
        }

        /// <summary>
        /// Tries the auto-detected address when it is non-empty, then the normal address, then the
        /// recovery address. For example, if only the recovery address answers, PrirerenIp ends as
        /// that address and recoveryMode is true.
        /// </summary>
        public bool IsConnected(string password)
        {
            // Reset at the start so an earlier recovery result does not carry over.
            recoveryMode = false;

            if (PrirerenConstants.Password == null)
                PrirerenConstants.Password = password;

            if (!string.IsNullOrEmpty(PrirerenConstants.PrirerenAutoIp))
            {
                // PrirerenIp is set before each attempt, so GetIPAddress reports the last address
                // tried, even after a failure.
                PrirerenConstants.Instance.PrirerenIp = PrirerenConstants.PrirerenAutoIp;

                if (IsConnected(PrirerenConstants.Instance.PrirerenIp, PrirerenConstants.Password))
                    return true;
            }

            PrirerenConstants.Instance.PrirerenIp = PrirerenConstants.PrirerenIpNormal;

            if (IsConnected(PrirerenConstants.Instance.PrirerenIp, PrirerenConstants.Password))
                return true;

            else
            {
                PrirerenConstants.Instance.PrirerenIp = PrirerenConstants.PrirerenIpRecovery;

                if (IsConnected(PrirerenConstants.PrirerenIpRecovery, PrirerenConstants.Password))
                {
                    recoveryMode = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Pings the address once. It reuses a Telnet link, re-establishes an existing Ssh link, or
        /// else tries a new Ssh link with a Telnet fallback. Each new link is paired with its
        /// transfer client and updater, and the firmware updater and options object are then
        /// rebuilt around it.
        /// </summary>
        public bool IsConnected(string prirerenIp, string password)
        {
            if (!CommunicationLayer.Ping.VerifyTargetConnection(prirerenIp, 1, false, false, true))
            {
                // A failed ping clears the option, available-options and command flags so their
                // gates reopen. The update and reboot flags are left as they are.
                _optionReportExecuting = false;
                _availableOptionsExecuting = false;
                _cmdsExecuting = false;
                return false;
            }

            // everything already established
            if (_prirerenConnection != null && _prirerenConnection.IsTelnet())
            {
                return true;
            }

            // If re-establishing the existing Ssh link works, the current updater, firmware
            // updater and options object are kept and returned early.
            if (_prirerenConnection != null)
            {
                _prirerenConnection.EstablishConnection(prirerenIp, "root", PrirerenConstants.Password, TargetConnectionTimeout);

                if (_prirerenConnection.IsConnectionEstablished())
                    return true;
            }

            _prirerenConnection = new Ssh();

            _prirerenConnection.EstablishConnection(prirerenIp, "root", PrirerenConstants.Password, TargetConnectionTimeout);

            if (_prirerenConnection.IsConnectionEstablished())
            {
                dataTransfer = new ScpClient(CommunicationLayer.ScpClient.CreateConnectionInfo(prirerenIp, "root", PrirerenConstants.Password));

                // The SSH updater works from _updateDirL3, while the Telnet updater below uses
                // _updateDir.
                _updater = new PrirerenUpdateSsh(_tmpDir, _updateDirL3, _tobyFirmwareDir);
                _updateMessage = string.Empty;

                // From here on the Telnet branch below is skipped for every instance.
                _connectOnlyToSsh = true;

                Log(Logging.__("_infoSshConnectionEstablished"), true, true);
            }
            else if (!_connectOnlyToSsh)
            {
                _prirerenConnection = new CommunicationLayer.Telnet();

                // Telnet always logs in with the root cipher password, not with the stored one.
                _prirerenConnection.EstablishConnection(prirerenIp, "root", Crypto.DecryptPassword(PrirerenConstants.RootPasswordCipher), TargetConnectionTimeout);

                if (!_prirerenConnection.IsConnectionEstablished())
                {
                    // Cleared so the next call starts again with SSH instead of reusing a dead
                    // Telnet object.
                    _prirerenConnection = null;
                    return false;
                }

                // we're still connected with telnet - even if protocol changed to ssh because product was updated
                // => adjust the password accordingly
                PrirerenConstants.Password = Crypto.DecryptPassword(PrirerenConstants.RootPasswordCipher);

                dataTransfer = new FtpClient();

                _updater = new PrirerenUpdateTelnet(_tmpDir, _updateDir, _tobyFirmwareDir);
                _updateMessage = string.Empty;

                Log(Logging.__("_infoTelnetConnectionEstablished"), true, true);
            }
            else
            {
                // SSH failed after an earlier SSH success, so Telnet is not tried.
                return false;
            }

            // Common setup for both link types; the static options object is replaced for all
            // instances.
            _updater.SetUserReqInput(_requireInput);

            _fwUpdater = new PrirerenFirmwareUpdate(_firmwareDir, _tmpDir, _prirerenConnection);
 
            _prirerenOptions = new PrirerenOptions(_prirerenConnection, dataTransfer);

            return true;
        }

        /// <summary>
        /// Returns the device version read after the update as the process exit code, or 0 when the
        /// update throws or the version cannot be read.
        /// </summary>
        public int StartUpdate()
        {
            int version = 0;

            // update product
            try
            {
                // Only update and reboot block an update; option and command flags are not
                // checked.
                if (_isUpdateExecuting)
                    throw new Exception(Logging.__("_updateIsRunning"));

                if (_rebootExecuting)
                    throw new Exception(Logging.__("_rebootIsExecuting"));

                _errorMessage = string.Empty;
                
                _isUpdateExecuting = true;

                // Outside recovery mode, waits until the device has been up for at least 80
                // seconds.
                if (!recoveryMode)
                    WaitForMinTime();
 
                // Runs after the wait, so the message buffers and tmp folder are cleared just
                // before the update starts.
                InitApp();

                if (!recoveryMode)
                {
                    // Up to two reads, each of which retries three times inside
                    // GetSoftwareVersion.
                    for (int i = 0; i < 2; i++)
                    {
                        version = GetSoftwareVersion();
                        if (version > 0) { break; }
                    }

                    // For example, version 35 turns off the firmware step for this update. Any SSH
                    // link also turns it off below.
                    if (version >= 33) // it is a prireren2 and it is already updated
                    {
                        _fwUpdater.DoUpdate = false;
                    }
                }

                if (_prirerenConnection != null && _prirerenConnection.IsSsh())
                {
                    _fwUpdater.DoUpdate = false;
                }

                // The firmware updater is handed over and runs during the software update only if
                // DoUpdate is still true.
                _updater.UpdateSoftware(_fwUpdater, recoveryMode); // Execute Product Update!

                // Gives the device 10 seconds, then up to 10 reconnect attempts about a second
                // apart. Each attempt also includes IsConnected's own ping and login time. The
                // loop ends without an error even if it never reconnects.
                Thread.Sleep(10000);

                for (int i = 0; i < 10; i++)
                {
                    if (!IsConnected())
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                // If reconnection failed, these reads return 0 and the firmware step below is
                // skipped.
                for (int i = 0; i < 2; i++)
                {
                    version = GetSoftwareVersion();
                    if (version > 0) { break; }
                }

                // For example, version 35 with no firmware run during the update triggers
                // UpdateFirmware with the StartApp action.
                if (!_updater.FirmwareUpdateExecuted() && version >= 33)  // newest and toby(!) firmware will be updated at this point - performed in any product update
                {
                   // last update (maybe firmware update not executed, only product update)
                   _fwUpdater.UpdateFirmware(PrirerenConstants.FirmwarePostAction.StartApp); 
                }
                
                // The tmp folder is cleared only on success; after an exception its files stay
                // until the next InitApp.
                DeleteTmpFolder();

                _isUpdateExecuting = false;
            }
            catch (Exception e)
            {
                _isUpdateExecuting = false;
                _errorMessage = e.Message;
                // A 0 exit code tells a command-line caller that the update failed; the reason is
                // in ErrorMessage.
                version = 0;
            }
            return version; // exit code for cmdMode application
        }

        /// <summary>
        /// Returns the update messages that Log gathered while no option flag was set.
        /// </summary>
        public string GetUpdateStatus()
        {
            if (!string.IsNullOrEmpty(_updateMessage))
            {
                return _updateMessage.Trim('\n');
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetIPAddress()
        {
            return PrirerenConstants.Instance.PrirerenIp;
        }

        /// <summary>
        /// Input padded with spaces is stored trimmed; invalid input leaves PrirerenIp unchanged. A
        /// null argument throws at Trim.
        /// </summary>
        public bool SetIPAddress(string ipAdr)
        {
            IPAddress ip = null;
            bool isValid = System.Net.IPAddress.TryParse(ipAdr.Trim(), out ip);

            if (isValid)
                PrirerenConstants.Instance.PrirerenIp = ipAdr.Trim();

            return isValid;
        }

        /// <summary>
        /// Needed because the finder started in the constructor is not stopped by Dispose.
        /// </summary>
        public void StopDeviceFinder()
        {
            deviceFinder.Stop();
        }

        public bool UpdateExecuting()
        {
            return _isUpdateExecuting;
        }

        public bool OptionReportExecuting()
        {
            return _optionReportExecuting;
        }

/*
 Execute an option report.
 Parameter "log" is true: Logging is done to debug window and/or file
                 false: NO Logging 
*/
        public string GetPrirerenOptionsReport(bool log = true)
        {
            // _doLog follows the argument for this call. Below version 30, only an SSH link may
            // run the report; otherwise a localized message is returned in place of report text.
            try
            {
                _doLog = log;
                _errorMessage = string.Empty;

                int version = 0;

                for (int i = 0; i < 2; i++)
                {
                    version = GetSoftwareVersion();
                    if (version > 0) { break; }
                }

                if (version < 30)
                {
                    if (_prirerenConnection == null || !_prirerenConnection.IsSsh())
                        return Logging.__("_functionNotPossible");
                }

                // Goes through this class's gate, which sets the report flag and a 60-second
                // timer. Log ends the report when the line of '#' characters arrives and converts
                // it to the user-friendly form.
                StartPrirerenOptionsMode("prireren-options-report");

                // Reset to false rather than to the earlier value; only InitApp turns it back on.
                // On an exception it keeps the value set above.
                _doLog = false;

                // Reads the buffer as it stands when the call returns, after any conversion Log
                // has already done.
                return string.IsNullOrEmpty(_optionPrirerenMessage) ? string.Empty : _optionPrirerenMessage.Trim('\n');
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Output of the last ExecuteCmdOnPrireRen, with surrounding newlines trimmed.
        /// </summary>
        public string GetCmdOutput()
        {
            return string.IsNullOrEmpty(_cmdPrirerenMessage) ? string.Empty : _cmdPrirerenMessage.Trim('\n');
        }

        /// <summary>
        /// Reads the serial number first, even when busy; the serial is 0 without a connection. The
        /// snapshot runs only when every busy flag is clear. It returns the archive path from
        /// CheckSnapshot, or an empty string, and only a failed check sets an error message.
        /// </summary>
        public string CreateSnapshot()
        {
            try
            {
                int serialNo = GetPrireRenSerialNumber();

                Log(string.Format("{0}", "CREATE SNAPSHOT"), false, true);

                _logMessages = string.Empty;
                _errorMessage = string.Empty;

                string archive = string.Empty;

                if (!_isUpdateExecuting
                    && !_optionReportExecuting
                    && !_availableOptionsExecuting
                    && !_cmdsExecuting
                    && !_rebootExecuting)
                {
                    // Without any successful connection, _prirerenOptions is null and the
                    // exception text ends up in ErrorMessage.
                    if (_prirerenOptions.CheckSnapshot(_snpDir, serialNo, out archive))
                    {
                        string res = Logging.__("_snaphotFinished");
                    }
                    else
                        _errorMessage = Logging.__("_snaphotNotPossible");
                }

                Log(string.Format("{0}", "End_CREATE SNAPSHOT"), false, true);

                return archive;
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                return string.Empty;
            }
        }

        public bool RebootExecuting()
        {
            return _rebootExecuting;
        }

/*
reboot PrireRen, execute test
*/
        public void PrirerenReboot()
        {
            // Does nothing and sets no message when another operation is running. After the reboot
            // test it reinitialises and turns off input prompts.
            try
            {
                if (!_isUpdateExecuting
                    && !_optionReportExecuting
                    && !_availableOptionsExecuting
                    && !_cmdsExecuting
                    && !_rebootExecuting)
                {
                    _rebootExecuting = true;

                    Log(string.Format("{0}", "PRIREREN REBOOT"), false, true);

                    _updater.TestPrirerenRebootSoftware();

                    InitApp();

                    // Static, so input prompts stay off for every instance and for updaters built
                    // later.
                    _requireInput = false;

                    _updater.SetUserReqInput(_requireInput);

                    _rebootExecuting = false;

                    return;
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                // Cleared here so that a failed reboot does not block later operations.
                _rebootExecuting = false;
            }
        }

        public string GetSeparatorForOption()
        {
            return _sepOptions;
        }

        public string GetSeparatorForOptionDesc()
        {
            return _sepOptionsDesc;
        }

        public bool AvailableOptionsExecuting()
        {
            return _availableOptionsExecuting;
        }

        public bool OptionCmdExecuting()
        {
            return _cmdsExecuting;
        }

        /// <summary>
        /// Entries joined by the option separator; for example "a" and "b" with "@" give "a@b".
        /// </summary>
        public string GetAvailableOptions2()
        {
            return string.Join(_sepOptions, GetAvailableOptions().ToArray());
        }

        /// <summary>
        /// Builds key, description pairs such as "k1€d1@k2€d2" with the default separators. It is
        /// empty when the query was blocked, timed out or found no options.
        /// </summary>
        public string GetAvailableOptionsAndDesc2()
        {
            Log(string.Format("{0}", "GETAVAILABLEOPTIONSANDDESC2"), false, true);

            string res = string.Empty;

            List<KeyValuePair<string, string>> outlist = GetAvailableOptionsAndDesc();

            for (int i = 0; i < outlist.Count; i++)
            {
                if (i > 0)
                    res = res + _sepOptions;

                res = res + outlist[i].Key + _sepOptionsDesc + outlist[i].Value;
            }

            Log(string.Format("{0}", "END_GETAVAILABLEOPTIONSANDDESC2"), false, true);

            return res;
        }

        /// <summary>
        /// Like the variant above, but adds a third field holding the current value for five known
        /// option keys. The value is the raw response text read from the device; other keys get an
        /// empty third field.
        /// </summary>
        public string GetAvailableOptionsAndDesc3()
        {
            // Checked here because GetAvailableOptionsAndDesc itself does not call IsConnected.
            if (!IsConnected())
            {
                Log(Logging.__("_errorConnectionBroken"), true);
                return "";
            }

            Log(string.Format("{0}", "GETAVAILABLEOPTIONSANDDESC3"), false, true);

            string res = string.Empty;

            List<KeyValuePair<string, string>> outlist = GetAvailableOptionsAndDesc();

            for (int i = 0; i < outlist.Count; i++)
            {
                string val = string.Empty;

                if (i > 0)
                    res = res + _sepOptions;

                if (outlist[i].Key == "prireren-options-set-ophours")
                {
                    // Each read sends a shell command and takes the response with GetResponse(3).
                    // The same pattern repeats for fuel consumption and fuel level.
                    _prirerenConnection.SendCommand("result=$(sqlite3 /data/database/prireren.db \"select op_time from common_counters;\" | awk '{ print $1 }') ; echo \"result=$result\"");
                    val = _prirerenConnection.GetResponse(3);
                }
                if (outlist[i].Key == "prireren-options-set-fuelcons")
                {
                    _prirerenConnection.SendCommand("result=$(sqlite3 /data/database/prireren.db \"select fuel_cons from common_counters;\" | awk '{ print $1 }') ; echo \"result=$result\"");
                    val = _prirerenConnection.GetResponse(3);
                }
                if (outlist[i].Key == "prireren-options-set-fuellevel")
                {
                    _prirerenConnection.SendCommand("result=$(sqlite3 /data/database/prireren.db \"select fuel_level from common_counters;\" | awk '{ print $1 }') ; echo \"result=$result\"");
                    val = _prirerenConnection.GetResponse(3);
                }
                if (outlist[i].Key == "prireren-options-set-eth-parameters")
                {
                    // Two settings are read from the device's XML settings file and joined with a
                    // space.
                    _prirerenConnection.SendCommand("result=$(cat /data/etc/prireren_settings.xml | grep system.eth_ping_timeout | cut -f4 -d\">\"|cut -f1 -d\"<\") ; echo \"result=$result\"");
                    val = _prirerenConnection.GetResponse(3);
                    _prirerenConnection.SendCommand("result=$(cat /data/etc/prireren_settings.xml | grep system.eth_ping_max_number_retries | cut -f4 -d\">\"|cut -f1 -d\"<\") ; echo \"result=$result\"");
                    string val2 = _prirerenConnection.GetResponse(3);

                    val = val + " " + val2;
                }
                if (outlist[i].Key == "prireren-options-set-opmode")
                {
                    _prirerenConnection.SendCommand("result=$(cat /data/etc/prireren_settings.xml | grep system.operation_mode | cut -f4 -d\">\"|cut -f1 -d\"<\") ; echo \"result=$result\"");
                    val = _prirerenConnection.GetResponse(3);
                }


                // For example "key€desc€value" with the default separators; entries after the
                // first are preceded by "@".
                res = res + outlist[i].Key + _sepOptionsDesc + outlist[i].Value + _sepOptionsDesc + val;
            }
            Log(string.Format("{0}", "END_GETAVAILABLEOPTIONSANDDESC3"), false, true);

            return res;
        }
/*
 Returns available options as list object - named e.g. prireren-options-set-opmode 
 Execute only if no other command (e.g. updat, reboot,...) is processed, indicates in private static bool in this class 
*/

        public List<string> GetAvailableOptions()
        {
            // Returns the shared static list, which Log fills in place when the menu's exit line
            // arrives. If the 30-second timer fires first, the list stays empty and ErrorMessage
            // holds the timeout text. When busy, the list is returned unchanged.
            try
            {
                if (!_isUpdateExecuting
                    && !_optionReportExecuting
                    && !_availableOptionsExecuting
                    && !_cmdsExecuting
                    && !_rebootExecuting)
                {
                    if (!IsConnected())
                    {
                        Log(Logging.__("_errorConnectionBroken"), true);
                        return new List<string>();
                    }

                    _availOptionsList.Clear();
                    _availOptionsWithDescList.Clear();

                    _availableOptionsExecuting = true;

                    _availableOptionPrirerenMessage = string.Empty;
                    _logMessages = string.Empty;
                    _errorMessage = string.Empty;

                    // don't know whether PrireRen were rebooted immediately before so that services etc. are not started
                    WaitForMinTime();

                    int version = 0;

                    for (int i = 0; i < 2; i++)
                    {
                        version = GetSoftwareVersion();
                        if (version > 0) { break; }
                    }

                    // Same rule as the report: below version 30, only an SSH link may run the
                    // options menu.
                    if (version < 30)
                    {
                        if (_prirerenConnection == null || !_prirerenConnection.IsSsh())
                        {
                            _availableOptionsExecuting = false;
                            return new List<string>();
                        }
                    }

                    // On expiry the handler stops the terminal thread, clears the flag and sets
                    // the timeout message.
                    _timer = new System.Timers.Timer(30000);
                    _timer.Elapsed += _timer_ElapsedAvailOptions;
                    _timer.Enabled = true;
 
                    Log(string.Format("{0}", "GETAVAILABLEOPTIONS"), false, true);
 
                    _prirerenOptions.StartPrirerenOptionsMode("prireren-options"); 

                    Log(string.Format("{0}", "End_GETAVAILABLEOPTIONS"), false, true);
                    return _availOptionsList;
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
            }
            return _availOptionsList;
        }
/*
 Returns available options as list opject - named e.g. prireren-options-set-opmode + ';' + 'Set Operation mode as well as a Subtext describing the option. The user interface should display this description.
 Execute only if no other command (e.g. updat, reboot,...) is processed, indicates in private static bool in this class 
*/
        public List<KeyValuePair<string, string>> GetAvailableOptionsAndDesc()
        {
            // Same flow as GetAvailableOptions but without a connection check. It returns
            // whichever list _availOptionsWithDescList refers to when the call returns, which Log
            // may have replaced with a new list.
            try
            {
                if (!_isUpdateExecuting
                    && !_optionReportExecuting
                    && !_availableOptionsExecuting
                    && !_cmdsExecuting
                    && !_rebootExecuting)
                {
                    _availOptionsList.Clear();
                    _availOptionsWithDescList.Clear();

                    _availableOptionsExecuting = true;

                    _availableOptionPrirerenMessage = string.Empty;
                    _logMessages = string.Empty;
                    _errorMessage = string.Empty;

                    // don't know whether PrireRen were rebooted immediately before so that services etc. are not started
                    WaitForMinTime();

                    int version = 0;

                    for (int i = 0; i < 2; i++)
                    {
                        version = GetSoftwareVersion();
                        if (version > 0) { break; }
                    }

                    if (version < 30)
                    {
                        if (_prirerenConnection == null || !_prirerenConnection.IsSsh())
                        {
                            _availableOptionsExecuting = false;
                            return new List<KeyValuePair<string, string>>();
                        }
                    }

                    _timer = new System.Timers.Timer(30000);
                    _timer.Elapsed += _timer_ElapsedAvailOptions;
                    _timer.Enabled = true;

                    Log("GETAVAILABLEOPTIONSANDDESC: prireren-options", false, true);

                    _prirerenOptions.StartPrirerenOptionsMode("prireren-options");

                    Log(string.Format("{0}", "END_GETAVAILABLEOPTIONSANDDESC"), false, true);

                    return _availOptionsWithDescList;
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
            }
            return _availOptionsWithDescList;
        }


        /// <summary>
        /// Returns true only when Log saw cmdSuccess in the output before the 60-second timer
        /// fired. When busy, it returns false without a message.
        /// </summary>
        public bool ExecuteCmdOnPrireRen(string cmd, string cmdSuccess)
        {
            bool ret = false;
            try
            {
                if (!_isUpdateExecuting
                    && !_optionReportExecuting
                    && !_availableOptionsExecuting
                    && !_cmdsExecuting
                    && !_rebootExecuting)
                {
                    _cmdsExecuting = true;

                   // If cmdSuccess is empty, string.Contains("") is true for any text, so the
                   // first line Log receives ends the command as a success.
                   _cmdSuccessMessage = cmdSuccess;

                    _logMessages = string.Empty;
                    _errorMessage = string.Empty;
                    _cmdPrirerenMessage = string.Empty;
                    _timerCmdElapsed = true;

                    // after 60 seconds the command is aborted - timeout
                    _timer = new System.Timers.Timer(60000);
                    _timer.Elapsed += _timer_ElapsedCmd;
                    _timer.Enabled = true;

                    Log("EXECUTECMDONLITU: " + cmd.ToUpper() + ", " + cmdSuccess.ToUpper(), false, true);

                    _prirerenOptions.StartPrirerenOptionsMode(cmd);

                    ret = !_timerCmdElapsed;  // if command was executed w/ success timer is still not elapsed

                    Log(string.Format("{0}", "END_EXECUTECMDONLITU: " + ret.ToString()), false, true);
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Needs a live connection. A non-empty command sets the report flag, clears the buffers,
        /// waits for the minimum uptime and starts a 60-second timer. An empty command skips all of
        /// that but is still passed to the options runner.
        /// </summary>
        public void StartPrirerenOptionsMode(string command)
        {
            try
            {
                if (!_isUpdateExecuting
                    && !_optionReportExecuting
                    && !_availableOptionsExecuting
                    && !_cmdsExecuting
                    && !_rebootExecuting)
                {
                    if (!IsConnected())
                    {
                        Log(Logging.__("_errorConnectionBroken"), true);
                        return;
                    }

                    if (!string.IsNullOrEmpty(command))
                    {
                        _optionReportExecuting = true;

                        _logMessages = string.Empty;
                        _optionPrirerenMessage = string.Empty;
                        _errorMessage = string.Empty;

                        WaitForMinTime();

                        _timer = new System.Timers.Timer(60000);
                        _timer.Elapsed += _timer_Elapsed;
                        _timer.Enabled = true;
                    }

                    Log("STARTLITUOPTIONSMODE: " + command, false, true);

                    _prirerenOptions.StartPrirerenOptionsMode(command);

                    Log(string.Format("{0}", "END_STARTLITUOPTIONSMODE"), false, true);
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Runs a software update from the named package with no busy check and no firmware
        /// updater. It needs an earlier successful IsConnected.
        /// </summary>
        public void UpdateSoftware(string packageName)
        {
            InitApp();

            _updater.SetPackageName(packageName);
            _updater.UpdateSoftware(null, recoveryMode);
        }

        /// <summary>
        /// Forces the firmware step on and asks for a reboot afterwards. It has no busy check and
        /// needs an earlier successful IsConnected.
        /// </summary>
        public void UpdateFirmware()
        {
            InitApp();

            _fwUpdater.DoUpdate = true;
            _fwUpdater.UpdateFirmware(PrirerenConstants.FirmwarePostAction.Reboot);
        }

        /// <summary>
        /// Sets inputOption to optionNoConnection after a Telnet reboot error, which it also
        /// clears, or when 10 pings fail. A successful ping clears optionNoConnection back to
        /// empty. The exit option is matched case-insensitively and left untouched.
        /// </summary>
        public void CheckTelnetConnection(ref string inputOption, string optionNoConnection, string optionExit)
        {
            if (!CommunicationLayer.Telnet.RebootError)
            {
                if (inputOption == null || !inputOption.Equals(optionExit, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!CommunicationLayer.Ping.VerifyTargetConnection(PrirerenConstants.Instance.PrirerenIp, 10, true, true, true))
                    {
                        inputOption = optionNoConnection;
                    }
                    else if (inputOption == optionNoConnection)
                    {
                        inputOption = string.Empty;
                    }
                }
            }
            else
            {
                inputOption = optionNoConnection;
                CommunicationLayer.Telnet.RebootError = false;
            }
        }

        /// <summary>
        /// Runs on a pool thread. It leaves _timerCmdElapsed true, so ExecuteCmdOnPrireRen reports
        /// failure.
        /// </summary>
        private static void _timer_ElapsedCmd(object sender, ElapsedEventArgs e)
        {
            _prirerenOptions.TerminalUpdateStopThread();
            _cmdsExecuting = false;
            _timerCmdElapsed = true;
            _timer.Enabled = false;
        }

        /// <summary>
        /// Runs on a pool thread. It ends the options query and sets the timeout text; the lists
        /// keep whatever they held.
        /// </summary>
        private static void _timer_ElapsedAvailOptions(object sender, ElapsedEventArgs e)
        {
            _prirerenOptions.TerminalUpdateStopThread();
            _availableOptionsExecuting = false;
            _errorMessage = Logging.__("_timeOutForAvailableOptions");
            _timer.Enabled = false;
        }

        /// <summary>
        /// Runs on a pool thread. It ends the report and sets the timeout text; the report buffer
        /// is not converted.
        /// </summary>
        private static void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _prirerenOptions.TerminalUpdateStopThread();
            _optionReportExecuting = false;
            _errorMessage = Logging.__("_timeOutForReportOption");
            _timer.Enabled = false;
        }

        /// <summary>
        /// Routes text by the current flags. With no operation flag set, text goes to the update
        /// status, but only when logToFileAndStdout is true. Otherwise it goes to the report,
        /// options or command buffer, in that order of priority. While only the reboot flag is set,
        /// nothing is buffered. Forwarding to the file logger depends only on _doLog.
        /// </summary>
        public static void Log(string text, bool logToFileAndStdout = true, bool addNewLine = true)
        {
            // Creates the logger on demand, so static callers can log before any instance exists.
            if (_logger == null)
                _logger = Logging.GetInstance(null);
          
            if (_logger != null)
            {
                if (!_optionReportExecuting
                 && !_availableOptionsExecuting
                 && !_cmdsExecuting
                 && !_rebootExecuting)
                {
                    // Each new line is prefixed with "\n", which is why the getters trim newlines.
                    if (addNewLine && logToFileAndStdout)
                    {
                        _updateMessage = _updateMessage + "\n" + text;
                    }
                    else
                    if (logToFileAndStdout)
                    {
                        _updateMessage += text;
                    }
                }
                else
                if (_optionReportExecuting)
                {
                    if (addNewLine)
                    {
                        _optionPrirerenMessage = _optionPrirerenMessage + "\n" + text;
                        _logMessages = _logMessages + "\n" + text; 
                    }
                    else
                    {
                        _optionPrirerenMessage += text;
                        _logMessages += text;
                    }

                    // The line of '#' characters marks the end of the report. The timer is stopped
                    // and the collected text is converted once.
                    if (text.Contains("##########################################################################"))
                    {
                        _prirerenOptions.TerminalUpdateStopThread();
                        _timer.Enabled = false;
                        _optionReportExecuting = false;
                        _optionPrirerenMessage = _optionPrirerenMessage.ConvertPrirerenReportUserFriendly();
                    }
                }
                else
                if (_availableOptionsExecuting)
                {
                    if (addNewLine)
                    {
                        _availableOptionPrirerenMessage = _availableOptionPrirerenMessage + "\n" + text;
                        _logMessages = _logMessages + "\n" + text;
                    }
                    else
                    {
                        _availableOptionPrirerenMessage += text;
                        _logMessages += text;
                    }


                    // The menu's exit line triggers parsing. The plain list is filled in place,
                    // and the description list is replaced with a new object.
                    if (text.Contains("Exit to main menu."))
                    {
                        _prirerenOptions.TerminalUpdateStopThread();
                        _timer.Enabled = false;
                        _availableOptionsExecuting = false;
 
                        _availOptionsList.Clear();

                        _availableOptionPrirerenMessage.ConvertToOptionsList(_availOptionsList);

                        _availOptionsWithDescList = _availableOptionPrirerenMessage.ConvertToOptionsWithDescList();
                    }
                }
                else
                if (_cmdsExecuting)
                {
                    if (addNewLine)
                        _cmdPrirerenMessage = _cmdPrirerenMessage + "\n" + text;
                    else
                        _cmdPrirerenMessage += text;

                    // Success clears _timerCmdElapsed, which ExecuteCmdOnPrireRen reads as a
                    // successful command.
                    if (text.Contains(_cmdSuccessMessage))
                    {
                        _prirerenOptions.TerminalUpdateStopThread();
                        _timer.Enabled = false;
                        _cmdsExecuting = false;
                        _timerCmdElapsed = false;
                    }
                }
                if (_doLog)
                    _logger.Log(text, logToFileAndStdout, addNewLine);
            }
        }

        /// <summary>
        /// Returns an empty string when prompts are off or no logger exists, so callers must treat
        /// empty as no input.
        /// </summary>
        public static string ReadLineAndLogToFile()
        {
            if (_logger != null)
            {
                if (_requireInput)
                {
                    return _logger.ReadLineAndLogToFile();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the device's whole seconds since boot from the first field of /proc/uptime, or 0
        /// with no connection or after three failed tries. For example "result=123.45\n" gives
        /// 123.45 and returns 123.
        /// </summary>
        public int GetPrirerenTime()
        {
            if (!IsConnected())
            {
                Log(Logging.__("_errorConnectionBroken"), true);
                return 0;
            }

            double upTime = 0;
            int retry = 0;
            while (retry < 3)
            {
                try
                {
                    _prirerenConnection.SendCommand("result=$(cat /proc/uptime | awk '{ print $1 }') ; echo \"result=$result\"");
                    string resp = _prirerenConnection.GetResponse(1);

                    resp = resp.Replace("result=", "");
                    resp = resp.Replace("\n", "");

                    // Invariant culture keeps '.' as the decimal point whatever the host locale. A
                    // parsed 0 does not end the loop and is retried.
                    upTime = Convert.ToDouble(resp, CultureInfo.InvariantCulture);

                    if (upTime > 0)
                        break;
                }
                catch (Exception ex)
                {
                    // One-second pause after a failed try; only the third failure is logged.
                    Thread.Sleep(1000);
                    if (retry == 2)
                    {
                        Log("Error in GetUptime " + ex.Message);
                    }
                }
                retry++;
            }

            return (int)upTime;
        }

        /// <summary>
        /// Keeps only the digits of the response; for example "result=35\n" becomes "35", which
        /// gives 35. No digits or a value above 32767 makes ToInt16 throw, and that attempt is
        /// retried. It returns 0 after three failures.
        /// </summary>
        public int GetSoftwareVersion()
        {
            if (!IsConnected())
            {
                Log(Logging.__("_errorConnectionBroken"), true);
                return 0;
            }

            int version = 0;
            int retry = 0;
            while (retry < 3)
            {
                try
                {
                    // Logged on every attempt, so update and report output carries this line each
                    // time the version is read.
                    Log(Logging.__("_infoShowSoftwareVersion"), true);
                    _prirerenConnection.SendCommand("result=$(cat /usr/local/etc/software-index.dat | awk '{ print $1 }') ; echo \"result=$result\""); 
                    string resp = _prirerenConnection.GetResponse(1);

                    version = Convert.ToInt16(Regex.Replace(resp, @"\D", ""));

                    if (version > 0)
                        break;
                }
                catch (Exception ex)
                {
                    Thread.Sleep(1000);
                    if (retry == 2)
                    {
                        Log("Error in GetSoftwareVersion " + ex.Message);
                    }
                }
                retry++;
            }

            return version;
        }

        /// <summary>
        /// Same digit filter with a 32-bit result; for example "result=00123" gives 123, so leading
        /// zeros are lost. It returns 0 with no connection or after three failures.
        /// </summary>
        public int GetPrireRenSerialNumber()
        {
            if (!IsConnected())
            {
                Log(Logging.__("_errorConnectionBroken"), true);
                return 0;
            }

            int number = 0;
            int retry = 0;
            while (retry < 3)
            {
                try
                {
                    Log(Logging.__("_infoShowPrireRenSerial"), true);
                    _prirerenConnection.SendCommand("result=$(/usr/local/bin/lituutil SerialNumber | awk '{ print $1 }') ; echo \"result=$result\"");
                    string resp = _prirerenConnection.GetResponse(1);
 
                    number = Convert.ToInt32(Regex.Replace(resp, @"\D", ""));

                    if (number > 0)
                        break;
                }
                catch (Exception ex)
                {
                    Thread.Sleep(1000);
                    if (retry == 2)
                    {
                        Log("Error in GetPrireRenSerialNumber " + ex.Message);
                    }
                }
                retry++;
            }

            return number;
        }

/// <summary>
/// Blocks until the device has been up for 80 seconds. For example, an uptime of 30 waits 50
/// seconds, and an unreadable uptime of 0 waits the full 80 seconds.
/// </summary>
void WaitForMinTime()
{
int liTUtime = GetPrirerenTime();

	if(liTUtime < 80)
	{
		int timeToWait = (80 - liTUtime) * 1000;
		
		Log(string.Format("Waiting {0} seconds for minimum up-time ({1} seconds)", timeToWait/1000, 80), true, true);

		Thread.Sleep(timeToWait);
	}
}

/// <summary>
/// Deletes each top-level file in tmp unless its full path contains ".log", then removes the folder
/// once no files remain. A file that cannot be deleted is logged and skipped.
/// </summary>
void DeleteTmpFolder()
{
        // delete all files
        if (_tmpDir != null && Directory.Exists(_tmpDir))
        {
            foreach (var f in Directory.GetFiles(_tmpDir))
            {
               if (f.Contains(".log"))
                    continue;

                try
                {
                    File.Delete(f);
                }
                catch 
                {
                    if (_logger != null)
                    {
                        Log(Logging.__("_errorDeletingFile") + f, false);
                    }
                }
            }

            if ((Directory.GetFiles(_tmpDir)).Any() == false)
                Directory.Delete(_tmpDir);
        }
}

        /// <summary>
        /// InitApp passes false so the logger keeps running; Dispose uses the default and stops it.
        /// </summary>
        void CleanUp(bool closeLogger = true)
        {
            CloseConnections();

            DeleteTmpFolder();

            if (closeLogger)
            {
                if (_logger != null)
                {
                    if (_logger.IsRunning())
                    {
                        _logger.Stop();
                    }
                }
            }           
        }

        /// <summary>
        /// Each parameter is read from the first &lt;Parameter&gt; whose &lt;Name&gt; matches.
        /// Paths come from its first &lt;Path&gt; descendant and separators from &lt;Value&gt;. A
        /// missing value, an empty value or an exception falls back to a folder under the program
        /// directory. Paths then get environment variables expanded and are made absolute.
        /// </summary>
        void SetupDirectories()
        {
            //need to parse the currently executed directory since this program can be run
            //from various places (E2E framework etc)
            string appDir = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);

            if (appDir == null)
            {
                // GetDirectoryName gives null for a root directory, and construction stops here.
                throw new Exception(Logging.__("_appDirEvaluationError"));
            }

            // Read UpdateOptionConfiguration.xml for the configured path
            XElement xml = XElement.Load(Path.Combine(appDir, "UpdateOptionConfiguration.xml"));

            try
            {
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "LogFolder").Select
                        (m =>
                            {
                                var FirstOrDefault = m.Descendants("Path").FirstOrDefault();
                                return FirstOrDefault != null ? FirstOrDefault.Value : null;
                            }).FirstOrDefault();

                if (string.IsNullOrEmpty(path))
                    _logDir = Path.Combine(appDir, @"log");
                else
                    _logDir = path;
            }
            catch (Exception)
            {
                _logDir = Path.Combine(appDir, @"log");
            }

            // For example, a configured "%TEMP%\logs" is expanded first and then made absolute;
            // relative paths resolve against the current directory.
            _logDir = Environment.ExpandEnvironmentVariables(_logDir);
            _logDir = Path.GetFullPath(_logDir);

            try
            {
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "UpdateFolder").Select
                        (m =>
                            {
                                var FirstOrDefault = m.Descendants("Path").FirstOrDefault();
                                return FirstOrDefault != null ? FirstOrDefault.Value : null;
                            }).FirstOrDefault();

                if (string.IsNullOrEmpty(path))
                    _updateDir = Path.Combine(appDir, @"update");
                else
                    _updateDir = path;
            }
            catch (Exception)
            {
                _updateDir = Path.Combine(appDir, @"update");
            }

            _updateDir = Environment.ExpandEnvironmentVariables(_updateDir);
            _updateDir = Path.GetFullPath(_updateDir);


            try
            {
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "UpdateFolderL3").Select
                        (m =>
                            {
                                var FirstOrDefault = m.Descendants("Path").FirstOrDefault();
                                return FirstOrDefault != null ? FirstOrDefault.Value : null;
                            }).FirstOrDefault();

                if (string.IsNullOrEmpty(path))
                    _updateDirL3 = Path.Combine(appDir, @"updateL3");
                else
                    _updateDirL3 = path;
            }
            catch (Exception)
            {
                _updateDirL3 = Path.Combine(appDir, @"updateL3");
            }

            _updateDirL3 = Environment.ExpandEnvironmentVariables(_updateDirL3);
            _updateDirL3 = Path.GetFullPath(_updateDirL3);


            try
            {
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "TmpFolder").Select
                        (m =>
                            {
                                var FirstOrDefault = m.Descendants("Path").FirstOrDefault();
                                return FirstOrDefault != null ? FirstOrDefault.Value : null;
                            }).FirstOrDefault();

                if (string.IsNullOrEmpty(path))
                    _tmpDir = Path.Combine(appDir, @"tmp");
                else
                    _tmpDir = path;
            }
            catch (Exception)
            {
                _tmpDir = Path.Combine(appDir, @"tmp");
            }

            _tmpDir = Environment.ExpandEnvironmentVariables(_tmpDir);
            _tmpDir = Path.GetFullPath(_tmpDir);



            try
            {
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "FirmwareFolder").Select
                        (m =>
                            {
                                var FirstOrDefault = m.Descendants("Path").FirstOrDefault();
                                return FirstOrDefault != null ? FirstOrDefault.Value : null;
                            }).FirstOrDefault();

                if (string.IsNullOrEmpty(path))
                    _firmwareDir = Path.Combine(appDir, @"firmware");
                else
                    _firmwareDir = path;
            }
            catch (Exception)
            {
                _firmwareDir = Path.Combine(appDir, @"firmware");
            }

            _firmwareDir = Environment.ExpandEnvironmentVariables(_firmwareDir);
            _firmwareDir = Path.GetFullPath(_firmwareDir);


            // toby firmware. Don't remove!

            try
            {
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "TobyFirmwareFolder").Select
                        (m =>
                        {
                            var FirstOrDefault = m.Descendants("Path").FirstOrDefault();
                            return FirstOrDefault?.Value;
                        }).FirstOrDefault();

                // Same fallback rule as the other folders.
                _tobyFirmwareDir = string.IsNullOrEmpty(path) ? Path.Combine(appDir, @"UpdateL3Toby") : path;
            }
            catch (Exception)
            {
                _tobyFirmwareDir = Path.Combine(appDir, @"UpdateL3Toby");
            }

            _tobyFirmwareDir = Environment.ExpandEnvironmentVariables(_tobyFirmwareDir);
            _tobyFirmwareDir = Path.GetFullPath(_tobyFirmwareDir);


            try
            {
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "SnpFolder").Select
                        (m =>
                        {
                            var FirstOrDefault = m.Descendants("Path").FirstOrDefault();
                            return FirstOrDefault != null ? FirstOrDefault.Value : null;
                        }).FirstOrDefault();

                if (string.IsNullOrEmpty(path))
                    _snpDir = Path.Combine(appDir, @"snp");
                else
                    _snpDir = path;
            }
            catch (Exception)
            {
                _snpDir = Path.Combine(appDir, @"snp");
            }

            _snpDir = Environment.ExpandEnvironmentVariables(_snpDir);
            _snpDir = Path.GetFullPath(_snpDir);


            try
            {
                // Separators are taken literally, with no expansion or path handling.
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "SeparatorForOption").Select
                        (m =>
                        {
                            var FirstOrDefault = m.Descendants("Value").FirstOrDefault();
                            return FirstOrDefault != null ? FirstOrDefault.Value : null;
                        }).FirstOrDefault();

                if (string.IsNullOrEmpty(path))
                    _sepOptions = "@"; 
                else
                    _sepOptions = path;
            }
            catch (Exception)
            {
                _sepOptions = "@";
            }


            try
            {
                string path = xml.Elements("Parameter").Where(m => (string)m.Element("Name") == "SeparatorForOptionDesc").Select
                        (m =>
                        {
                            var FirstOrDefault = m.Descendants("Value").FirstOrDefault();
                            return FirstOrDefault != null ? FirstOrDefault.Value : null;
                        }).FirstOrDefault();

                if (string.IsNullOrEmpty(path))
                    _sepOptionsDesc = "€";
                else
                    _sepOptionsDesc = path;
            }
            catch (Exception)
            {
                _sepOptionsDesc = "€";
            }

            // Only tmp and log are created; the update, firmware and snapshot folders must already
            // exist.
            if (!Directory.Exists(_tmpDir))
                Directory.CreateDirectory(_tmpDir);

            if (!Directory.Exists(_logDir))
                Directory.CreateDirectory(_logDir);
        }

        /// <summary>
        /// Closes connections and clears tmp but keeps the logger running, then resets the message
        /// buffers and turns logging on. It is called by both constructors, StartUpdate,
        /// PrirerenReboot, UpdateSoftware and UpdateFirmware.
        /// </summary>
        private void InitApp()
        {
            CleanUp(false);
 
            _logMessages = string.Empty;
            _updateMessage = string.Empty;
            _errorMessage = string.Empty;
            _doLog = true;
        }

        private void CloseConnections()
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
