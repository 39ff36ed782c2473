/*
 * Talks to a target over SSH in two ways. Ssh runs one-shot commands through a shared SshClient
 * and keeps the last output for GetResponse and the expect helpers. SshTerminal holds a separate
 * interactive shell stream for writing keystroke-style input. A connection call such as
 * EstablishConnection must come first, because it stores the ConnectionInfo that SendCommand and
 * UpdloadFile reuse. RebootTarget sends a reboot command in the background, then polls ping until
 * the host first goes down and then comes back.
 */
using Renci.SshNet;
using System;
using System.IO;
using System.Threading.Tasks;
using UpdateOptionPrireren.Interfaces;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.CommonTools.Core;
using System.Threading;
using System.Text.RegularExpressions;

namespace UpdateOptionPrireren.CommunicationLayer
{
    /// <summary>
    /// Wraps an interactive shell on its own SshClient, separate from the one Ssh uses for
    /// commands. The constructor connects at once, so a failed connect throws from the constructor.
    /// </summary>
    public class SshTerminal : IDisposable
    {
        /// <summary>
        /// Static, so each new terminal overwrites it. OpenShell and CheckConnection in every
        /// instance then use the last ConnectionInfo passed in.
        /// </summary>
        private static ConnectionInfo connNfo;
        private StreamWriter writer = null;
        private StreamReader reader = null;
        private SshClient sshClient = null;

        public SshTerminal(ConnectionInfo connectionInfo)
        {
            connNfo = connectionInfo;
            OpenShell();
        }

        public bool OpenShell(uint timeoutSeconds = 180, bool verbose = true)
        {
            this.sshClient = new SshClient(connNfo);
            sshClient.Connect();
            // This is an SSH.NET shell stream with terminal type "Tail", 80 columns by 24 rows,
            // 800 by 600 pixels and a 1024-byte buffer.
            Renci.SshNet.ShellStream shellStream = sshClient.CreateShellStream("Tail", 80, 24, 800, 600, 1024);
            this.writer = new StreamWriter(shellStream);
            this.writer.AutoFlush = true;
            this.reader = new StreamReader(shellStream);
            return true;
        }

        public string GetResponse(bool isOptionsReport)
        {
            // This may rebuild the client and reader first, so the read uses the current shell.
            CheckConnection();            
            string result = reader.ReadToEnd();
            Thread.Sleep(100);

            return result;
        }

