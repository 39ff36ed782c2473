/*
 * Drives a Telnet login session to a target device on port 23, sending shell commands and reading
 * the terminal's virtual screen for prompts and "result=" lines. EstablishConnection with
 * credentials stores the server, user and password so that the parameterless overload can log in
 * again when a later call finds the screen gone or the session flagged as down. The read methods
 * share one retry scheme: up to ten attempts, a forced fresh login on the sixth, and a ping of the
 * target after each failed attempt that throws when the target no longer answers. Commands that
 * report a value echo "result=<value>", which GetResponse extracts. The higher-level helpers query
 * uptime and boot mode, and drive a reboot by waiting for the host to stop and then resume
 * answering pings.
 */
using System;
using System.Threading;
using UpdateOptionPrireren;
using UpdateOptionPrireren.CommonTools.Core;
using UpdateOptionPrireren.Interfaces;
using UpdateOptionPrireren.CommonTools;

namespace UpdateOptionPrireren.CommunicationLayer
{
    public class Telnet : ICommunicationPrireren
    {
        /// <summary>
        /// Target host passed to Terminal and to every ping check; kept so the parameterless
        /// EstablishConnection can reconnect to the same host.
        /// </summary>
        private string server;
        /// <summary>
        /// Static, so all Telnet instances share it; the last login name set by any instance is the
        /// one used for reconnects and for building the expected shell prompt.
        /// </summary>
        private static string username;
        /// <summary>
        /// Read by InternEstablishConnection and by the reconnect overload; it is never passed to
        /// them as a parameter.
        /// </summary>
        private string password;
        /// <summary>
        /// Set to true at the start of each RebootTarget and cleared only when the target answers
        /// pings again, so it stays true after any failed or aborted reboot.
        /// </summary>
        public static bool RebootError = false;
        public Terminal term = null;
        public bool connectionEstablished = false;
        /// <summary>
        /// While false, SendCommand and the retry loops never start a reconnect; both login
        /// routines clear it so that a failing wait inside a login cannot start a nested login.
        /// </summary>
        private bool _useReconnect = false;
        /// <summary>
        /// Zero-based attempt index at which the retry loops force a fresh login and pause one
        /// second; with nMaxRetries at 10 this is the sixth of ten attempts.
        /// </summary>
        private int nReconnect = 5;     //should be something different from 0
        private int nMaxRetries = 10;
        /// <summary>
        /// Static; each InternEstablishConnection overwrites it with its login timeout, and it is
        /// then handed to Ping.VerifyTargetConnection after every failed read attempt.
        /// </summary>
        private static uint targetConnectionTimeout = 40;
        //
        //Constructor
        //
        public Telnet()
        {

        }

        public void EstablishConnection(string server, string username, string password, uint timeout)
        {
            // Stored before logging in because InternEstablishConnection reads the password from
            // this field.
            this.password = password;
            _useReconnect = false;
            // Up to three attempts. An exception closes the terminal, is logged and leads to the
            // next attempt. A normal return ends the loop, even when Connect failed and
            // connectionEstablished stayed false.
            for (int retry = 0; retry < 3; retry++)
            {
               
                try
                {
                    InternEstablishConnection(server, username, timeout);
                }
                catch (Exception e)
                {
                    Close();
                    UpdatePrireren.Log(e.Message, true, true);
                    continue;
                }
                break;

            }
            // Reconnects are enabled after the loop whether or not any attempt logged in.
            _useReconnect = true;
        }

        public bool IsSsh()
        {
            return false;
        }

