/*
 * COM entry point that creates communication sessions and controller agents, builds a monitoring
 * emulation session from an existing communication session, and closes both session kinds in one
 * call.
 */
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Communication;
using Welvalia.MCom.MComSculi.Impl.Connection;

namespace Welvalia.MCom.MComSculi.CommunicationSession
{
    [Guid("F7E51BB9-A704-47E5-8EBB-851D6F018C0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComSculi
    {
        IMComSculiCommunicationSession CreateCommunicationSession();

        /// <summary>
        /// Takes both existing sessions plus the connection type (CnfRs232, CnfEthernet, CnfLidat
        /// or None).
        /// </summary>
        IMComSculiMonitoringEmulationSession TransparentChannel(IMComSculiCommunicationSession sculiCommunicationSession, IMComSculiMonitoringEmulationSession monitorEmulationSession, MComConnectionType connectionType);

        IMComSculiControllerAgent CreateControllerAgent();

        /// <summary>
        /// Both sessions are passed by reference, so the implementation can reassign the caller's
        /// variables.
        /// </summary>
        void Close(ref IMComSculiCommunicationSession _sculiCommunicationSession, ref IMComSculiMonitoringEmulationSession _monitorEmulationSession);
    }
}
