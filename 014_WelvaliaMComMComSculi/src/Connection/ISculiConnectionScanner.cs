using System;
using System.Diagnostics.Contracts;
using Welvalia.MCom.SpsMonitoring.Connection;
using Welvalia.MCom.MComSculi.Impl.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Provides the SCULI connection scanner interface.
    /// </summary>
    [Guid("2A6912C8-0A93-4012-95DC-74EAB393DE0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiConnectionScanner
    {
        /// <summary>
        /// Receives found devices; register it before starting a scan.
        /// </summary>
        void SetPortConnectionScannerEventListener(int callbackPointer);

        /// <summary>
        /// Called once scanning ends, with no arguments.
        /// </summary>
        void SetPortConnectionScannerFinishEventListener(int callbackPointer);

        /// <summary>
        /// Scan the serial port for available controllers with the preferble baudrate.
        /// Call the event method when any SPS controller is detected.
        /// </summary>
        void ScanSerialAsync();

        /// <summary>
        /// Scans the network for machines asynchronously.
        /// </summary>
        void ScanEthernetAsync();

        /// <summary>
        /// Stops the scanning process.
        /// </summary>
        void StopScanning();

        /// <summary>
        /// Managed delegate overloads of the two integer pointer registrations above.
        /// </summary>
        void SetPortConnectionScannerEventListener(Impl.Connection.SculiConnectionDeviceEvent callback);

        void SetPortConnectionScannerFinishEventListener(Impl.Connection.PortScannerFinishEvent callback);
    }
}
