/*
 * Connects COM callers to the session's retrieval of machines and modems. Callers register
 * callbacks either as raw function pointers, which Marshal converts to delegates, or as managed
 * delegates. Each retrieval starts the service call and attaches a continuation. On success, the
 * continuation turns the results into ISculiLidatDevice arrays and invokes the matching callback
 * with a null error. On a fault, it reports through SignalError with a null device array. Only
 * machine retrieval stores its CancellationTokenSource, so only machine retrieval can be stopped
 * through CancelReadingDevices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Welvalia.MCom.Connection;
using Welvalia.MCom.ConnectionLayer.Util;
using Welvalia.MCom.Internal;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.SpsMonitoring;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through
    /// IMComSculiLidatConnection.
    /// </summary>
    [ComVisible(true)]
    [Guid("B879D331-E74A-4C85-ADE0-E4C490B0D54F")]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class MComSculiLidatConnection : IMComSculiLidatConnection
    {
        /// <summary>
        /// Receives both machine lists and machine retrieval errors. Either SetGetMachinesListener
        /// overload can set it.
        /// </summary>
        private SetGetLidatMachinesEvent _lidatGetMachinesEvent;
        /// <summary>
        /// Set and cleared through its own listener methods. No method in this class invokes it.
        /// </summary>
        private SetGetDevicesCancelledEvent _getDeviceListCancelledEvent;
        private SetGetLidatModemsEvent _lidatGetModemsEvent;
        /// <summary>
        /// Becomes true when a machine retrieval starts. Together with the stored source, it gates
        /// CancelReadingDevices.
        /// </summary>
        private bool _readingLidatDevices = false;
        private readonly ICommunicationSession _communicationSession;
        private CancellationTokenSource _cancellationTokenSource = null;
        private bool _isActive;


        public MComSculiLidatConnection(ICommunicationSession communicationSession)
        {
            _communicationSession = communicationSession;
            // Sets the bridge connect timeout to 40 seconds on the configuration that the
            // connection service returns, once, at construction.
            _communicationSession.GetConnectionService().GetConfiguration().LidatBridgeConnectTimeoutSeconds = 40;
        }

        public void SetGetMachinesListener(int callbackPointer)
        {
            // The pointer overload converts only while no callback is set. A later pointer is
            // ignored until RemoveGetMachinesListener clears the field. The managed overload
            // replaces the callback unconditionally.
            if (_lidatGetMachinesEvent == null)
            {
                // The int is widened to an IntPtr, and the unmanaged function must match the
                // SetGetLidatMachinesEvent signature.
                _lidatGetMachinesEvent = (SetGetLidatMachinesEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(SetGetLidatMachinesEvent));
            }
        }

        public void SetGetDevicesCancelledListener(int callbackPointer)
        {
            if (_getDeviceListCancelledEvent == null)
            {
                _getDeviceListCancelledEvent = (SetGetDevicesCancelledEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(SetGetDevicesCancelledEvent));
            }
        }

        public void SetGetModemsListener(int callbackPointer)
        {
            if (_lidatGetModemsEvent == null)
            {
                _lidatGetModemsEvent = (SetGetLidatModemsEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(SetGetLidatModemsEvent));
            }
        }

        /// <summary>
        /// Overwrites any existing callback, including one created from a function pointer.
        /// </summary>
        public void SetGetMachinesListener(SetGetLidatMachinesEvent callback)
        {
            _lidatGetMachinesEvent = callback;
        }

        public void SetGetModemsListener(SetGetLidatModemsEvent callback)
        {
            _lidatGetModemsEvent = callback;
        }

        public void RemoveGetMachinesListener()
        {
            _lidatGetMachinesEvent = null;
        }

        public void RemoveGetModemsListener()
        {
            _lidatGetModemsEvent = null;
        }

        public void RemoveGetLidatCancelledListener()
        {
            _getDeviceListCancelledEvent = null;
        }

        public void Disconnect()
        {

        }

        public void ResetVpnTunnel()
        {

        }

        public string[] GetCertificates()
        {
            return null;
        }

        /// <summary>
        /// Aborts the retrieval of machines
        /// </summary>
        public void CancelReadingDevices()
        {
            // Both fields are set when a machine retrieval starts.
            if (_readingLidatDevices && _cancellationTokenSource != null)
            {
                // The continuation is scheduled with the same token. If it has not started yet,
                // cancelling drops it, and neither a result nor an error reaches the listener.
                _cancellationTokenSource.Cancel();
            }
        }

        public void RetrieveLidatMachines(string machineFilter, string password)
        {
            try
            {
                // The source is kept in the field so CancelReadingDevices can reach this request.
                var cts = new CancellationTokenSource();
                _cancellationTokenSource = cts;
                _readingLidatDevices = true;

                var task = _communicationSession.GetCommunicationService().RetrieveLidatMachines(machineFilter, cts.Token, password);

                // The continuation reads task.Result only when the task is not faulted. Faults go
                // to SignalError with isMachine true, so they reach the machines listener.
                task.ContinueWith(t =>
                {
                    if (!t.IsFaulted)
                    {
                        // Passes true as isMachine, so entries whose MachineType contains Status
                        // are dropped. The error argument is null on success.
                        _lidatGetMachinesEvent.Invoke(GetSculiLidatDevices(task.Result.ToArray(), true), null);
                    }
                    else
                    {
                        SignalError(t.Exception, true);
                    }
                }, cts.Token);
            }
            catch (Exception ex)
            {
                // A synchronous failure of the service call is reported like a faulted task.
                // SignalError looks only at ex.InnerException, so the reported code depends on
                // what ex wraps.
                SignalError(ex, true);
            }
        }


        public void RetrieveLidatModemsAsync(string password)
        {
            try
            {
                // This source is local, so CancelReadingDevices cannot reach a modem retrieval.
                var cts = new CancellationTokenSource();

                // Passes null where machine retrieval passes its filter.
                var task = _communicationSession.GetCommunicationService().RetrieveLidatModems(null, cts.Token, password);

                task.ContinueWith(t =>
                {
                    if (!t.IsFaulted)
                    {
                        _lidatGetModemsEvent.Invoke(GetSculiLidatDevices(task.Result.ToArray(), false), null);
                    }
                    else
                    {
                        SignalError(t.Exception);
                    }
                }, cts.Token);
            }
            catch (Exception ex)
            {

                SignalError(ex);
            }
        }

        /// <summary>
        /// The modem-side shortcut: without isMachine, errors go to the modems listener.
        /// </summary>
        void SignalError(Exception exception)
        {
            SignalError(exception, false);
        }

        private void SignalError(Exception exception, bool isMachine)
        {
            MComRuntimeError error;

            // Only an MComException wrapped one level deep contributes its own RuntimeError. A
            // null exception, a missing inner exception, or an inner exception of another type
            // maps to UnknownTeleserviceBridgeError.
            if (exception != null && exception.InnerException != null && exception.InnerException is MComException)
            {
                var mComException = (MComException)exception.InnerException;
                error = mComException.RuntimeError;
            }
            else
            {
                error = new MComRuntimeError(ConnectionError.UnknownTeleserviceBridgeError);
            }

            Logger.GetInstance().Error(this, "Failed to establish Connection to Lidat Machine /Modem: " + exception);

            try
            {
                // Errors are reported through the listener of the failed retrieval; if that
                // listener is not set, the resulting exception is caught and logged.
                if (isMachine)
                {
                    // Whenever an error is passed, the device array is null.
                    _lidatGetMachinesEvent.Invoke(null, new MComSculiRunTimeError(error));
                }
                else
                {
                    _lidatGetModemsEvent.Invoke(null, new MComSculiRunTimeError(error));
                }
            }
            catch (Exception ex)
            {

                Logger.GetInstance().Error(this, "Unknown MCOM-Sculi-Layer error: " + ex);
            }
        }

        /// <summary>
        /// Filters out status entries. For modems, an entry is skipped only when its Identifier is
        /// exactly Status. For machines, any MachineType containing Status is skipped. Both
        /// comparisons are case-sensitive, so machine type XStatus is dropped but modem identifier
        /// status is kept.
        /// </summary>
        private ISculiLidatDevice[] GetSculiLidatDevices(IEnumerable<ILidatDevice> result, bool isMachine)
        {
            var sculilidatDevices = new List<ISculiLidatDevice>();
            foreach (var lidatDevice in result)
            {
                if (!isMachine && lidatDevice.Identifier != "Status")
                {
                    CreateSculiLidatDevice(false, lidatDevice, sculilidatDevices);
                }
                if (isMachine && !lidatDevice.MachineType.Contains("Status"))
                {
                    CreateSculiLidatDevice(true, lidatDevice, sculilidatDevices);
                }
            }
            return sculilidatDevices.ToArray();
        }

        /// <summary>
        /// Copies the eight descriptive fields into a new SculiLidatDevice, marks it as a machine
        /// or a modem, and appends it to the caller's list.
        /// </summary>
        private void CreateSculiLidatDevice(bool isMachine, ILidatDevice lidatDevice, List<ISculiLidatDevice> list)
        {
            
            SculiLidatDevice device = new SculiLidatDevice();

            device.MachineType = lidatDevice.MachineType;
            device.Manufactorer = lidatDevice.Manufactorer;
            device.MachineSize = lidatDevice.MachineSize;
            device.SalesType = lidatDevice.SalesType;
            device.SpecificType = lidatDevice.SpecificType;
            device.Serial = lidatDevice.Serial;
            device.LiuidV2 = lidatDevice.LiuidV2;
            device.Identifier = lidatDevice.Identifier;
            device.IsMachineDevice = isMachine;

            list.Add(device);
        }

        /// <summary>
        /// The tunnel is required for every user the directory check does not confirm. This
        /// includes the cases where that lookup fails, because the check then returns false.
        /// </summary>
        public bool MustUseVpnTunnel()
        {
            return !Ldap.IsUserWelvaliaIntern();
        }
    }
}
