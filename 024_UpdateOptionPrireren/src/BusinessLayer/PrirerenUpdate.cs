/*
 * Runs firmware and package updates on a remote target through a shell connection and an FTP
 * client, as the base for concrete updaters that supply UpdateSoftware and IsFileNameOK.
 * FlashUpdate needs both connections open and the checksum and size dictionaries filled for the
 * image. It then compares the partition's SHA-1 with the expected one, uploads and checks the
 * image, and erases, writes and verifies the partition with bounded retries. Shell commands end
 * with echo result=..., so each response is a bare exit code or hash that is compared directly.
 * IncrementalUpdate instead uploads a whole package and a cron file over FTP. Dispose closes both
 * connections and clears the shared state.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.Interfaces;
using ICSharpCode.SharpZipLib.Checksum;
using UpdateOptionPrireren.CommunicationLayer;

namespace UpdateOptionPrireren.BusinessLayer
{
    /// <summary>
    /// Derived classes implement UpdateSoftware and IsFileNameOK and combine the protected steps
    /// and state below.
    /// </summary>
    public abstract class PrirerenUpdate : IDisposable
    {
        protected const string ComponentListName = "component.list";
        /// <summary>
        /// Makes Dispose(bool) close and clear only once.
        /// </summary>
        protected bool _disposed = false;

        /* Data Members */
        protected readonly string _tmpDir = String.Empty;
        /// <summary>
        /// GetPackageName requires this directory to hold exactly one file.
        /// </summary>
        protected readonly string _updateDir = String.Empty;
        /// <summary>
        /// Listed without filtering by GetTobyFirmwareFileNames.
        /// </summary>
        protected readonly string _tobyFirmwareDir = String.Empty;
        protected readonly bool _isSsh = false;
        protected string _packageName = String.Empty;
        /// <summary>
        /// IncrementalUpdate uploads this file and throws if it does not exist, so it must be
        /// assigned before that call.
        /// </summary>
        protected FileInfo _fipackageName = null;
        /// <summary>
        /// The four _R names are set by CheckRecoveryFileList from CopyFrom entries containing the
        /// matching marker, and all four must be found there.
        /// </summary>
        protected string _bootloaderRFilename = String.Empty;
        protected string _kernelfsRFilename = String.Empty;
        protected string _rootfsRFilename = String.Empty;
        protected string _appfsRFilename = String.Empty;
        /// <summary>
        /// The _N names are optional counterparts; _appfsNFilename also decides whether FlashUpdate
        /// unmounts /usr/local before erasing.
        /// </summary>
        protected string _bootloaderNFilename = String.Empty;
        protected string _kernelfsNFilename = String.Empty;
        protected string _rootfsNFilename = String.Empty;
        protected string _appfsNFilename = String.Empty;
        /// <summary>
        /// Reported by FirmwareUpdateExecuted and reset to false by Dispose.
        /// </summary>
        protected bool _bFirmwareUpdateExecuted = false;
        protected bool _requireUserInput = true;

        /// <summary>
        /// Shell connection used for every remote command; Dispose closes it and sets it to null.
        /// </summary>
        protected ICommunicationPrireren _prirerenConnection = null;
        /// <summary>
        /// FlashUpdate requires it to be already connected; IncrementalUpdate connects it itself.
        /// </summary>
        protected FtpClient _ftpPrireren = null;
        /// <summary>
        /// Expected SHA-1 hex string per image file name; FlashUpdate throws when the image has no
        /// entry.
        /// </summary>
        protected readonly Dictionary<string, string> _extractedChecksumsDictionary = new Dictionary<string, string>();
        protected readonly Dictionary<string, string> _calculatedChecksumsDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Image sizes in bytes, used by FlashUpdate's disk-space check; a missing entry counts as
        /// 0.
        /// </summary>
        protected readonly Dictionary<string, long> _fileSizesDictionary = new Dictionary<string, long>();

        /* Constructors */
        public PrirerenUpdate(string tmpDir, string updateDir, string tobyFirmwareDir, ICommunicationPrireren communicationPrirerenConnection)
        {
            _tmpDir = tmpDir;
            _updateDir = updateDir;
            _tobyFirmwareDir = tobyFirmwareDir;
            _prirerenConnection = communicationPrirerenConnection;
        }
        /* Destructor calls Dispose(false) to clean up */
        ~PrirerenUpdate()
        {            
            // The finalizer path passes false, but Dispose(bool) still closes both connections
            // because that step is outside the disposing check.
            Dispose(false);
        }

        /* Implement IDisposable */
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /* Dispose(bool), should only release unmanaged resources 
         * if a destructor has not been called, and managed resources 
         * if (disposing) is true */
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    //Release all managed resources here
                }

                // Close and clear run on both the Dispose and finalizer paths; any exception is
                // swallowed, and _disposed is set afterwards anyway.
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

                    _bFirmwareUpdateExecuted = false;
                    _extractedChecksumsDictionary.Clear();
                    _calculatedChecksumsDictionary.Clear();
                    _fileSizesDictionary.Clear();
                }
                catch { }

                _disposed = true;
            }
        }

        /* Abstract methods */
        public abstract void UpdateSoftware(PrirerenFirmwareUpdate fwUpdater, bool recoveryMode);

        public bool FirmwareUpdateExecuted()
        {
            return _bFirmwareUpdateExecuted;
        }

        public bool GetUserReqInput()
        {
            return _requireUserInput;
        }

        public void SetUserReqInput(bool bInput)
        {
            _requireUserInput = bInput;
        }

        public void SetPackageName(string packageName)
        {
            _packageName = packageName;
        }

        /// <summary>
        /// Gives the user three tries and returns the attempts left: 3 on a first success, 1 on a
        /// third. A third failure takes the counter to 0 and throws without logging the retry
        /// lines.
        /// </summary>
        protected uint CheckPassword()
        {
            Crypto.SetLoggingPassword("<LOGGING_PASSWORD>");

            Console.WriteLine(Logging.__("_enterPassword"));
            uint loginAttemps = 3;

            while (!Crypto.CheckLoginPassword())
            {
                loginAttemps--;
                if (loginAttemps == 0)
                    throw new Exception(Logging.__("_errorPasswordIncorrect"));

                UpdatePrireren.Log(Logging.__("_errorPasswordIncorrect"), true);
                UpdatePrireren.Log(loginAttemps.ToString() + Logging.__("_errorWrongPasswordTryAgain"), true);
            }

            return loginAttemps;
        }

        /// <summary>
        /// Returns true only when the four _R markers were all seen; _N names are recorded but do
        /// not affect the result. Matching is by substring, so one name can set several fields, and
        /// a later node overwrites an earlier match. Example: LOADER_R, KERNEL_R and ROOTFS_R but
        /// no APPFS_R gives false, and the three fields stay set.
        /// </summary>
        protected bool CheckRecoveryFileList(XmlElement files)
        {
            bool isOK_Bootloader = false;
            bool isOK_KernelFS = false;
            bool isOK_RootFS = false;
            bool isOK_AppFS = false;

            foreach (XmlNode n in files.ChildNodes)
            {
                if (n["CopyFrom"].InnerText.Contains("LOADER_R"))
                {
                    _bootloaderRFilename = n["CopyFrom"].InnerText;
                    isOK_Bootloader = true;
                }
                if (n["CopyFrom"].InnerText.Contains("KERNEL_R"))
                {
                    _kernelfsRFilename = n["CopyFrom"].InnerText;
                    isOK_KernelFS = true;
                }
                if (n["CopyFrom"].InnerText.Contains("ROOTFS_R"))
                {
                    _rootfsRFilename = n["CopyFrom"].InnerText;
                    isOK_RootFS = true;
                }
                if (n["CopyFrom"].InnerText.Contains("APPFS_R"))
                {
                    _appfsRFilename = n["CopyFrom"].InnerText;
                    isOK_AppFS = true;
                }
                if (n["CopyFrom"].InnerText.Contains("LOADER_N"))
                {
                    _bootloaderNFilename = n["CopyFrom"].InnerText;
                }
                if (n["CopyFrom"].InnerText.Contains("KERNEL_N"))
                {
                    _kernelfsNFilename = n["CopyFrom"].InnerText;
                }
                if (n["CopyFrom"].InnerText.Contains("ROOTFS_N"))
                {
                    _rootfsNFilename = n["CopyFrom"].InnerText;
                }
                if (n["CopyFrom"].InnerText.Contains("APPFS_N"))
                {
                    _appfsNFilename = n["CopyFrom"].InnerText;
                }
            }

            if (isOK_Bootloader && isOK_KernelFS && isOK_RootFS && isOK_AppFS)
                return true;
            else return false;
        }

        /// <summary>
        /// Returns the path of the single file in _updateDir as Directory.GetFiles gives it, after
        /// IsFileNameOK accepts it.
        /// </summary>
        protected string GetPackageName()
        {
            string tmpPackageName = String.Empty;
            string[] fileNames = Directory.GetFiles(_updateDir);

            if (fileNames.Length == 1)
            {
                foreach (string fname in fileNames)
                {
                    // Exceptions from IsFileNameOK are logged, not rethrown, so a failing check
                    // ends in the _errorFileNotFound exception below.
                    try
                    {
                        if (IsFileNameOK(fname))
                        {
                            tmpPackageName = fname;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        UpdatePrireren.Log("Regex exeption: " + ex.Message, true);
                    }
                }
            }
            else
            {
                // Zero files and two or more files raise different messages.
                if (fileNames.Length == 0)
                {
                    throw new Exception(String.Format(Logging.__("_errorMissingUpdateFile"), _updateDir));
                }
                else
                {
                    throw new Exception(String.Format(Logging.__("_errorTooManyUpdateFiles"), _updateDir));
                }
            }

            if (tmpPackageName.Equals(String.Empty))
                throw new Exception(Logging.__("_errorFileNotFound"));

            UpdatePrireren.Log(Logging.__("_infoSelectedUpdateFile") + tmpPackageName, true);

            return tmpPackageName;
        }

        public abstract bool IsFileNameOK(string fileName);

        protected string[] GetTobyFirmwareFileNames()
        {
            return Directory.GetFiles(_tobyFirmwareDir);
        }

        /// <summary>
        /// Wraps the value in single quotes and turns each embedded quote into '\'' (close, escaped
        /// quote, reopen), so the shell sees one literal argument with no expansion. Example: it's
        /// becomes 'it'\''s'; null becomes ''.
        /// </summary>
        protected static string QuoteShellArgument(string value)
        {
            if (value == null) return "''";
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Returns true when the partition already matches or after a verified write, and false
        /// when a connection is down or after 10 failed verify passes. It throws on a missing
        /// checksum, too little space, an FTP error, 10 upload checksum mismatches or a failed
        /// unmount. Steps run in this order: pre-check, space check, upload, upload check, optional
        /// unmount, then erase, write and verify.
        /// </summary>
        protected bool FlashUpdate(string fileName, string fileSystemName)
        {
            long fileSize = 0;
            string response = String.Empty;
            string extractedChecksum = String.Empty;
            string fileSystemPathName = String.Empty;
            int uploadCounter = 0;
            int eraseCounter = 0;
            int maxFileTransferErrors = 10;
            int maxEraseFlashErrors = 10;
            int failedVerifyPasses = 0;
            int maxUpdateMainLoop = 10;
            bool succeededFileTransfer = false;
            bool succeededErase = false;
            bool succeededFileWrite = false;
            bool succeededFlashUpdate = false;

            // Returns before any remote command when either connection is down.
            if (!_prirerenConnection.IsConnectionEstablished() || !_ftpPrireren.connectionEstablished) return false;
 
            // Get the checksum of the current file in the flash - execute the correct command
            // Example: "result=$(sha1sum /dev/mtd0 | awk '{ print $1 }') ; echo \"result=$result\""
            fileSystemPathName = fileSystemName.Insert(fileSystemName.LastIndexOf("mtd") + 3, "block");
            // The line above inserts "block" after the last "mtd", so /dev/mtd3 becomes
            // /dev/mtdblock3. The pre-check hashes that block device, while the final verification
            // hashes fileSystemName itself.
            _prirerenConnection.SendCommand("result=$(sha1sum " + QuoteShellArgument(fileSystemPathName) + " | awk '{ print $1 }') ; " + "echo \"result=$result\"");
            // TryGetValue leaves null when the file has no entry, and the next line turns that
            // into an exception.
            _extractedChecksumsDictionary.TryGetValue(fileName, out extractedChecksum);
            if (extractedChecksum == null) throw new Exception(Logging.__("_errorReadingExtractedChecksum") + fileName);
            response = _prirerenConnection.GetResponse(20);
            // Only a warning; a response of the wrong length fails the comparison below, and the
            // image is uploaded.
            if (response.Length > 0 && response.Length != extractedChecksum.Length) UpdatePrireren.Log("Timing error while getting checksum!!!");

            if (response.Equals(extractedChecksum))
            {
                UpdatePrireren.Log(fileName + " " + Logging.__("_infoUpToDate"), true);
                return true;
            }
            
            // Only checksum mismatches after upload are retried, up to maxFileTransferErrors (10)
            // times; a space shortage or an FTP error throws at once.
            while ((!succeededFileTransfer) && (uploadCounter < maxFileTransferErrors))
            {
                UpdatePrireren.Log(Logging.__("_infoUpdating") + fileName + "...", false);

                /* Check if there is enaugh space on Prireren Device */
                _prirerenConnection.SendCommand("rm -f " + _prirerenConnection.GetFtpDestDir() + "/*.bin");
                // Takes the second line of df output and its fourth column, the free 1K blocks,
                // after old .bin files were removed; a non-numeric response makes Convert.ToInt64
                // throw.
                _prirerenConnection.SendCommand("result=$(df " + _prirerenConnection.GetFtpDestDir() + "/ | sed -n -e '2p' | awk {'print $4'}) ; echo result=$result");
                response = String.Empty;
                response = _prirerenConnection.GetResponse(10);
                UpdatePrireren.Log(Logging.__("_infoAvailableDiskSpace") + (Convert.ToInt64(response)).ToString() + " kByte", false);
                _fileSizesDictionary.TryGetValue(fileName, out fileSize);
                UInt32 ftpOverhead = 2048*1000;
                // Example: df reports 10000, which is 10,240,000 bytes. A 5,000,000-byte image
                // plus the 2,048,000 overhead gives 7,048,000 and passes; an 8,500,000-byte image
                // gives 10,548,000 and throws.
                if (!((fileSize + ftpOverhead) < (Convert.ToInt64(response)) * 1024))
                    throw new Exception(Logging.__("_errorNotEnoughDiskSpace") + fileName);
                
                /* Copy to Prireren via FTP */
                UpdatePrireren.Log(Logging.__("_infoUploadingFile") + fileName, true);
                
                try
                {
                    // The local path is joined with a backslash; a failure is rethrown with the
                    // file name and not retried.
                    _ftpPrireren.Upload(_tmpDir + "\\" + fileName);
                }
                catch (Exception ex)
                {
                    throw new Exception(Logging.__("_errorFTPUpload") + fileName + "\n" + ex.Message);
                }

                // Check if checksum of the uploaded file is matching with extracted checksum
                _prirerenConnection.SendCommand("result=$(sha1sum " + _prirerenConnection.GetFtpDestDir() + "/" + QuoteShellArgument(fileName) + " | awk '{ print $1 }') ; echo \"result=$result\"");
                response = String.Empty;
                response = _prirerenConnection.GetResponse(20);
                // A mismatch counts as one failed attempt, and the tenth one throws instead of
                // leaving the loop quietly.
                if (!response.Equals(extractedChecksum))
                {
                    UpdatePrireren.Log(Logging.__("_errorUploadRetry"), true);
                    succeededFileTransfer = false;
                    uploadCounter++;
                    if (uploadCounter == maxFileTransferErrors) throw new Exception(Logging.__("_errorFileTransferErroneous"));
                }
                else
                {
                    UpdatePrireren.Log(Logging.__("_infoUploadSuccessful"), true);
                    succeededFileTransfer = true;
                }
            }

            /***** START FLASH UPDATE PROCESS *****/
            UpdatePrireren.Log(Logging.__("_infoExecutingUpdate"), true);
                    
            // Unmount the AppFS to be able to erase it
            if (fileName.Equals(_appfsNFilename))
            {
                response = String.Empty;
                uploadCounter = 0;
                // Lazy unmount, retried until the exit code is "0" or 10 attempts have run.
                while ((!response.Equals("0")) && (uploadCounter < maxUpdateMainLoop))
                {
                    _prirerenConnection.SendCommand("umount -l /usr/local/ ; echo \"result=$?\"");
                    response = _prirerenConnection.GetResponse(20);
                    uploadCounter++;
                }

                // Sends a reboot without awaiting its response, then throws.
                if (!response.Equals("0"))
                {
                    _prirerenConnection.SendCommand("reboot ; echo result=$?");
                    throw new Exception(Logging.__("_errorUnmountingAppFS"));
                }
                UpdatePrireren.Log(Logging.__("_infoUnmountedAppFS"));
            }

            // The outer loop allows maxEraseFlashErrors (10) verify passes; the erase and write
            // loops inside each allow maxUpdateMainLoop (10) attempts and share eraseCounter.
            while ((!succeededFlashUpdate) && (failedVerifyPasses < maxEraseFlashErrors)) // MAIN FLASH LOOP
            {
                eraseCounter = 0;
                while ((!succeededErase) && (eraseCounter < maxUpdateMainLoop))
                {
                    ///////////////////////////////////////////////////////////////////
                    // ERASE FLASH UPDATE
                    UpdatePrireren.Log(Logging.__("_infoErasingFlashPartition") + fileSystemName);
                    _prirerenConnection.SendCommand("flash_eraseall " + QuoteShellArgument(fileSystemName) + " ; echo result=$?");

                    response = String.Empty;
                    response = _prirerenConnection.GetResponse(40);

                    if (!response.Equals("0"))
                    {
                        succeededErase = false;
                        UpdatePrireren.Log(Logging.__("_errorErasingFlashFailed"), true);
                        eraseCounter++;
                    }
                    else
                    {
                        UpdatePrireren.Log(Logging.__("_infoEraseSuccessful"));
                        succeededErase = true;
                    }
                }

                eraseCounter = 0;
                while ((!succeededFileWrite) && (eraseCounter < maxUpdateMainLoop))
                {
                    ///////////////////////////////////////////////////////////////////
                    // WRITE FLASH UPDATE
                    UpdatePrireren.Log(Logging.__("_infoWritingFileToFlash") + fileName + " (" + fileSystemName + ")");
                    // Copies the uploaded image from the FTP destination directory into the
                    // partition and checks the exit code.
                    _prirerenConnection.SendCommand("flashcp " + _prirerenConnection.GetFtpDestDir() + "/" + QuoteShellArgument(fileName) + " " + QuoteShellArgument(fileSystemName) + " ; echo result=$?");
                    response = String.Empty;
                    response = _prirerenConnection.GetResponse(40);
                    if (!response.Equals("0"))
                    {
                        succeededFileWrite = false;
                        UpdatePrireren.Log(Logging.__("_errorWritingFileSystem") + fileSystemName + Logging.__("_infoRetrying"), true);
                        eraseCounter++;
                    }
                    else
                    {
                        UpdatePrireren.Log(Logging.__("_infoFileCopiedSuccessfuly") + fileName, true);
                        succeededFileWrite = true;
                    }
                }

                ///////////////////////////////////////////////////////////////////
                // VERIFY WRITTEN FILE - Calculate flash checksum and compare it with previously extracted checksum
                UpdatePrireren.Log(Logging.__("_infoVerifyingFileSystem"));
                // Hashes the partition named by fileSystemName, not the mtdblock path from the
                // pre-check.
                _prirerenConnection.SendCommand("result=$(sha1sum " + QuoteShellArgument(fileSystemName) + " | awk '{ print $1 }') ; echo \"result=$result\"");
                response = String.Empty;
                response = _prirerenConnection.GetResponse(20);
                if (!response.Equals(extractedChecksum))
                {
                    UpdatePrireren.Log(Logging.__("_errorWrongChecksumAfterFlashing") + "(" + response + ":" + extractedChecksum + ")" + Logging.__("_infoRetrying"), true);
                    // Clearing all three flags makes the next pass erase and write again.
                    succeededErase = false;
                    succeededFileWrite = false;
                    succeededFlashUpdate = false;
                    failedVerifyPasses++;
                }
                else succeededFlashUpdate = true;
            }

            // Reaching here without success means all 10 verify passes failed.
            if (succeededFlashUpdate)
            {
                UpdatePrireren.Log(Logging.__("_infoFileUpdateSuccessful") + fileName, true);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the script with "stop" and discards its output. Exit code 0 or 127 (the shell's
        /// command-not-found code) is accepted; any other code reboots the target with a 180 s
        /// timeout and throws.
        /// </summary>
        protected void StopProcess(string _process, string _processFilePath)
        {
            UpdatePrireren.Log(Logging.__("_infoStoppingProcess") + _process, true);
            _prirerenConnection.SendCommand(QuoteShellArgument(_processFilePath) + " stop 1>/dev/null 2>&1 ; echo result=$?");
            string response = _prirerenConnection.GetResponse(20);
            if (!response.Equals("0") && !response.Equals("127"))
            {
                _prirerenConnection.RebootTarget(180, true, false);
                throw new Exception(Logging.__("_errorStoppingProcess"));
            }
        }

        /// <summary>
        /// pkill -0 only tests whether a matching process exists. With no match it returns without
        /// doing anything; with a match it kills the process, and a non-zero exit code reboots the
        /// target and throws.
        /// </summary>
        protected void KillProcess(string _process, string _processFileName)
        {
            UpdatePrireren.Log(Logging.__("_infoStoppingProcess") + _process, true);
            _prirerenConnection.SendCommand("pkill -0 " + QuoteShellArgument(_processFileName) + " ; echo result=$?");
            string response = _prirerenConnection.GetResponse(20);
            if (response.Equals("0"))
            {
                _prirerenConnection.SendCommand("pkill " + QuoteShellArgument(_processFileName) + " ; echo result=$?");
                if (!_prirerenConnection.GetResponse(20).Equals("0"))
                {
                    _prirerenConnection.RebootTarget(180, true, false);
                    throw new Exception(Logging.__("_errorStoppingProcess"));
                }
            }
        }

        /// <summary>
        /// Needs the target to answer a ping within 40 s. It then connects FTP as root to the
        /// incoming directory, uploads the package in binary mode, moves it into LOCAL_incoming,
        /// and uploads cron.update in ASCII mode to the crontabs directory. Every failure inside
        /// the outer try is rethrown with the _errorIncrementalUpdate prefix added.
        /// </summary>
        protected void IncrementalUpdate()
        {
            if (!Ping.VerifyTargetConnection(PrirerenConstants.Instance.PrirerenIp, 40, false, true, false))
            {
                throw new Exception(Logging.__("_errorConnectionBroken") + " IncrementalUpdate");
            }

            try
            {
                string incomingPath = "/data/update/incoming";

                try
                {
                    _ftpPrireren.EstablishConnection(PrirerenConstants.Instance.PrirerenIp, "root", PrirerenConstants.RootPasswordCipher, incomingPath, 40);
                }
                catch (Exception ex)
                {
                    // Rethrown as a plain Exception that carries only the message.
                    throw new Exception(ex.Message);
                }

                if (!_ftpPrireren.connectionEstablished)
                {
                    throw new Exception(Logging.__("_errorEstablishingFTPConnection"));
                }

                UpdatePrireren.Log(Logging.__("_infoUploadingFile") + _packageName + "...", true);
            
                try
                {
                    // Binary mode is used for the package; ASCII mode is set later for the text
                    // cron file.
                    _ftpPrireren.BinaryMode = true;
                }
                catch (Exception ex)
                {
                    throw new Exception(Logging.__("_errorFTPBinaryMode") + "\n" + ex.Message);
                }

                if (_fipackageName.Exists)
                {
                    _ftpPrireren.Upload(_fipackageName.FullName, false);
                }
                else
                {
                    throw new Exception(Logging.__("_errorUpdateFileNotFound") + _fipackageName.Name);
                }

                // Move File to LOCAL_incoming/ folder
                try
                {
                    _ftpPrireren.RenameFile(incomingPath + "/" + _fipackageName.Name, incomingPath + "/LOCAL_incoming/" + _fipackageName.Name, true);
                }
                catch (Exception ex)
                {
                    throw new Exception(Logging.__("_errorMovingUpdateFile") + "\n" + ex.Message);
                }

                // Copy "cron.update" to enable cron task on PRIREREN
                string tempCronDir = System.IO.Path.GetTempPath() + System.IO.Path.DirectorySeparatorChar + "tempCron";
                string tempPath = tempCronDir + System.IO.Path.DirectorySeparatorChar + "cron.update";
                System.IO.FileInfo finfo = new System.IO.FileInfo(tempPath);
                System.IO.Directory.CreateDirectory(tempCronDir);
                // Writes "root" with no newline into a tempCron folder under the system temp path,
                // which is created first.
                System.IO.TextWriter writer = new System.IO.StreamWriter(tempPath);

                writer.Write("root");
                writer.Close();

                string remoteCronPath = "/var/spool/cron/crontabs";
                // Same FTP session, so the next upload lands in the crontabs directory.
                _ftpPrireren.ChangeDir(remoteCronPath);

                try
                {
                    _ftpPrireren.BinaryMode = false;
                }
                catch (Exception ex)
                {
                    throw new Exception(Logging.__("_errorFTPAsciiMode") + "\n" + ex.Message);
                }

                _ftpPrireren.Upload(tempPath, false);
            
                try
                {
                    _ftpPrireren.Close();
                }
                catch (Exception ex)
                {
                    UpdatePrireren.Log(Logging.__("_errorClosingFTPConnection") + "\n" + ex.Message);
                }

                try
                {
                    // Deletes only the file when the temp path is empty, otherwise the whole
                    // tempCron folder; only IOException is caught here, and other errors reach the
                    // outer catch.
                    if (System.IO.Path.GetTempPath() == "")
                        finfo.Delete();
                    else
                        System.IO.Directory.Delete(tempCronDir, true);
                }
                catch (System.IO.IOException ex)
                {
                    throw new Exception(ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Logging.__("_errorIncrementalUpdate") + "\n" + ex.Message);
            }

            UpdatePrireren.Log("\n\n" + Logging.__("_infoUploadSuccessful") + "\n", true);

            // Called again after the close inside the try.
            _ftpPrireren.Close();
        }
        
        /// <summary>
        /// Connects as root with a 40 s timeout, throws if the connection is not up, then reboots
        /// with a 120 s timeout, verbose, outside recovery mode.
        /// </summary>
        public void TestPrirerenRebootSoftware()
        {
            UpdatePrireren.Log(Logging.__("_infoCommunicationEstablishing"));
            _prirerenConnection.EstablishConnection(PrirerenConstants.Instance.PrirerenIp, "root", PrirerenConstants.Password, 40);

            if (!_prirerenConnection.IsConnectionEstablished())
            {
                throw new Exception(Logging.__("_errorEstablishingTelnetConnection"));
            }

            _prirerenConnection.RebootTarget(120, true, false);
        } 
    }
} /* namespace UpdateOptionPrireren.BusinessLayer */
