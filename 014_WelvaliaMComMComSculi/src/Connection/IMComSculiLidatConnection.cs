/*
 * COM interface for listing LIDAT devices. Callers register listeners for machine lists, modem
 * lists and cancellation, then start a retrieval. Results arrive as ISculiLidatDevice arrays with
 * an error object through SetGetLidatMachinesEvent or SetGetLidatModemsEvent, and
 * CancelReadingDevices and Disconnect end the work.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.SpsMonitoring.Connection;
using System.Net.Sockets;
using Welvalia.MCom.SpsMonitoring.Lidat.OpenId;
using Welvalia.MCom.SpsMonitoring.Lidat;
using Welvalia.MCom.MComSculi.Files;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Provides the SCULI Lidat connection interface.
    /// </summary>
    [Guid("617FB07E-E94F-4E0B-B9AF-62FDE9918AC5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComSculiLidatConnection
    {
        /// <summary>
        /// Takes a machine filter and a password and returns nothing; the machine list comes back
        /// through the machines listener.
        /// </summary>
        void RetrieveLidatMachines(String machineFilter, String password);


        /// <summary>
        /// Only a password is taken; the modem list is delivered through the modems listener.
        /// </summary>
        void RetrieveLidatModemsAsync(String password);

        void SetGetMachinesListener(int callbackPointer);

        void SetGetModemsListener(int callbackPointer);

        void SetGetDevicesCancelledListener(int callbackPointer);

        /// <summary>
        /// Each Remove method clears the listener set by the matching Set method;
        /// RemoveGetLidatCancelledListener pairs with SetGetDevicesCancelledListener.
        /// </summary>
        void RemoveGetMachinesListener();

        void RemoveGetModemsListener();

        void RemoveGetLidatCancelledListener();

        void Disconnect();

        void CancelReadingDevices();

        bool MustUseVpnTunnel();

        /// <summary>
        /// Managed delegate overloads of the two integer pointer registrations above.
        /// </summary>
        void SetGetMachinesListener(Impl.Connection.SetGetLidatMachinesEvent callback);

        void SetGetModemsListener(Impl.Connection.SetGetLidatModemsEvent callback);
    }
}
