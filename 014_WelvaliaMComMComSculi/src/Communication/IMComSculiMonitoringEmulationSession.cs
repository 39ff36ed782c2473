using System;
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Files;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Messages;
using Welvalia.MCom.MComSculi.Variable;

namespace Welvalia.MCom.MComSculi.Communication
{
    /// <summary>
    /// Provides the SCULI monitoring session emulation interface.
    /// </summary>
    [Guid("676A7478-3D1E-4D9C-846D-CC52E803DBAD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComSculiMonitoringEmulationSession
    {
        /// <summary>
        /// Gets the connection provider wrapper.
        /// </summary>
        /// <returns>The MonitorEmulationContolProvider</returns>
        ISculiMonitorEmulationConnectionProviderWrapper GetConnectionProvider();
        /// <summary>
        /// Closes the monitor emulation session and disconnect the MCom Socket.
        /// </summary>
        void Close();

    }
}
