/*
 * Read-only COM dual interface describing one device: its scan state, how it is reached
 * (connection type, port, baud rate, IP address), and the machine, controller and software
 * identity strings it reports.
 */
using System;
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Impl.Connection;

namespace Welvalia.MCom.MComSculi.Impl.Utility
{

    /// <summary>
    /// Wrapper for the Connection-Device object.<br/>
    /// Do not use this interface directly!
    /// </summary>

    [Guid("56C85FEF-A4CC-4576-8622-7DBB47DA047C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]

    public interface IMComSculiConnectionDevice
    {
        ScanDeviceState State { get; }

        MComConnectionType ConnectionType { get; }

        int Port { get; }

        int Baudrate { get; }

        String IpAddress { get; }

        String MachineClass { get; }

        String OemName { get; }

        String Series { get; }

        String MachineType { get; }

        String SpecificType { get; }

        String MachineSerialNumber { get; }

        String ControllerClass { get; }

        String ControllerType { get; }

        String ControllerSerialNumber { get; }

        String SystemSoftwareVersion { get; }

        String SoftwareProjectIdentNumber { get; }

        String SoftwareProjectIndexNumber { get; }
        
        String Liuid { get; }
    }

    /// <summary>
    /// Backed by int, so COM clients see these numbers; None is 2 rather than 0, so an
    /// uninitialized value of this enum reads as Scanning.
    /// </summary>
    public enum ScanDeviceState : int
    {
        Scanning = 0,
        ScanSucceeded = 1,
        None = 2
    }
}
