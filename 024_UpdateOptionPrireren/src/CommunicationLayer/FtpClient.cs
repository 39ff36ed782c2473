/*
 * Wraps a FluentFTP client for moving files to and from the device. EstablishConnection first
 * closes any earlier session, then decrypts the password cipher text, connects, changes to the
 * destination directory and applies the remembered transfer mode, and only after all of that sets
 * connectionEstablished. Upload, RenameFile and Download all go through that one client and turn a
 * failed transfer into an exception with a localized message. A failure inside
 * EstablishConnection, by contrast, is only logged, so callers check IsConnectionEstablished
 * before transferring. Upload builds every remote path from the directory recorded by ChangeDir.
 */
using System;
using FluentFTP;
using UpdateOptionPrireren.CommonTools;
using UpdateOptionPrireren.Interfaces;

namespace UpdateOptionPrireren.CommunicationLayer
{
    /// <summary>
    /// FTP file transfer to and from the device over FluentFTP. EstablishConnection takes the password's
    /// cipher text and changes to the destination directory, where Upload puts its files.
    /// </summary>
    public class FtpClient : IDataTransferPrireren
    {
        /// <summary>
        /// Null until EstablishConnection creates it and again after Close; ChangeDir, Upload,
        /// RenameFile, Download and the BinaryMode setter all dereference it.
        /// </summary>
        private FluentFTP.FtpClient _client;
        /// <summary>
        /// The working directory as the server reports it after the last ChangeDir; Upload puts
        /// every file under it.
        /// </summary>
        private string _remoteDir = "/";
        /// <summary>
        /// Lives on the wrapper, not the client, so it survives Close and is reapplied to each new
        /// client by EstablishConnection.
        /// </summary>
        private bool _binaryMode = true;

        public bool connectionEstablished { get; private set; }

        public bool BinaryMode
        {
            get { return _binaryMode; }
            set
            {
                // The field is stored before the client is touched, and then upload and download
                // get the same data type; the setter needs a created client.
                _binaryMode = value;
                _client.Config.UploadDataType = _client.Config.DownloadDataType = value ? FtpDataType.Binary : FtpDataType.ASCII;
            }
        }

        public void EstablishConnection(string server, string username, string passwordChipher, string destDir, uint timeout)
        {
            // Ends any previous session first, so a repeated call does not keep two clients, and
            // clears the flag until this attempt succeeds.
            Close();
            try
            {
                // Only the decrypted form reaches FluentFTP; a failing decryption is caught below
                // just like a failing connect.
                _client = new FluentFTP.FtpClient(server, username, Crypto.DecryptPassword(passwordChipher));
                // timeout is in seconds and the setting takes milliseconds: 10 becomes 10000.
                _client.Config.ConnectTimeout = (int)timeout * 1000;
                _client.Connect();
                // Runs before the flag is set, so a destination directory the server refuses makes
                // the whole connection count as failed.
                ChangeDir(destDir);
                // Goes through the setter so the new client gets the mode kept in _binaryMode.
                BinaryMode = _binaryMode;
                connectionEstablished = true;
            }
            catch (Exception e)
            {
                // Logged, not thrown; the client created above stays in _client until the next
                // Close.
                UpdatePrireren.Log(Logging.__("_errorEstablishingFTPConnection") + "\n" + e.Message, true, true);
                connectionEstablished = false;
            }
        }

        public void ChangeDir(string dirName)
        {
            _client.SetWorkingDirectory(dirName);
            // The directory is read back instead of storing dirName, so a relative or '..' name is
            // kept as the absolute path the server reports.
            _remoteDir = _client.GetWorkingDirectory();
        }

        public void Upload(string fileName)
        {
            Upload(fileName, false);
        }

        /// <summary>
        /// Uploads the local file into the current remote directory under its own name; resume appends
        /// to a partly uploaded file. The local path may use '\' as separator.
        /// </summary>
        public void Upload(string fileName, bool resume)
        {
            string name = fileName.Substring(fileName.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            // TrimEnd stops a doubled slash at the root: '/' plus update.deb gives '/update.deb'.
            FtpStatus status = _client.UploadFile(fileName, _remoteDir.TrimEnd('/') + "/" + name, resume ? FtpRemoteExists.Resume : FtpRemoteExists.Overwrite);
            // Any status other than Failed counts as done.
            if (status == FtpStatus.Failed)
                throw new Exception(Logging.__("_errorFTPUpload") + fileName);
        }

        public void RenameFile(string oldFileName, string newFileName, bool overwrite)
        {
            // MoveFile returning false becomes an exception; overwrite chooses between replacing
            // and skipping an existing target.
            if (!_client.MoveFile(oldFileName, newFileName, overwrite ? FtpRemoteExists.Overwrite : FtpRemoteExists.Skip))
                throw new Exception(Logging.__("_errorMovingUpdateFile") + oldFileName);
        }

        public void Download(string remFileName, string locFileName)
        {
            // FluentFTP takes the local path first; an existing local file is always replaced.
            if (_client.DownloadFile(locFileName, remFileName, FtpLocalExists.Overwrite) == FtpStatus.Failed)
                throw new Exception(Logging.__("_errorFileTransferErroneous") + " " + remFileName);
        }

        public void Close()
        {
            if (_client != null)
            {
                // Disconnects only a live session but disposes in every case, so a client left by
                // a failed connect is still released.
                if (_client.IsConnected)
                    _client.Disconnect();
                _client.Dispose();
                _client = null;
            }
            // Outside the if, so Close on a wrapper that never connected still clears the flag.
            connectionEstablished = false;
        }

        public bool IsConnectionEstablished()
        {
            return connectionEstablished;
        }
    }
}
