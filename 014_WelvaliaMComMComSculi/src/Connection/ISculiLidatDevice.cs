using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Connection
{
    /// <summary>
    /// Vehicle device retrieved with RetrieveLidatMachines()
    /// </summary>
    [Guid("63204286-3296-4F32-B593-2DCB7F20D897")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiLidatDevice
    {
        /// <summary>
        /// Returns if the device is machine or modem
        /// </summary>
        bool IsMachineDevice { get; }

        /// <summary>
        /// Gets the machine type of the machine
        /// Example: CC4150
        /// </summary>
        string MachineType { get; }

        /// <summary>
        /// Gets the manufactorer of the machine
        /// </summary>
        string Manufactorer { get; }

        /// <summary>
        /// Gets the machine size of the machine
        /// Example: 500t
        /// </summary>
        string MachineSize { get; }

        /// <summary>
        /// Gets the sales type of the machine
        /// not used yet
        /// Example: ''
        /// </summary>
        string SalesType { get; }

        /// <summary>
        /// Gets the specific type of the machine
        /// not used yet
        /// Example: ''
        /// </summary>
        string SpecificType { get; }

        /// <summary>
        /// Gets the serial number of the machine
        /// Example: 00024
        /// </summary>
        string Serial { get; }

        /// <summary>
        /// Gets the full liuid of the machine
        /// </summary>
        string LiuidV2 { get; }

        /// <summary>
        /// Gets the fullset identifier of the machine
        /// not used yet
        /// Example: ''
        /// </summary>
        string Identifier { get; }
    }
}
