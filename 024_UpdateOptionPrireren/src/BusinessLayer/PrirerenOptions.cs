/*
 * Runs the target's interactive options tool through an already open terminal connection, and
 * fetches a diagnostic snapshot archive from the target. StartPrirerenOptionsMode sends terminal
 * output to the log on one thread and, in interactive mode, console input to the terminal on a
 * second thread, with the two bool fields as the shared stop signals. The caller spins until a
 * thread stops, then sets both flags, aborts the threads and closes the connection. CheckSnapshot
 * opens its own command session, runs the snapshot tool and downloads the result through the
 * transfer interface. Dispose closes only the command connection, not the transfer.
 */
using System;
using System.Threading;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.CommunicationLayer;
using UpdateOptionPrireren.Interfaces;
using System.IO;

namespace UpdateOptionPrireren.BusinessLayer
{
    public class PrirerenOptions : IDisposable
    {
        private bool _disposed = false;

        private ICommunicationPrireren _prirerenConnection = null;
        /// <summary>
        /// Used only by CheckSnapshot, which closes it itself.
        /// </summary>
        private IDataTransferPrireren _dataTransfer = null;

        public PrirerenOptions(ICommunicationPrireren prirerenConnection, IDataTransferPrireren dataTransfer)
        {
            _prirerenConnection = prirerenConnection;
            _dataTransfer = dataTransfer;
        }

        ~PrirerenOptions()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The same one-time cleanup runs on both paths; Close errors are swallowed so the
        /// finalizer cannot throw.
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

        /// <summary>
        /// Read by the worker loops and set by the caller and TerminalUpdateStopThread; both flags
        /// are reset at the start of StartPrirerenOptionsMode so that a second session can run.
        /// </summary>
        private bool _stopUpdateThread = false;
        private bool _stopInputThread = false;

        /// <summary>
        /// Besides an exception, this is the only way to end the output thread in single-command
        /// mode.
        /// </summary>
        public void TerminalUpdateStopThread()
        {
            this._stopUpdateThread = true;
        }

