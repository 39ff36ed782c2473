/*
 * Lets a SCULI client receive the controllers found by a ControllerAgent. The client first
 * registers a callback, either as a delegate or as a native function pointer converted with
 * Marshal. Trigger then requires that callback, creates the agent on first use and subscribes to
 * its controller events. On each event, the reported servers are turned into an array of
 * ControllerAgentDevice snapshots and passed to the callback. Stop halts the agent if one exists.
 */
using System;
using System.Runtime.InteropServices;
using Welvalia.MCom.CommunicationLayer;
using Welvalia.MCom.CommunicationLayer.Impl.Connection;
using Welvalia.MCom.CommunicationLayer.Impl.Web;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.Internal;
using Welvalia.MCom.MComSculi.CommunicationSession;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;


namespace Welvalia.MCom.MComSculi.Impl.CommunicationSession
{
    [Guid("2CA6E3AF-5F30-4666-8557-E9153634EA62")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class MComSculiControllerAgent : IMComSculiControllerAgent
    {
        ControllerAgent _controllerAgent;
        private ControllerAgentEvent _controllerAgentEvent;

        public void SetControllerAgentEventListener(int callbackPointer)
        {
            // The integer is read as the address of a native function whose signature matches
            // ControllerAgentEvent. The resulting delegate replaces any earlier listener.
            _controllerAgentEvent = (ControllerAgentEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(ControllerAgentEvent));
        }

        public void Trigger()
        {
            if (_controllerAgentEvent == null)
            {
                Logger.GetInstance().Error(this, "A client callback must be assigned before triggering the ControllerAgent");
                // The exception is raised before any agent is created, so a Trigger that fails
                // here leaves no agent running.
                throw new MComException(new MComRuntimeError(CommunicationError.MissingControllerAgentCallback, "A client callback must be assigned before triggering the ControllerAgent"));
            }

            if (_controllerAgent == null)
            {
                _controllerAgent = new ControllerAgent();
            }
            // The handler is detached before being attached, so it stays subscribed only once.
            _controllerAgent.OnNewControllerEvent -= OnControllerChangeEvent;
            _controllerAgent.OnNewControllerEvent += OnControllerChangeEvent;

            _controllerAgent.Trigger();
        }

        public void Stop()
        {
            // Calling Stop before any Trigger does nothing.
            if (_controllerAgent != null)
            {
                _controllerAgent.Stop();
            }
        }

        public void SetControllerAgentEventListener(ControllerAgentEvent callbackPointer)
        {
            _controllerAgentEvent = callbackPointer;
        }

        private void OnControllerChangeEvent(object sender, Master5ServerEventArgs args)
        {
            IControllerAgentDevice[] devices = PrepareNotifierResult(args);
            try
            {
                // On success the callback gets the devices and no error. If it throws, it is
                // called a second time with no devices and an error that wraps the exception
                // message. An exception from that second call is not caught here.
                _controllerAgentEvent.Invoke(devices, null);
            }
            catch (Exception e)
            {
                Logger.GetInstance().Error(this, "Error while invoking detected controller to the SCULI client:" + e);
                IMComSculiRunTimeError error = new MComSculiRunTimeError(new MComRuntimeError(CommunicationError.ErrorInvokingControllerEventToSculi, e.Message));
                _controllerAgentEvent.Invoke(null, error);
            }
        }

        private IControllerAgentDevice[] PrepareNotifierResult(Master5ServerEventArgs args)
        {
            // The array length comes from ServerCount(), and the loop fills it in the order of
            // Server().Values, so the two are expected to agree. With no servers, the client
            // receives an empty array.
            var devices = new IControllerAgentDevice[args.ServerCount()];
            int controllerCounter = 0;
            foreach (var mComController in args.Server().Values)
            {
                var device =
                    new ControllerAgentDevice(mComController);
                devices[controllerCounter] = device;
                controllerCounter++;
            }
            return devices;
        }
    }
}
