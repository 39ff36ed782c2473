using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    /// <summary>
    /// Describes the connection type.
    /// </summary>
    [Guid("B274D97B-4795-4B73-BDAA-7C107363F42C")]
    [ComVisible(true)]
    public enum MComConnectionType
    {

        /// <summary>
        /// The RS232 connection.
        /// </summary>
        CnfRs232 = 0,

        /// <summary>
        /// The Ethernet connection.
        /// </summary>
        CnfEthernet = 1,

        /// <summary>
        /// The Lidat connection.
        /// </summary>
        CnfLidat = 2,

        /// <summary>
        /// NoDevice.
        /// </summary>
        None = 3
    }
}
