using System.Runtime.InteropServices;
namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    /// <summary>
    /// Implementation of the connection state used by internal monitoring protocol
    /// </summary>
    [Guid("20FDA468-61A3-4FDC-BD93-699F99C454EA")]
    [ComVisible(false)]
    enum MonitorConnectionState
    {
        /// <summary>
        /// Internal only and hidden from COM.
        /// </summary>
        CsDisconnected = 0,
        CsConnected = 1,
        CsError = 2
    }
}
