using System;
using System.Diagnostics.Contracts;
using System.Threading;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.SpsMonitoring.Connection;
using System.Runtime.InteropServices;
using Welvalia.MCom.SpsMonitoring.Connection.ConnectionInfo;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Provides the SCULI connection info interface.
    /// </summary>
    [Guid("84FF045F-AB97-49BE-BD07-958A3784C4C1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComAsyncConnectionInfo
    {
        /// <summary>
        /// The connection state.
        /// </summary>
        MComSculiConnectionState State { get; }

        /// <summary>
        /// Contains the message information for the connection state.
        /// </summary>
        String Message { get; }

        /// <summary>
        /// Releases the current pending operation
        /// </summary>
        Boolean CancelTask();

        /// <summary>
        /// Informs if a connection is established.
        /// </summary>
        Boolean Connected { get; }
        
        /// <summary>
        /// Informs which baudrate is used.
        /// </summary>
        Int32 Baudrate { get; }

        /// <summary>
        /// Source used to cancel the pending operation; replacing it makes CancelTask act on the
        /// new source.
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; set; }
    }
}