        public bool SendResponse(string response, bool endLine)
        {
            // Null or empty input counts as sent and never touches the connection.
            if (string.IsNullOrEmpty(response))
                return true;

            // This runs outside the try. If reconnecting fails, its "SSH connection lost!"
            // exception reaches the caller instead of producing false.
            CheckConnection();
            
            try
            {
                TrySendResponse(response, endLine);
            }
            catch
            {
                // After a failed write the shell is reopened once and the write repeated. A second
                // failure returns false.
                OpenShell();
                try
                {
                    TrySendResponse(response, endLine);
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }

        private void TrySendResponse(string response, bool endLine)
        {
            writer.Write(response);

            // Line mode appends CR LF after the text.
            if (endLine)
                writer.Write("\r\n");

            writer.Flush();
        }

        public void WaitForResponse(int timeout = 10)
        {

        }

        public bool IsOpenConnection()
        {
            return CheckConnection();            
        }

        /// <summary>
        /// Rebuilds the client, writer and reader the same way OpenShell does, but only when the
        /// client reports it is disconnected. It returns true or throws, never false, so
        /// IsOpenConnection behaves the same way.
        /// </summary>
        private bool CheckConnection()
        {
            if (!sshClient.IsConnected)
            {
                try
                {
                    this.sshClient = new SshClient(connNfo);
                    sshClient.Connect();
                    Renci.SshNet.ShellStream shellStream = sshClient.CreateShellStream("Tail", 80, 24, 800, 600, 1024);
                    this.writer = new StreamWriter(shellStream);
                    this.writer.AutoFlush = true;
                    this.reader = new StreamReader(shellStream);
                }
                catch (Exception)
                {
                    throw new Exception("SSH connection lost!");                    
                }
            }
            return true;
        }

        public void Dispose()
        {
            if (sshClient != null)
                sshClient.Dispose();
            if (writer != null)
                writer.Dispose();
            if (reader != null)
                reader.Dispose();
        }
    }

    /// <summary>
    /// The SSH implementation of ICommunicationPrireren. The client, terminal and RebootError are
    /// static, so every instance shares one connection.
    /// </summary>
    public class Ssh : ICommunicationPrireren
    {
        /// <summary>
        /// Set to true only when GetSshClient returns normally. It is reset at the start of every
        /// InternEstablishConnection.
        /// </summary>
        private bool connectionEstablished = false;
        /// <summary>
        /// Set by the string overload of GetSshClient before connecting, so it changes even when
        /// the connect fails. SendCommand and UpdloadFile reuse it.
        /// </summary>
        private ConnectionInfo connNfo;
        private string server;
        
        /// <summary>
        /// Output of the last SendCommand. GetResponse, SendAndExpectResponse and
        /// VerifyTargetNormalMode read it.
        /// </summary>
        private string response;
        public static bool RebootError = false;
        private static SshTerminal sshTerminal;
        private static SshClient sshclient;

        private static string lastConnectedServer;
        private static string lastConnectedUserName;
        private static string lastConnectedPassword;

        
        /// <summary>
        /// Builds password authentication on port 22 and delegates to the overload that shares the
        /// static client.
        /// </summary>
        private SshClient GetSshClient(string server, string username, string password)
        {      
            connNfo = new ConnectionInfo(
                server,
                22,
                username,
                new PasswordAuthenticationMethod(username, password));
            return GetSshClient(connNfo);
        }

        /// <summary>
        /// The shared client is reused when it exists. If reconnecting it throws, the error is
        /// swallowed and a fresh client and terminal replace it. A reused client whose first
        /// connection failed gets its terminal here.
        /// </summary>
        private SshClient GetSshClient(ConnectionInfo connectionInfo)
        {
            if (Ssh.sshclient != null)
            {
                try
                {
                    if (!Ssh.sshclient.IsConnected)
                        Ssh.sshclient.Connect();
                    if (Ssh.sshTerminal == null)
                        Ssh.sshTerminal = new SshTerminal(connectionInfo);
                    connectionEstablished = true;
                    return Ssh.sshclient;
                }
                catch (Exception)
                {
                    
                }
            }
            // This is reached when there is no shared client yet or reusing it threw. Exceptions
            // from this Connect go to the caller.
            Ssh.sshclient = new SshClient(connectionInfo);
            Ssh.sshclient.Connect();
            // The terminal opens its own client from the same ConnectionInfo, so a successful
            // setup holds two SSH connections.
            Ssh.sshTerminal = new SshTerminal(connectionInfo);            
            connectionEstablished = true;
            return sshclient;
        }

        public void EstablishConnection(string server, string username, string password, uint timeout)
        {
            // Up to three attempts. Each failure calls Close and logs the message. After the third
            // failure the method returns without throwing, so callers must check
            // IsConnectionEstablished.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    InternEstablishConnection(server, username, password);
                }
                catch (Exception e)
                {
                    Close();
                    UpdatePrireren.Log(e.Message, logToFileAndStdout: true, addNewLine: true);
                    continue;
                }
                
                return;
            }
        }

        public bool IsSsh() { return true; }

