using Renci.SshNet;
using System;
using System.IO;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.Interfaces;

namespace UpdateOptionPrireren.CommunicationLayer
{
    /// <summary>
    /// Secure CoPy provider using Renci.SSHNET library
    /// </summary>
    public class ScpClient : IDataTransferPrireren
    {
        /// <summary>
        /// Custom connection info tho establish communication with server
        /// </summary>
        ConnectionInfo ConnectionInfo;
        /// <summary>
        /// Constructor of SCp class
        /// </summary>
        /// <param name="connectionInfo">Connection info containing path and username for uploading and downloading of files</param>
        public ScpClient(ConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
        }
        /// <summary>
        /// Uploading file to server
        /// </summary>
        /// <param name="sourceFileName">Path to source file that will be uploaded</param>
        /// <param name="destinationFileName">Path and file name to which file will be uploaded</param>
        /// <returns>True if file transfering is sucessfull, false otherwise</returns>
        public bool UpdloadFile(string sourceFileName, string destinationFileName)
        {
            try
            {
                // A new SSH session is opened per call and disposed by the using block, so no
                // connection state carries over between uploads.
                using (Renci.SshNet.ScpClient client = new Renci.SshNet.ScpClient(ConnectionInfo))
                {
                    client.Connect();               
                    //upload the file to path that is given   
                    using (FileStream fs = File.OpenRead(sourceFileName))
                    {
                        client.Upload(fs, destinationFileName);
                    }
                    client.Disconnect();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure (missing source file, refused login, network or remote write error)
                // is logged with a localized message plus the raw exception text and reported as
                // false instead of thrown.
                UpdatePrireren.Log(Logging.__("_errorFileTransferErroneous"), true, true);
                UpdatePrireren.Log(ex.Message, true, true);
                return false;
            }           
        }
        /// <summary>
        /// Downloading file from server
        /// </summary>
        /// <param name="remFileName">Path of the file to be downloaded</param>
        /// <param name="locFileName">Path and filename of the place where file will be downloaded</param>
        public void Download(string remFileName, string locFileName)
        {
            // Unlike the upload, errors here are not caught, so connection, login or write
            // failures propagate to the caller.
            using (Renci.SshNet.ScpClient client = new Renci.SshNet.ScpClient(ConnectionInfo))
            {
                client.Connect();               
                // The local file is created or overwritten at locFileName; its directory has to
                // exist beforehand.
                client.Download(remFileName, new FileInfo(locFileName));                
                client.Disconnect();
            }     
        }
        /// <summary>
        /// Parameters are not used
        /// </summary>
        public void EstablishConnection(string server, string username, string passwordChipher, string destDir, uint timeout)
        {            
        }
        /// <summary>
        /// Not used
        /// </summary>
        public void Close()
        {
        }
        /// <summary>
        /// Not used
        /// </summary>
        /// <returns>True as default value</returns>
        public bool IsConnectionEstablished()
        {
            // Always true because every transfer connects on its own, so callers checking this
            // never need to call EstablishConnection first.
            return true;
        }
        /// <summary>
        /// Method to create connection info object for SCP connection based on given parameters
        /// </summary>
        /// <param name="server">Address of the server</param>
        /// <param name="username">Username to server</param>
        /// <param name="password">Password to server</param>
        /// <returns>Connection info using password authentication on port 22</returns>
        public static ConnectionInfo CreateConnectionInfo(string server, string username, string password)
        {
            // Port 22 is fixed and only password login is offered, so servers on another port or
            // requiring keys cannot be reached through this provider.
            return new ConnectionInfo(server, 22, username, new AuthenticationMethod[]
            {
               new PasswordAuthenticationMethod(username, password)
            });
        }
    }
}