        /// <summary>
        /// Runs the login in order: the login prompt, the user name, the password prompt, the
        /// password, then the shell prompt. Each wait throws if it fails, so connectionEstablished
        /// becomes true only after all three prompts were seen.
        /// </summary>
        public void InternEstablishConnection(string _server, string _username, uint _timeout)
        {
            server = _server;
            username = _username;
            // Also replaces the static timeout used by the ping checks in the retry loops.
            targetConnectionTimeout = _timeout;
            int colNumber = 120;
            int rowNumber = 1000;
            string response = String.Empty;
            // Any previous terminal is closed before it is replaced, so only one session object is
            // held.
            if (term != null)
                term.Close();
            term = new Terminal(server, 23, (int)_timeout, colNumber, rowNumber);
           
            // While this is false, SendCommand still sends as long as a screen exists, because
            // reconnects are disabled during the login.
            connectionEstablished = false;
            if (term.Connect())
            {
                //After telnet session establishment, you can receive one of the below as response
                //Note: If connection rejected you will get response = null.
                TelnetExpectResponse("prireren login:", (int)_timeout);

                UpdatePrireren.Log(Logging.__("_infoLoginReceived"), false, true);

                SendCommand(username);

                TelnetExpectResponse("Password:", (int)_timeout);                

                SendCommand(password); 

                // Expected shell prompt text. For user "op" it is "op@prireren:op #", while root
                // is matched as "root@prireren:/root #".
                string aux = username + "@prireren:" + username + " #";
                if (username == "root") {
                    aux = username + "@prireren:/" + username + " #";
                }

                TelnetExpectResponse(aux, (int)_timeout);

                UpdatePrireren.Log(Logging.__("_infoLoggedIn"), false, true);

                UpdatePrireren.Log(Logging.__("_infoTelnetConnectionEstablished"), false, true);

                connectionEstablished = true;
            }
            else
            {
                connectionEstablished = false;
            }
          
        }

        /// <summary>
        /// Reconnect path used by SendCommand, WaitForPrireren and the retry loops. It repeats the
        /// login with the stored server, user and password, but with a fixed 10-second timeout and
        /// 79 columns instead of the values from the first login.
        /// </summary>
        public void EstablishConnection()
        {
            // Disabled for the duration of this login so that its own waits and sends cannot call
            // back into it.
            _useReconnect = false;
            int timeout = 10;
            int colNumber = 79;
            int rowNumber = 1000;
            string response = String.Empty;
            if (term != null)
                term.Close();
            term = new Terminal(server, 23, timeout, colNumber, rowNumber);

            connectionEstablished = false;
            if (term.Connect())
            {
                //After telnet session establishment, you can receive one of the below as response
                //Note: If connection rejected you will get response = null.
                TelnetExpectResponse("prireren login:", timeout);

                UpdatePrireren.Log(Logging.__("_infoLoginReceived"), false, true);

                SendCommand(username);

                TelnetExpectResponse("Password:", timeout);               

                SendCommand(password);

                string aux = username + "@prireren:" + username + " #";
                if (username == "root") {
                    aux = username + "@prireren:/" + username + " #";
                }                

                TelnetExpectResponse(aux, timeout);

                UpdatePrireren.Log(Logging.__("_infoLoggedIn"), false, true);

                UpdatePrireren.Log(Logging.__("_infoTelnetConnectionEstablished"), false, true);

                connectionEstablished = true;
            }
            else
            {
                connectionEstablished = false;
            }
            // Reached only when no login step threw; an exception from a wait propagates with
            // reconnects still disabled.
            _useReconnect = true;
        }

        /// <summary>
        /// Reconnects first if the screen is missing or the session is flagged down, and reconnects
        /// are allowed. It then sends the command followed by an end of line.
        /// </summary>
        public void SendCommand(string command)
        {
            if (term.VirtualScreen == null || !connectionEstablished)
            {
                if (_useReconnect)
                    EstablishConnection();
                // Only a missing screen stops the send; a session flagged down that still has a
                // screen gets the command anyway.
                if (term.VirtualScreen == null)
                {
                    throw new Exception(Logging.__("_errorSendTelnetCmdWithoutConnection"));
                }
            }
            term.SendResponse(command, true);
        }

