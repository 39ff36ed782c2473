/*
 * Declares file transfer: connect with server, user, password cipher, remote directory and
 * timeout, download, check connection, close.
 */
namespace UpdateOptionPrireren.Interfaces
{
    public interface IDataTransferPrireren
    {
        void Download(string remFileName, string locFileName);

        void EstablishConnection(string server, string username, string passwordChipher, string destDir, uint timeout);
        
        void Close();

        bool IsConnectionEstablished();
    }
} /* namespace UpdateOptionPrireren.Interfaces */
