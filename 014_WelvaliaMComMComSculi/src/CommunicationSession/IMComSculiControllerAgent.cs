/*
 * COM interface of a controller agent: a listener is registered, Trigger and Stop control it, and
 * results arrive through ControllerAgentEvent.
 */
using System.Runtime.InteropServices;
namespace Welvalia.MCom.MComSculi.CommunicationSession
{
    [Guid("F58F32E8-D02A-49CB-AD3E-DCBDE2707802")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMComSculiControllerAgent
    {
        void SetControllerAgentEventListener(int callbackPointer);

        void Trigger();

        void Stop();

        /// <summary>
        /// Managed overload taking the ControllerAgentEvent delegate instead of an integer.
        /// </summary>
        void SetControllerAgentEventListener(Impl.CommunicationSession.ControllerAgentEvent callbackPointer);
    }
}