        public void InternEstablishConnection(string server, string username, string password)
        {
            this.server = server;            
            connectionEstablished = false;

            try
            {
                GetSshClient(server, username, password);

                UpdatePrireren.Log(Logging.__("_infoSshConnectionEstablished"), false, true);
            }
            catch (Exception e)
            {
                // Only errors whose message mentions "password" trigger a single retry. The retry
                // switches PrirerenConstants.Password to whichever stored credential it does not
                // currently hold, and the switched value stays for later connections.
                if (e.Message.ToLower().Contains("password"))
                {
                    // The password is switched in both directions. If it currently equals the
                    // decrypted main credential, it becomes the root one; if it holds anything
                    // else, it becomes the main one. The retry uses this shared value, not the
                    // password argument.
                    if(Crypto.DecryptPassword(PrirerenConstants.Prireren3MainPasswordCipher).Equals(PrirerenConstants.Password))
                        PrirerenConstants.Password = Crypto.DecryptPassword(PrirerenConstants.RootPasswordCipher);
                    else
                        PrirerenConstants.Password = Crypto.DecryptPassword(PrirerenConstants.Prireren3MainPasswordCipher);
                    try
                    {
                        GetSshClient(server, username, PrirerenConstants.Password);
                    }
                    catch (Exception ex)
                    {
                        UpdatePrireren.Log(Logging.__("_errorEstablishingSshConnection"), false, true);
                        throw ex;
                    }

                }
                else
                {
                    UpdatePrireren.Log(Logging.__("_errorEstablishingSshConnection"), false, true);
                    throw e;
                }

            }
        }

