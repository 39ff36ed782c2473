namespace UpdateOptionPrireren.Interfaces
{
    /// <summary>
    /// PrirerenUpdate ends each command with echo result=… and compares GetResponse's return with the
    /// bare value, such as "0" or a hash.
    /// </summary>
    public interface ICommunicationPrireren
    {        
        void Close();
        
        void EstablishConnection(string server, string username, string password, uint timeout);

        bool IsConnectionEstablished();
        
        void SendCommand(string command);
        
        /// <summary>
        /// The timeout is in seconds; PrirerenUpdate passes 10 to 40.
        /// </summary>
        string GetResponse(int timeoutSeconds);
        
        bool RebootTarget(uint timeoutSeconds = 180, bool verbose = true, bool recoveryMode = false);
        
        bool IsSsh();
        
        void SendAndExpectResponse(string telnetCommand, string expectedResponse);
        
        void SendAndExpectResponse(string telnetCommand, string expectedResponse, int timeoutSeconds);
        
        bool VerifyTargetNormalMode();
        
        void WaitForPrireren(int timeout, string msg);
        
        bool UpdloadFile(string sourceFileName, string destinationFileName);
        
        void WaitForResponseFromTerminal(int timeout);
        
        string GetResponseFromTerminal(bool isOptionsReport = false);
        
        bool IsTerminalConnectionOpened();
        
        bool SendResponseToTerminal(string response, bool endLine);

        bool IsTelnet();
        
        string GetFtpDestDir();
    }
} /* namespace UpdateOptionPrireren.Interfaces */
