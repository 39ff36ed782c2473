/*
 * Describes, for COM clients, one controller device reported by the controller agent: each
 * parameterless method returns one identifying property, such as host, URL, serial numbers, types
 * or software project numbers.
 */
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.CommunicationSession
{
    /// <summary>
    /// Controller device found by the controller agent.
    /// </summary>
    [Guid("F4082B1C-9A77-44E7-9FC4-7F9D68DF8693")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IControllerAgentDevice
    {
        string Host();

        string Url();

        string Liuid();

        string MachineSerialNumber();

        string ControllerClass();

        string OuterCoreVersion();

        string OemName();

        string MachineTypeSeries();

        string MachineType();

        string SpecificType();

        string ControllerSerialNumber();

        /// <summary>
        /// The only member that returns a decimal rather than a string.
        /// </summary>
        decimal SoftwareProjectIdentNumber();

        string SoftwareProjectIndexNumber();

        string MachineClass();
    }
}