        /// <summary>
        /// The argument is not read. Each pass waits for terminal output (argument 1) and logs any
        /// non-empty text; a lone progress dot is logged with the second flag false, as the
        /// firmware poll does for its dots. Any exception other than an abort ends the thread after
        /// logging, which also ends the caller's wait.
        /// </summary>
        private void TerminalUpdateThread(Object main)
        {
            // This is done in a seperate thread to show updated 
            // state when the update process changed
            try
            {
                while (!_stopUpdateThread)
                {
                    _prirerenConnection.WaitForResponseFromTerminal(1);

                    var str = _prirerenConnection.GetResponseFromTerminal(false);

                    if (str != "")
                    {
                        if (string.Equals(str.Trim(), "."))
                            UpdatePrireren.Log(str, true, false);
                        else
                            UpdatePrireren.Log(str, true, true);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                UpdatePrireren.Log(Logging.__("_errorConnectionClosed") + "\n" + ex.Message, true, true);
            }
        }

        /// <summary>
        /// Forwards console lines until the connection closes, the stop flag is set or exit is
        /// typed. Exactly "exit" is not sent, while a line such as " exit" is sent and then ends
        /// the loop through the trimmed check. _stopInputThread is set on every exit except an
        /// abort, so the flag shows that input has ended.
        /// </summary>
        private void TerminalInputThread(Object main)
        {
            try
            {
                var str = "";

                while (_prirerenConnection.IsTerminalConnectionOpened() && str.Trim() != "exit" && !_stopInputThread)
                {
                    str = UpdatePrireren.ReadLineAndLogToFile();

                    if (str == "exit")
                    {
                        break;
                    }

                    _prirerenConnection.SendResponseToTerminal(str, true);
                }

                _stopInputThread = true;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                UpdatePrireren.Log(Logging.__("_errorConnectionClosed") + "\n" + ex.Message, true, true);
                _stopInputThread = true;
            }
        }

        /// <summary>
        /// Only checks that the connection is already established and never opens it. An empty
        /// command starts the options tool interactively; otherwise the command is sent once and
        /// only its output is shown.
        /// </summary>
        public void StartPrirerenOptionsMode(string command)
        {
            if (
                !Ping.VerifyTargetConnection(PrirerenConstants.Instance.PrirerenIp, 40u))
            {
                throw new Exception(Logging.__("_errorConnectionBroken") + " StartPrirerenOptionsMode");
            }

            UpdatePrireren.Log(Logging.__("_infoCommunicationEstablishing"), false, true);


            if (!_prirerenConnection.IsConnectionEstablished())
            {
                throw new Exception(Logging.__("_errorEstablishingTelnetConnection"));
            }

            _prirerenConnection.WaitForPrireren(80, Logging.__("_waitForPrireren"));

            _stopUpdateThread = false;
            _stopInputThread = false;

            Thread updateThread = new Thread(TerminalUpdateThread);

            if (String.IsNullOrEmpty(command))
            {
                Thread inputThread = new Thread(TerminalInputThread);
                UpdatePrireren.Log(Logging.__("_infoCommunicationSetUp"), false, true);

                _prirerenConnection.SendResponseToTerminal("prireren-options", true);

                _prirerenConnection.WaitForResponseFromTerminal(10);

                var str = _prirerenConnection.GetResponseFromTerminal(true);

                // This shell reply means the tool is missing; then no thread is started and the
                // method goes straight to the exit message.
                if (str.Contains("-sh: prireren-options: not found"))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    UpdatePrireren.Log("\r\n" + Logging.__("_errorNoOptionsAvailable") + "\r\n", true, true);
                    Console.ForegroundColor = ConsoleColor.Gray;
                }
                else
                {
                    UpdatePrireren.Log(str, true, true);
                    // The spin loop that follows returns when either thread stops, for example
                    // when the user types exit or the connection drops.
                    updateThread.Start("some object");
                    inputThread.Start("some object");

                    while (!(inputThread.ThreadState == ThreadState.Stopped || updateThread.ThreadState == ThreadState.Stopped)) ;
                }

                UpdatePrireren.Log("\r\n" + Logging.__("_infoExitToMainMenu") + "\r\n", true, true);
                // Aborted here because it may still be running when the output thread ended first.
                inputThread.Abort();
            }
            else
            {
                _prirerenConnection.SendResponseToTerminal(command, true);
                // This thread ends only through TerminalUpdateStopThread called from another
                // thread, or through an exception while reading.
                updateThread.Start("some object");

                while (!(updateThread.ThreadState == ThreadState.Stopped)) ;
            }

            // Both flags are set and the output thread is aborted before Close, so no worker keeps
            // using the connection.
            _stopUpdateThread = true;
            _stopInputThread = true;
            updateThread.Abort();
            _prirerenConnection.Close();
        }

        /// <summary>
        /// Returns true only when the archive was downloaded. filename is set to the local path
        /// once it is formed, so it can be non-empty even when the download then fails and false is
        /// returned. Failures before the tool check throw to the caller.
        /// </summary>
        public bool CheckSnapshot(string snpDir, int serialNr, out string filename)
        {
            filename = string.Empty;

            if (
                !Ping.VerifyTargetConnection(PrirerenConstants.Instance.PrirerenIp, 40u))
            {
                throw new Exception(Logging.__("_errorConnectionBroken") + " CheckSnapshot");
            }

            UpdatePrireren.Log(Logging.__("_infoCommunicationEstablishing"), false, true);


            // Opens its own command session, unlike StartPrirerenOptionsMode, which expects one
            // already open.
            _prirerenConnection.EstablishConnection(PrirerenConstants.Instance.PrirerenIp,
               "root",
               PrirerenConstants.Password, 40u);

            if (!_prirerenConnection.IsConnectionEstablished())
            {
                _prirerenConnection.Close();
                throw new Exception(Logging.__("_errorEstablishingTelnetConnection"));
            }

            _prirerenConnection.WaitForPrireren(80, Logging.__("_waitForPrireren"));

            // firstly check if prireren-snapshot is available on connected target
            bool available;
            // SendAndExpectResponse signals a mismatch or timeout by throwing, so the catch is
            // what marks the tool as missing.
            try
            {
                // after sending the command, compare the response if it contains the expression "Exists", which means that the target
                // contains the file /usr/local/bin/prireren-snapshot, otherwise the response could be "Exi""sts" or "NO" and the
                // comparasion fails, therefore no file.
                _prirerenConnection.SendAndExpectResponse("[ -f /usr/local/bin/prireren-snapshot ] && echo \"Exi\"\"sts\" || echo \"NO\"", "Exists");
                available = true;
            }
            catch (Exception ex)
            {
                UpdatePrireren.Log(ex.Message, false, true);
                available = false;
            }

            if (available)
            {
                // From here on, available means the archive was downloaded, which is what the
                // method returns.
                available = false;
                var snapshotCreated = false;

                // if prireren-snapshot is available execute it on target, after completion
                // move the target file (/var/log/prireren-snapshot*.tgz) to /var/log/prireren-snapshot_res
                try
                {
                    // The steps are chained with &&, so the expected path is printed only if the
                    // tool succeeded and its archive was moved; the timeout argument converts to
                    // 40.
                    _prirerenConnection.SendAndExpectResponse("rm -f /var/log/prireren-snapshot*.tgz && " +
                                                          "/usr/local/bin/prireren-snapshot && " +
                                                          "mv /var/log/prireren-snapshot*.tgz /var/log/prireren-snapshot_res && " +
                                                          "ls /var/log/prireren-snapshot_r*",
                                                          "/var/log/prireren-snapshot_res",
                                                          Convert.ToInt16(40u));
                    snapshotCreated = true;
                }
                catch (Exception ex)
                {
                    // A failed or timed-out snapshot is logged and the download below is
                    // skipped, so an old _res file left from an earlier run is not fetched.
                    UpdatePrireren.Log(ex.Message, false, true);
                }

                // after completion of prireren-snapshot, the generated file should be available under /var/log/prireren-snapshot_res

                // download the file and store it on the local computer
                if (snapshotCreated)
                try
                {
                    var exists = Directory.Exists(snpDir);
                    if (!exists)
                        Directory.CreateDirectory(snpDir);

                    _dataTransfer.EstablishConnection(PrirerenConstants.Instance.PrirerenIp, "root",
                        PrirerenConstants.RootPasswordCipher, _prirerenConnection.GetFtpDestDir(),
                        40u);

                    if (!_dataTransfer.IsConnectionEstablished())
                    {
                        // Closing the session and throwing here lands in the catch below, which
                        // only logs the message; the session is closed again at the end.
                        _prirerenConnection.Close();
                        throw new Exception(Logging.__("_errorEstablishingFTPConnection"));
                    }

                    var filePattern = "PrireRen_Snapshot" + "_SN{0}_{1:yyyy-MM-dd-HH_mm_ss}.{2}";
                    // Example: serial 1234 gives PrireRen_Snapshot_SN1234_yyyy-MM-dd-HH_mm_ss.tgz with
                    // the local time filled in, so repeated runs get distinct names.
                    var newFilename = string.Format(filePattern, serialNr, DateTime.Now, "tgz");

                    filename = Path.Combine(snpDir, newFilename);

                    _dataTransfer.Download("/var/log/prireren-snapshot_res", filename); //pull the data from the target
                    
                    available = true;
                }
                catch (Exception ex)
                {
                    UpdatePrireren.Log(ex.Message, false, true);
                }

                // Reached whether or not the snapshot step succeeded, as long as the tool was
                // found.
                _dataTransfer.Close();
            }

            // Reached on every path after the tool check, so the command session never stays open
            // after a normal return.
            _prirerenConnection.Close();

            return available;
        }
    }
}