        public void WaitForPrireren(int timeout, string msg)
        {

            //seconds from start
            SendCommand("result=$(cat /proc/uptime | awk '{ print $1 }') ; echo result=$result");
            // The pattern in GetResponse stops at the decimal point of /proc/uptime, so an uptime
            // of "1234.56" yields "1234", which Convert.ToInt32 accepts.
            string uptimeString = GetResponse(10);
            int seconds = Convert.ToInt32(uptimeString);
            if (seconds < timeout)
            {
                // Sleeps for the time left until the target has been up for timeout seconds, e.g.
                // timeout 120 and uptime 45 gives 75000 ms.
                int sleepMilliSeconds = (timeout - seconds) * 1000;
                System.Threading.Thread.Sleep(sleepMilliSeconds);
            }
            // The session may have dropped during the sleep, so the connection is checked again
            // afterwards.
            if (term.VirtualScreen == null || !connectionEstablished)
            {
                if (_useReconnect)
                    EstablishConnection();
            }
        }

        public bool UpdloadFile(string sourceFileName, string destinationFileName)
        {
            // File upload is not offered over this Telnet transport; callers get
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public void WaitForResponseFromTerminal(int timeout)
        {
            term.WaitForResponse(timeout);
        }

        public string GetResponseFromTerminal(bool isOptionsReport = false)
        {
            
            return term.GetResponse();
        }

        public bool IsTerminalConnectionOpened()
        {
            return term.IsOpenConnection();
        }

        public bool SendResponseToTerminal(string response, bool endLine)
        {
            return term.SendResponse(response, endLine);
        }

        /// <summary>
        /// Returns the value of the first "result=&lt;word&gt;" line found on the screen, retrying
        /// across reconnects. It throws when the target stops answering pings or after all attempts
        /// fail.
        /// </summary>
        public string GetResponse(int timeoutSeconds)
        {
            string result = String.Empty;

            // The iterator part logs a retry notice after every attempt that did not return.
            for (int test = 0; test < nMaxRetries; UpdatePrireren.Log(Logging.__("_errorResponseTimeoutRetry") + " GetResponse(int)", false, true), test++)
            {
                // On the sixth attempt a fresh login is forced, followed by a one-second pause,
                // even if the session looks healthy.
                if(test == nReconnect)
                {
                    if (_useReconnect)
                        EstablishConnection();
                    Thread.Sleep(1000);
                }
                    
                if (term.VirtualScreen == null || !connectionEstablished)
                {
                    if (_useReconnect)
                        EstablishConnection();
                }

                DateTime targetTime = DateTime.Now.AddSeconds(timeoutSeconds);
                UpdatePrireren.Log("...", false, false);
                result = String.Empty;
                // Repeats while nothing was matched; a null from WaitForRegEx ends the inner loop
                // and counts as a failed attempt.
                while (result != null && result.Equals(string.Empty))
                {
                    if (term.VirtualScreen != null)
                    {
                        // After "result=" the pattern needs at least one word character, so the
                        // echoed command text ("result=$(" or "result=$result") never matches,
                        // only the printed value does. An empty value cannot match either.
                        string regEx = @"result=(\w+)+";
                        result = term.WaitForRegEx(regEx, timeoutSeconds);

                        if (result == null)
                            break;

                        // Keeps only the text after the first '=', e.g. "result=normal" becomes
                        // "normal".
                        result = result.Substring(result.IndexOf('=') + 1);
                        term.VirtualScreen.CleanScreen();
                        term.VirtualScreen.Hardcopy();
                    }
                    else
                    {
                        break;
                    }
                }
                if (result != null && !result.Equals(string.Empty))
                    return result;
                // A failed attempt is retried only if the target still answers a ping; otherwise
                // the method throws at once.
                if(!Ping.VerifyTargetConnection(server, targetConnectionTimeout, false, false, false))
                {
                    throw new Exception(Logging.__("_errorConnectionBroken") + " GetResponse(int)");
                }
            }

            // All ten attempts ran out without a value.
            UpdatePrireren.Log(Logging.__("_errorResponseTimeoutRetry") + " GetResponse(int)", true, true);
            throw new Exception(Logging.__("_errorTelnetResponse"));
        }

       

        /// <summary>
        /// Same retry scheme as GetResponse, but accepts any non-empty line rather than a "result="
        /// line.
        /// </summary>
        public string TelnetGetAnyResponse(int timeoutSeconds)
        {
            string result = String.Empty;

            for (int test = 0; test < nMaxRetries; UpdatePrireren.Log(Logging.__("_errorResponseTimeoutRetry") + " TelnetGetAnyResponse(int)", false, true), test++)
            {
                if (test == nReconnect)
                {
                    if (_useReconnect)
                        EstablishConnection();
                    Thread.Sleep(1000);
                }

                if (term.VirtualScreen == null || !connectionEstablished)
                {
                    if (_useReconnect)
                        EstablishConnection();
                }

                DateTime targetTime = DateTime.Now.AddSeconds(timeoutSeconds);
                UpdatePrireren.Log("...", false, true);
                result = String.Empty;
                while (result != null && result.Equals(string.Empty))
                {
                    if (term.VirtualScreen != null)
                    {
                        // Writes the current screen contents to the console before each wait.
                        Console.WriteLine(term.VirtualScreen.Hardcopy().TrimEnd());
                        String regEx = @".+";
                        result = term.WaitForRegEx(regEx, timeoutSeconds);

                        if (result == null)
                            break;

                        // Text after the first '=' is returned. A line without '=' gives IndexOf
                        // -1, so the whole line is kept, and "a=b=c" becomes "b=c".
                        result = result.Substring(result.IndexOf('=') + 1);
                        term.VirtualScreen.CleanScreen();
                        term.VirtualScreen.Hardcopy();
                    }
                    else
                    {
                        break;
                    }
                }
                if (result != null && !result.Equals(string.Empty))
                    return result;
                if (!Ping.VerifyTargetConnection(server, targetConnectionTimeout, false, false, false))
                {
                    throw new Exception(Logging.__("_errorConnectionBroken") + " TelnetGetAnyResponse(int)");
                }
            }

            UpdatePrireren.Log(Logging.__("_errorResponseTimeoutRetry") + " TelnetGetAnyResponse(int)", true, true);
            throw new Exception(Logging.__("_errorTelnetResponse"));
        }

        /// <summary>
        /// Waits until the screen yields exactly the expected text. It uses the shared retry scheme
        /// and returns normally on success or throws on failure.
        /// </summary>
        public void TelnetExpectResponse(string expectedResponse, int timeoutSeconds)
        {
            string response = String.Empty;

            int test = 0;
            bool responseReceived = false;
            for (; test < nMaxRetries; test++)
            {
                if (test == nReconnect)
                {
                    if (_useReconnect)
                        EstablishConnection();
                    Thread.Sleep(1000);
                }

                if (term.VirtualScreen == null || !connectionEstablished)
                {
                    if (_useReconnect)
                        EstablishConnection();
                }

                DateTime targetTime = DateTime.Now.AddSeconds(timeoutSeconds);
                UpdatePrireren.Log(Logging.__("_infoTelnetWaitingForResponse") + expectedResponse, false, true);
                response = String.Empty;
                // Trailing spaces are trimmed and the rest must equal the expected text exactly;
                // the assignment records whether this attempt succeeded.
                while (response != null && !(responseReceived = response.TrimEnd(" ".ToCharArray()).Equals(expectedResponse)))
                {
                    if (term.VirtualScreen != null)
                    {
                        response = term.WaitForString(expectedResponse, true, timeoutSeconds);
                    }
                    else
                    {
                        break;
                    }
                }
                if (responseReceived)
                {
                    UpdatePrireren.Log(Logging.__("_infoTelnetAnswerReceived") + response, false, true);
                    if (term != null && term.VirtualScreen != null)
                    {
                        term.VirtualScreen.CleanScreen();
                        term.VirtualScreen.Hardcopy();
                    }
                    return;
                }
                // If the target does not answer a ping after a failed attempt, the method throws
                // instead of retrying.
                if (!Ping.VerifyTargetConnection(server, targetConnectionTimeout, false, false, false))
                {
                    throw new Exception(Logging.__("_errorConnectionBroken") + " TelnetExpectResponse(string,int)");
                }
                UpdatePrireren.Log(Logging.__("_errorResponseTimeoutRetry") + " TelnetExpectResponse(string,int)", false, true);
            }
            throw new Exception(Logging.__("_errorTelnetResponse"));
        }

        /// <summary>
        /// Single attempt only: there is no reconnect, ping check or retry. WaitForString is called
        /// without a timeout argument, so its own default applies.
        /// </summary>
        public void SendAndExpectResponse(string telnetCommand, string expectedResponse)
        {
            string response;
            bool responseReceived = false;
            response = String.Empty;
           
                SendCommand(telnetCommand);
                UpdatePrireren.Log(Logging.__("_infoTelnetWaitingForResponse") + expectedResponse, false, true);

                while (response != null && !(responseReceived = response.TrimEnd(" ".ToCharArray()).Equals(expectedResponse)))
                {

                    if (term.VirtualScreen != null)
                    {
                        response = term.WaitForString(expectedResponse);
                    }
                    else
                    {
                        break;
                    }
                }
                if (responseReceived)
                {

                    UpdatePrireren.Log(Logging.__("_infoTelnetAnswerReceived") + response, false, true);

                    term.VirtualScreen.CleanScreen();
                    term.VirtualScreen.Hardcopy();
                }
                else
                {
                    throw new Exception(Logging.__("_errorResponseTimeoutRetry") + "TelnetSendAndExpectResponse " + expectedResponse);
                }

        }

        /// <summary>
        /// Retrying form: each attempt checks the connection and sends the command again before
        /// waiting, so a command may run more than once on the target.
        /// </summary>
        public void SendAndExpectResponse(string telnetCommand, string expectedResponse, int timeoutSeconds)
        {
            string response;
            bool responseReceived = false;
            int test = 0;
            // The iterator log runs only after a failed attempt, because success leaves the loop
            // with break.
            for (; test < nMaxRetries; UpdatePrireren.Log(string.Format("Expected response: {0} Timeout: {1}", Logging.__("_errorResponseTimeoutRetry"), timeoutSeconds), true, true), test++)
            {
                if (test == nReconnect)
                {
                    if (_useReconnect)
                        EstablishConnection();
                    Thread.Sleep(1000);
                    
                }

                if (term.VirtualScreen == null || !connectionEstablished)
                {
                    if (_useReconnect)
                        EstablishConnection();
                }
                response = String.Empty;

                SendCommand(telnetCommand);
                UpdatePrireren.Log(Logging.__("_infoTelnetWaitingForResponse") + expectedResponse, false, true);

                while (response != null && !(responseReceived = response.TrimEnd(" ".ToCharArray()).Equals(expectedResponse)))
                {
                    if (term.VirtualScreen != null)
                    {
                        response = term.WaitForString(expectedResponse, true, timeoutSeconds);
                    }
                    else
                    {
                        break;
                    }
                }
                if (responseReceived)
                {
                    UpdatePrireren.Log(Logging.__("_infoTelnetAnswerReceived") + response, false, true);

                    term.VirtualScreen.CleanScreen();
                    term.VirtualScreen.Hardcopy();
                    
                    break;
                }
                if (!Ping.VerifyTargetConnection(server, targetConnectionTimeout, false, false, false))
                {
                    throw new Exception(Logging.__("_errorConnectionBroken") + " TelnetSendAndExpectResponse(string,string,int)");
                }
            }

            // Reached after a break on success or after all attempts; only the latter throws.
            if (!responseReceived)
            {
                throw new Exception(Logging.__("_errorTelnetResponse"));
            }
        }

        public bool IsTelnet()
        {
            return true;
        }

        /// <summary>
        /// Returns false without sending anything when no session is established; otherwise true
        /// only if the boot mode variable prints exactly "normal".
        /// </summary>
        public bool VerifyTargetNormalMode()
        {
            if (connectionEstablished)
            {

                SendCommand("result=$(echo $PRIREREN_BOOT_MODE); echo result=$result");
                string result = String.Empty;

                // An unset variable prints "result=" with no value, which GetResponse cannot
                // match. That case ends in an exception rather than false.
                result = GetResponse(10);

                if (result.Equals("normal"))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }

        public bool RebootTarget(uint timeoutSeconds = 180, bool verbose = true, bool recoveryMode = false)
        {
            // Assumed to fail until the target has gone down and come back.
            RebootError = true;

            if (connectionEstablished)
            {
                SendCommand("reboot ; echo result=$?");
                // "0" is the exit status of the reboot command as echoed by the shell; any other
                // value logs an error and returns false.
                if (!GetResponse(10).Equals("0"))
                {
                    UpdatePrireren.Log(Logging.__("_errorRebootingTarget"), true, true);
                }
                else
                {
                    UpdatePrireren.Log(Logging.__("_infoRebootingTarget"), true, true);
                    UpdatePrireren.Log(Logging.__("_infoWaitingForTargetToShutDown"), true, true);

                    int timer = 0;
                    // First phase: polls once a second until the host stops answering pings. The
                    // timer counts these polls, so timeoutSeconds 180 allows about 180 polls.
                    while (timer < timeoutSeconds && CommunicationUtils.PingHost(server, "testOK", 1000))
                    {
                        if (verbose) UpdatePrireren.Log(".", true, false);
                        Thread.Sleep(1000);
                        timer++;
                    }
                    UpdatePrireren.Log("", true, true);

                    // The timer reaching the limit means the host never stopped answering, which
                    // is logged as a stop failure.
                    if (timer < timeoutSeconds)
                    {
                        UpdatePrireren.Log(Logging.__("_infoTargetDown"), true, true);
                        UpdatePrireren.Log(Logging.__("_infoWaitingForTargetToComeUp"), true, true);
                        timer = 0;

                        // Second phase: the timer restarts and polls until the host answers again,
                        // within the same limit.
                        while (timer < timeoutSeconds && !CommunicationUtils.PingHost(server, "testOK", 1000))
                        {
                            if (verbose) UpdatePrireren.Log(".", true, false);
                            Thread.Sleep(1000);
                            timer++;
                        }
                        UpdatePrireren.Log("", true, true);

                        if (timer >= timeoutSeconds)
                            UpdatePrireren.Log(Logging.__("_errorStartingTarget"), true, true);
                        else
                        {
                            RebootError = false;
                            return true;
                        }
                    }
                    else
                        UpdatePrireren.Log(Logging.__("_errorStopingTarget"), true, true);
                }
            }
            else
            {
                UpdatePrireren.Log(Logging.__("_errorRebootingTarget"), true, true);
            }

            // Reached on every failure path; RebootError remains true.
            return false;

        }

        public bool IsConnectionEstablished()
        {
            return connectionEstablished;
        }

        public string GetFtpDestDir()
        {
            // Fixed destination directory on the target.
            return "/tmp";
        }

        #region CLOSE
        /// <summary>
        /// The terminal object is kept after closing, so a later SendCommand or read loop can log
        /// in again when reconnects are enabled.
        /// </summary>
        public void Close()
        {
            if (term != null)
            {
                term.Close();
            }
            connectionEstablished = false;
        }

        #endregion
    }
}
