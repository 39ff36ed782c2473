/*
 * Uploads a single firmware image to the target over FTP, checks it with SHA-1, starts the update
 * through the command connection and follows its progress by repeatedly downloading the target's
 * update log. UpdateFirmware is the only public entry point and runs every step in order:
 * reachability and login checks, FTP login, choosing the local file, the upload with retries, the
 * update command, polling of the log with up to three attempts, and finally a reboot or
 * application start. The command connection and the FTP client are held in fields that all steps
 * share, and Dispose closes both, also from the finalizer. _firmwareFile is set by SetFirmwareFile
 * and read later by the upload and checksum steps, so the file must be chosen before
 * UploadFirmwareFile runs.
 */
using System;
using System.IO;
using System.Linq;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.Interfaces;
using UpdateOptionPrireren.CommunicationLayer;

namespace UpdateOptionPrireren.BusinessLayer
{
    public class PrirerenFirmwareUpdate : IDisposable
    {
        /// <summary>
        /// Gate for UpdateFirmware; it starts as the connection's IsTelnet result and can be
        /// overridden through DoUpdate before the call.
        /// </summary>
        private bool _doUpdate;

        public bool DoUpdate
        {
            get { return _doUpdate; }
            set { _doUpdate = value; }
        }

        private bool _disposed = false;
        private readonly string _firmwareDir = string.Empty;
        private readonly string _tmpDir = string.Empty;
        /// <summary>
        /// Bare file name, without directory, of the one image found in _firmwareDir; stays empty
        /// when that directory is missing or holds zero or several files.
        /// </summary>
        private string _firmwareFile = string.Empty;

        private ICommunicationPrireren _prirerenConnection = null;
        /// <summary>
        /// Created lazily in UpdateFirmware; Dispose closes it before the command connection.
        /// </summary>
        private FtpClient _ftpPrireren = null;

        public PrirerenFirmwareUpdate(string firmwareDir, string tmpDir, ICommunicationPrireren prirerenConnection)
        {
            _firmwareDir = firmwareDir;
            _tmpDir = tmpDir;
            _prirerenConnection = prirerenConnection;
            // The connection is read right away, so a null argument throws here; by default an
            // update is attempted only when the connection reports telnet.
            _doUpdate = prirerenConnection.IsTelnet();
        }

        ~PrirerenFirmwareUpdate()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once because of _disposed; the disposing branch is empty, so the same cleanup
        /// happens on the Dispose and finalizer paths. Close errors are swallowed so the finalizer
        /// never throws, and the fields are nulled so Close is not called twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                }

                try
                {
                    if (_ftpPrireren != null)
                    {
                        _ftpPrireren.Close();
                        _ftpPrireren = null;
                    }

                    if (_prirerenConnection != null)
                    {
                        _prirerenConnection.Close();
                        _prirerenConnection = null;
                    }
                }
                catch { }