        public bool RebootTarget(uint timeoutSeconds = 180, bool verbose = true, bool recoveryMode = false)
        {
            // This stays true on every path except a host that goes down and comes back in time.
            RebootError = true;

            if (!connectionEstablished)
            {
                UpdatePrireren.Log(Logging.__("_errorRebootingTarget"), logToFileAndStdout: true, addNewLine: true);
                return false;
            }

            try
            {
                // The command runs on a background task whose exceptions are discarded. The method
                // moves straight on to ping polling without waiting for the command.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Recovery mode uses plain reboot; otherwise the prireren-shutdown script
                        // runs with -r.
                        SendCommand(recoveryMode ? "reboot" : "/usr/local/bin/prireren-shutdown -r");
                    }
                    catch { }
                });
            }
            catch
            {
                UpdatePrireren.Log(Logging.__("_errorRebootingTarget"), logToFileAndStdout: true, addNewLine: true);
                return false;
            }

            UpdatePrireren.Log(Logging.__("_infoRebootingTarget"), logToFileAndStdout: true, addNewLine: true);
            UpdatePrireren.Log(Logging.__("_infoWaitingForTargetToShutDown"), logToFileAndStdout: true, addNewLine: true);

            uint i = 0;

            // Phase one polls once per second while the host still answers. With timeoutSeconds
            // 180, a host that never stops answering leaves i at 180, which fails the check below.
            while (i < timeoutSeconds && CommunicationUtils.PingHost(this.server))
            {
                if (verbose)
                    UpdatePrireren.Log(".", logToFileAndStdout: true, addNewLine: false);
                System.Threading.Thread.Sleep(1 * 1000);
                i++;
            }
            UpdatePrireren.Log("", logToFileAndStdout: true, addNewLine: true);

            // Ending with i below the limit means a ping failed in time, so the host counts as
            // down.
            if (i < timeoutSeconds)
            {
                UpdatePrireren.Log(Logging.__("_infoTargetDown"), logToFileAndStdout: true, addNewLine: true);
                UpdatePrireren.Log(Logging.__("_infoWaitingForTargetToComeUp"), logToFileAndStdout: true, addNewLine: true);

                i = 0;
                // Phase two has its own budget of timeoutSeconds polls. The worst case is about
                // twice timeoutSeconds seconds of sleeping plus the time spent pinging.
                while (i < timeoutSeconds && !CommunicationUtils.PingHost(this.server))
                {
                    if (verbose)
                        UpdatePrireren.Log(".", logToFileAndStdout: true, addNewLine: false);
                    System.Threading.Thread.Sleep(1 * 1000);
                    i++;
                }
                UpdatePrireren.Log("", logToFileAndStdout: true, addNewLine: true);

                if (i >= timeoutSeconds)
                    UpdatePrireren.Log(Logging.__("_errorStartingTarget"), logToFileAndStdout: true, addNewLine: true);
                else
                {
                    RebootError = false;
                    return true;
                }
            }
            else
                UpdatePrireren.Log(Logging.__("_errorStopingTarget"), logToFileAndStdout: true, addNewLine: true);
            return false;
        }


        public void SendCommand(string command)
        {
            // Cleared first, so an exception from connecting or executing leaves no stale output.
            response = null;

            // Goes through the shared client and reconnects it if needed. Execute blocks until the
            // remote command finishes, and Result holds its standard output.
            SshClient sshClient = GetSshClient(connNfo);
            using (var res = sshClient.CreateCommand(command))
            {
                res.Execute();
                response = res.Result;
            }
        }

        public string GetResponse()
        {
            return GetResponse(0);
        }

        public bool IsOpenConnection()
        {
            return this.connectionEstablished;            
        }

        public bool SendResponseToTerminal(string response, bool endLine)
        {
            // Uses the static terminal, so all Ssh instances write into the same shell.
            return sshTerminal.SendResponse(response, endLine);
        }

        public bool IsTelnet() { return false; }

        /// <summary>
        /// timeoutSeconds has no effect. This returns the result of the last SendCommand, of a result=… line
        /// only the bare value (as Telnet does).
        /// </summary>
        public string GetResponse(int timeoutSeconds)
        {
            // Because "." stops at a line break, output "result=normal\n" yields "normal". Output
            // without that pattern is returned unchanged, and that may be null.
            Match result = Regex.Match(response ?? string.Empty, "result=(.*)");
            return result.Success ? result.Groups[1].Value.Trim() : response;
        }

        public void WaitForPrireren(int timeout, string msg)
        {
            
        }

        public void WaitForResponseFromTerminal(int timeout)
        {
            sshTerminal.WaitForResponse(timeout);
        }
        
        public string GetResponseFromTerminal(bool isOptionsReport = false)
        {
            return sshTerminal.GetResponse(isOptionsReport);
        }

        public bool IsTerminalConnectionOpened()
        {
            return sshTerminal.IsOpenConnection();
        }

        public void SendAndExpectResponse(string telnetCommand, string expectedResponse)
        {
            SendCommand(telnetCommand);

            UpdatePrireren.Log(Logging.__("_infoTelnetWaitingForResponse") + expectedResponse, logToFileAndStdout: false, addNewLine: true);

            // Only a substring test on the output of the single command. There is no waiting or
            // retry; a miss throws.
            if (response != null && response.TrimEnd(" ".ToCharArray()).TrimEnd("\n".ToCharArray()).Contains(expectedResponse))
            {
                UpdatePrireren.Log(Logging.__("_infoTelnetAnswerReceived") + response, logToFileAndStdout: false, addNewLine: true);
            }
            else
                throw new Exception(Logging.__("_errorResponseTimeoutRetry") + "TelnetSendAndExpectResponse " + expectedResponse);
        }

        public void SendAndExpectResponse(string telnetCommand, string expectedResponse, int timeoutSeconds)
        {
            // The timeout is not passed on, so this behaves exactly like the two-argument
            // overload.
            SendAndExpectResponse(telnetCommand, expectedResponse);
        }
        
        public bool VerifyTargetNormalMode()
        {
            // The remote shell echoes result= followed by the boot mode. The whole trimmed output
            // must equal "result=normal", so any extra output makes this false.
            SendCommand("result=$(echo $PRIREREN_BOOT_MODE); echo result=$result");
            return response != null && response.Trim().Equals("result=normal");
            
        }

        public bool IsConnectionEstablished()
        {
            return connectionEstablished;
        }

        public bool UpdloadFile(string sourceFileName, string destinationFileName)
        {
            // Each upload opens a new SCP client from the stored ConnectionInfo.
            ScpClient scpclient = new ScpClient(connNfo);
            return scpclient.UpdloadFile(sourceFileName, destinationFileName);
        }

        public string GetFtpDestDir()
        {
            // A fixed remote directory, returned without contacting the target.
            return "/var/persistent/media";
        }

        public void Close()
        {
        }

    }
}