                _disposed = true;
            }
        }

        public void UpdateFirmware(PrirerenConstants.FirmwarePostAction postAction = PrirerenConstants.FirmwarePostAction.Reboot)
        {
            if (!_doUpdate)
            {
                UpdatePrireren.Log("No Firmware-Update needed...", true, true);
                return;
            }

            // The constructor rejects a null connection, so this field is null here only after
            // Dispose has cleared it.
            if (_prirerenConnection == null)
                _prirerenConnection = new Telnet();

            if (_ftpPrireren == null)
                _ftpPrireren = new FtpClient();

            UpdatePrireren.Log("", true, true);
            UpdatePrireren.Log("################################ Firmware Update #################################", true, true);

            if (!Directory.Exists(_tmpDir))
                Directory.CreateDirectory(_tmpDir);

            // Stops before any login when the target does not answer the reachability check.
            if (
                !Ping.VerifyTargetConnection(PrirerenConstants.Instance.PrirerenIp, 40u))
            {
                throw new Exception(Logging.__("_errorConnectionBroken") + " UpdateFirmware");
            }

            UpdatePrireren.Log(Logging.__("_infoCommunicationEstablishing"), false, true);

            _prirerenConnection.EstablishConnection(PrirerenConstants.Instance.PrirerenIp,
                "root",
                PrirerenConstants.Password, 40u);

            if (!_prirerenConnection.IsConnectionEstablished())
            {
                throw new Exception(Logging.__("_errorEstablishingTelnetConnection"));
            }

            if (!_prirerenConnection.VerifyTargetNormalMode())
            {
                throw new Exception(Logging.__("_errorOperationMode"));
            }

            // maybe reboot is running in background, wait 
            // before trying to establish a telnet connection

            _prirerenConnection.WaitForPrireren(80, Logging.__("_waitForPrireren"));

            UpdatePrireren.Log(Logging.__("_infoCommunicationSetUp"), false, true);

            // The FTP destination directory comes from the command connection, so the upload lands
            // where the later rm, df and sha1sum commands look.
            _ftpPrireren.EstablishConnection(PrirerenConstants.Instance.PrirerenIp, "root",
                PrirerenConstants.RootPasswordCipher, _prirerenConnection.GetFtpDestDir(),
                40u);

            if (!_ftpPrireren.connectionEstablished)
            {
                _prirerenConnection.RebootTarget(180);
                throw new Exception(Logging.__("_errorEstablishingFTPConnection"));
            }

            // With zero or several files _firmwareFile stays empty, and Path.Combine then returns
            // _firmwareDir itself, which is what gets passed to UploadFirmwareFile.
            SetFirmwareFile(_firmwareDir);
            var success = UploadFirmwareFile(Path.Combine(_firmwareDir, _firmwareFile));

            // UploadFirmwareFile returns false only when a connection is not established; checksum
            // and disk-space failures throw instead.
            if (success)
            {
                _prirerenConnection.SendCommand("prireren-firmware-update");

                //try to do firmware update 3 times
                for (var i = 0; i < 3; i++)
                {
                    // Attempts i = 0 and 1 log the error and retry; a failure at i = 2 logs the
                    // try-again hint and rethrows, so at most three polls run, and the break ends
                    // the loop on the first success.
                    try
                    {
                        DoFirmwareUpdate();
                    }
                    catch (Exception ex)
                    {
                        UpdatePrireren.Log(ex.Message,true, true);

                        if (i < 2)
                            continue;
                        
                        UpdatePrireren.Log(Logging.__("_infoPleaseTryAgain"),true,true);
                        throw;
                    }

                    break;
                }
            }

            Console.WriteLine(postAction == PrirerenConstants.FirmwarePostAction.Reboot ?
                Logging.__("_infoUpdateFirmwareComplete") : Logging.__("_infoUpdateFirmwareCompleteNoReboot"));

            UpdatePrireren.Log("", true, true);

            // Any post action other than Reboot or StartApp leaves the target as it is after the
            // update.
            if (postAction == PrirerenConstants.FirmwarePostAction.Reboot)
                _prirerenConnection.RebootTarget(180);
            else if (postAction == PrirerenConstants.FirmwarePostAction.StartApp)
                _prirerenConnection.SendAndExpectResponse("prireren-start-applications", "Starting PrireRen Main Application", 30);
        }

        /// <summary>
        /// Polls /tmp/update.log on the target over FTP every 10 seconds after a 12-second head
        /// start and echoes it to the log. It returns when the last non-empty line reports success
        /// or when the no-update-needed text appears; otherwise it throws. The counter check lets
        /// indices 0 to 100 run, so the timeout comes after 101 polls, about 12 + 101 × 10 = 1022
        /// seconds plus transfer time.
        /// </summary>
        private void DoFirmwareUpdate()
        {
            UpdatePrireren.Log(Logging.__("_infoStartFirmwareUpdate"), true, true);
            var still = true;
            var i = 0;
            string localFileName = Path.Combine(_tmpDir, "update.log1");
            
            // Removes a copy left by an earlier attempt so that an old log cannot be taken for the
            // current result.
            if (File.Exists(localFileName)) 
                File.Delete(localFileName);

            // wait for start of update process
            System.Threading.Thread.Sleep((12)*1000);

            while (still)
            {
                if (i > 100)
                {
                    still = false;
                    throw new Exception(Logging.__("_errorTimeoutFirmware"));
                }

                _ftpPrireren.Download("/tmp/update.log", localFileName); //pull the update log from the target

                // If the download produced no local file, the pass only counts toward the timeout.
                if (File.Exists(localFileName))
                {
                    var logFile = new FileInfo(localFileName);
                    var logFileSize = logFile.Length;
                    
                    if (logFileSize > 0)
                    {
                        var logs = File.ReadAllLines(localFileName);
                        // Blank lines are dropped so that a trailing newline does not hide the
                        // real last line.
                        var log = logs.Where(item => item != string.Empty).ToArray();
                        var strLog = log.Last();
                       
                        UpdatePrireren.Log("----------------------------------", false, true);
                        foreach (var item in log) 
                            UpdatePrireren.Log(item, false, true);
                        
                        UpdatePrireren.Log("----------------------------------", false, true);

                        // Success is judged only from the last non-empty line; any other last line
                        // ends in the exception below unless the no-update text is found.
                        if (!strLog.Contains("Updating GSMFirmware succeeded"))
                        {
                            // The extra checks run only with at least two non-empty lines, so a
                            // one-line log that says no update is needed still throws.
                            if (log.Count() > 1) 
                            {
                                if (log.Any(line => line.Contains("No GSMFirmwareupdate needed!")))
                                {
                                    UpdatePrireren.Log("\nNo GSMFirmwareupdate needed!", true, true);
                                    // break leaves the loop without the counter increment or the
                                    // sleep; the local copy is still deleted afterwards.
                                    break;
                                }
                                
                                if (log.Any(line => line.Contains("It seems that PrirerenMain is not running")))
                                {
                                    UpdatePrireren.Log(Logging.__("_errorPrireRenNotRunning"), true, true); 
                                }
                                
                                if (log.Any(line => line.Contains("open firmware file failed")))
                                {
                                    UpdatePrireren.Log(Logging.__("_errorNoFirmwareFile"), true, true); 
                                }
                            }

                            // The diagnostic checks above only add log entries; every path that
                            // reaches here throws, and the retry loop in UpdateFirmware decides
                            // whether to try again.
                            throw new Exception(Logging.__("_errorUpdateFirmware") + localFileName);
                        }
                        
                        UpdatePrireren.Log(Logging.__("_infoSuccessFirmwareUpdate"), true, true); 
                        still = false;
                    }
                    else
                    {
                        // An empty log means the update has not written anything yet; a dot is
                        // printed and polling goes on.
                        UpdatePrireren.Log(".", true, false); 
                    }
                }

                i++;

                if (still)
                {
                    System.Threading.Thread.Sleep(10 * 1000);
                }
            }

            // Reached only on success or no-update; when an exception leaves the method, the file
            // stays until the next attempt deletes it at its start.
            if (File.Exists(localFileName))
            {
                File.Delete(localFileName); 
            }
        }

        /// <summary>
        /// Determines the name of the PrireRen Firmware File from Directpry
        /// </summary>
        /// <param name="firmwareDir"></param>
        private void SetFirmwareFile(string firmwareDir)
        {
            if (Directory.Exists(firmwareDir))
            {
                var di = new DirectoryInfo(firmwareDir);
                // The ordering does not affect the choice, because a file is taken only when
                // exactly one exists.
                var files = di.GetFiles().OrderBy(p => p.CreationTime).ToArray();

                if (files.Count() > 1)
                {
                    Console.WriteLine(Logging.__("_infoOnlyOneFirmwareSupported"));
                }
                else if (files.Count() == 1)
                {
                    _firmwareFile = files[0].Name;
                    // The target configuration is pointed at the file before the upload, so the
                    // command connection must already be logged in.
                    SetFirmwareFileInTargetConfig(_firmwareFile);
                }
            }
        }

        /// <summary>
        /// Wraps a value in single quotes for the target shell and turns each embedded quote into
        /// '\'' (close, escaped quote, reopen); for example ab'c becomes 'ab'\''c', and null
        /// becomes ''.
        /// </summary>
        private static string ShellQuote(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        /// <param name="sourceFileNameWithPath">Normally path with extracted files and sysupgrade-file</param>
        private bool UploadFirmwareFile(string sourceFileNameWithPath)
        {
            // Local variables
            long fileLength = 0;
            string sourceText = string.Empty;
            string sha1CheckSum = string.Empty;
            int sendingTimes = 0;
            int sendingTimesLimit = 10;
            bool checksumOk = false;

            var fileName = Path.GetFileName(sourceFileNameWithPath);

            // The check happens before the local file is opened, so no hashing or remote command
            // runs when either link is down.
            if (!_prirerenConnection.IsConnectionEstablished() || !_ftpPrireren.connectionEstablished)
                return false;

            // A missing local file throws here, before any remote command; the stream is closed
            // right after hashing.
            var fs = new FileStream(sourceFileNameWithPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            var fileInfo = new FileInfo(sourceFileNameWithPath);
            fileLength = fileInfo.Length;
            sha1CheckSum = Crypto.SHA1Checksum(fs);
            fs.Close();

            // Only null is treated as a hashing failure.
            if (sha1CheckSum == null)
            {
                throw new Exception(Logging.__("_errorReadingExtractedChecksum") + fileName);
            }

            // Binary mode keeps the image's bytes unchanged, so the remote SHA-1 can match the
            // local one.
            _ftpPrireren.BinaryMode = true;

            // loop until the transfer of the current file was a success
            while (!checksumOk && sendingTimes < sendingTimesLimit)
            {
                // send file
                UpdatePrireren.Log(Logging.__("_infoUpdating") + ": " + fileName + "...", false, true);

                // remove the file first, if there is an corrupted file on the target
                _prirerenConnection.SendCommand("rm " + _prirerenConnection.GetFtpDestDir() + "/" + ShellQuote(fileName));

                // verify free disk space first
                _prirerenConnection.SendCommand("result=$(df " + _prirerenConnection.GetFtpDestDir()
                                           + "/ | sed -n -e '2p' | awk {'print $4'}) ; echo result=$result");

                sourceText = string.Empty;
                sourceText = _prirerenConnection.GetResponse(10);

                // The response is parsed as a whole number of kilobytes; a non-numeric reply
                // throws from Convert.ToInt64.
                UpdatePrireren.Log(Logging.__("_infoAvailableDiskSpace") + Convert.ToInt64(sourceText) + " kByte", false,
                     true);

                // The free space must exceed the file size plus 2,048,000 bytes: a 10,000,000-byte
                // file needs more than 12,048,000 bytes, so df must report at least 11,766 kB,
                // because 11,765 × 1024 = 12,047,360 fails.
                if (!(fileLength + 2048000L < Convert.ToInt64(sourceText) * 1024))
                {
                    throw new Exception(Logging.__("_errorNotEnoughDiskSpace") + fileName);
                }

                UpdatePrireren.Log(Logging.__("_infoUploadingFile") + fileName, true, true);

                try
                {
                    _ftpPrireren.Upload(sourceFileNameWithPath);
                }
                catch (Exception ex)
                {
                    // The upload error is rethrown with the file name, so an FTP failure ends all
                    // attempts instead of counting as a retry.
                    throw new Exception(Logging.__("_errorFTPUpload") + fileName + "\n" + ex.Message);
                }

                // The remote path uses _firmwareFile, which equals fileName when called from
                // UpdateFirmware; the reply must match the local checksum string exactly.
                _prirerenConnection.SendCommand("result=$(sha1sum " + _prirerenConnection.GetFtpDestDir() + "/" +
                                           ShellQuote(Path.GetFileName(_firmwareFile)) + " | awk '{ print $1 }') ; echo \"result=$result\"");

                sourceText = string.Empty;
                sourceText = _prirerenConnection.GetResponse(20);

                if (!sourceText.Equals(sha1CheckSum))
                {
                    UpdatePrireren.Log(Logging.__("_errorUploadRetry"), true, true);

                    sendingTimes++;
                    // The tenth mismatch throws, so the loop never ends with checksumOk still
                    // false.
                    if (sendingTimes == sendingTimesLimit)
                    {
                        throw new Exception(Logging.__("_errorFileTransferErroneous"));
                    }
                }
                else
                {
                    UpdatePrireren.Log(Logging.__("_infoUploadSuccessful"), true, true);
                    checksumOk = true;
                }
            }

            if (checksumOk)
            {
                UpdatePrireren.Log(Logging.__("_infoFileUpdateSuccessful") + _firmwareFile, true, true);
                return true;
            }
            return false;
        }

        /// <param name="firmwareFile">Name of the firmware file</param>
        private void SetFirmwareFileInTargetConfig(string firmwareFile)
        {
            if (!string.IsNullOrEmpty(firmwareFile))
            {
                // Loads the bus address from the target file into the shell session so that the
                // following dbus-send in that same session can reach the bus.
                _prirerenConnection.SendCommand("export DBUS_SESSION_BUS_ADDRESS=$(cat /var/run/dbus-daemon.addr)");

                var cmdString = "dbus-send --type=method_call --dest=prireren.main /prireren/main public.settings.SetVar ";
                cmdString += "string:prireren.shell string:/prireren/shell string:public.test string:\"system.gsm_path_firmware=";
                // The double-quoted part closes after the directory slash and the single-quoted
                // name follows directly, so the shell joins both into one argument of the form
                // system.gsm_path_firmware=<dir>/<name>.
                cmdString += _prirerenConnection.GetFtpDestDir() + "/\"" + ShellQuote(Path.GetFileName(firmwareFile));

                _prirerenConnection.SendCommand(cmdString);
            }
        }
    }
}
