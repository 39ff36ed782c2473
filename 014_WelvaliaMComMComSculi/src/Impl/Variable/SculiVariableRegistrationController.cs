/*
 * Keeps one update registration, identified by a receipt, with the variable service on behalf of
 * one provider wrapper, and forwards the service's change and update-finished callbacks to that
 * wrapper as Sculi variables obtained from the peer registry. RegisterVariables creates the
 * receipt on first use and appends to it afterwards, while UnregisterVariables or the cleanup
 * timer release it, so the next registration starts a new receipt. Terminate blocks further
 * registration, unregistration, timer restarts and callback forwarding, but does not itself remove
 * registrations already made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalia.MCom.Internal;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.MCom.SpsMonitoring.Variable;
using Welvalia.Sculi;
using Timer = System.Timers.Timer;

namespace Welvalia.MCom.MComSculi.Impl.Variable
{
    /// <summary>
    /// Das SculiVariableRegistrationController kapselt die Variablen-Service Kommunikation zur Cnf.
    /// Die Registrationen werden je SculiVariablenProviderWrapper (=COM-Session) ausgeführt. Nach jedem Aufruf zur Registrierung 
    /// wird ein Cleanup-Timer gestartet, welcher die Registrierung nach CleanUpTimeoutSeconds wieder löst, falls bis zu
    /// diesem Zeitpunkt keine weiteren Registrierungen erfolgen sind. Wird der Cleanup-Timer neu gestartet, bleibt die bestehende Registrierung
    /// aktiv.
    /// </summary>
    public class SculiVariableRegistrationController
    {
        readonly private IVariableService _variableService;
        /// <summary>
        /// Null means no registration is active; the next Register call then creates a new receipt.
        /// </summary>
        private object _receipt;
        private readonly SculiVariableProviderWrapper _parent;
        private readonly object _lock = new object();
        private Timer _cleanupTimer;
        /// <summary>
        /// Set once by Terminate and never cleared; it is read without taking the lock.
        /// </summary>
        private bool _terminated;
        private PeerRegistry _peerRegistry;

        public SculiVariableRegistrationController(SculiVariableProviderWrapper parent,  ICommunicationSession spsMonitoringSession, PeerRegistry peerRegistry)
        {
            _terminated = false;
            _parent = parent;
            _variableService = spsMonitoringSession.GetVariableService();
            // The finish handler is attached at construction and is independent of the receipt, so
            // releasing the receipt does not remove it.
            _variableService.RegisterVariableUpdateFinishEventHandler(VariableUpdateFinishedChangedHandler);
            _peerRegistry = peerRegistry;
        }

        /// <summary>
        /// Cleanup-Event des Cleanup-Timers nach dem nichtrehr gepollt wird.
        /// Die aktuelle Registrierung wird gelöst. 
        /// </summary>
        private void CleanUpEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_lock)
            {
                _cleanupTimer.Stop();
                // If UnregisterVariables already released the receipt, there is nothing left to
                // remove.
                if (_receipt == null)
                {
                    return;
                }
                Logger.GetInstance().Info(this, "Unregister no more used Sculi variables for receipt " + _receipt);
                _variableService.UnregisterVariableUpdateHandler(_receipt);
                _receipt = null;
            }
        }

        public void RestartCleanUpTimer()
        {
            if (!_terminated)
            {
                if (_cleanupTimer == null)
                {
                    _cleanupTimer = new Timer();
                    _cleanupTimer.Elapsed += new System.Timers.ElapsedEventHandler(CleanUpEvent);
                    // Fires once per start, so without a further restart the registration is
                    // dropped after one interval.
                    _cleanupTimer.AutoReset = false;
                    _cleanupTimer.Enabled = false;
                    // Interval is in milliseconds, e.g. a CleanUpTimeoutSeconds of 30 gives 30000;
                    // it is read only when the timer is first created, so later changes to the
                    // timeout are not picked up.
                    _cleanupTimer.Interval = _parent.CleanUpTimeoutSeconds * 1000; //convert to ms
                    _cleanupTimer.Start();
                }
                else
                {
                    // Stop followed by Start runs the countdown again from the full interval,
                    // which is how each new registration call postpones the cleanup.
                    _cleanupTimer.Stop();
                    _cleanupTimer.Start();
                }
            }
        }
    
        public void UnregisterVariables(IEnumerable<IVariableIdentifier> aList)
        {
            if (_receipt != null && !_terminated)
            {
                lock (_lock)
                {
                    /**
                     * Workaround: UnregisterVariables is not thread safe
                     **/
                    _variableService.UnregisterVariables(_receipt, aList);
                    Logger.GetInstance().Info(this, "IVariableService.UnregisterVariables(" + string.Join(",", aList) + ")");
                    // Clearing the receipt after removing only the listed variables makes the next
                    // RegisterVariables call create a fresh receipt instead of appending to this
                    // one.
                    _receipt = null;
                }
            }
        }

        public void RegisterVariables(IEnumerable<IVariableIdentifier> aList)
        {
            lock (_lock)
            {
                // The list is copied before Register, so the caller's enumeration is evaluated
                // once, inside the lock.
                Register(aList.ToList());
            }
        }

        public void UnregisterOldVariables(IEnumerable<IVariableIdentifier> aList)
        {
            if (!_terminated)
            {
                List<IVariableIdentifier> toUnregister = new List<IVariableIdentifier>();
                // Active identifiers that are not in aList are collected. The scan starts at
                // position 0 and goes on while the index is below the active count.
                List<IVariableIdentifier> regVar = _variableService.GetActiveVariableIdentifiers().ToList();
                if (regVar.Count > 0)
                {
                    int i = 0;
                    do
                    {
                        if (!aList.Contains(regVar[i]))
                        {
                            toUnregister.Add(regVar[i]);
                        }
                        i++;
                    } while (i < regVar.Count);
                    // Example: with active identifiers A, B, C and aList holding B, A and C are
                    // unregistered and B is reset to NotUpdated. The cast requires the service to
                    // return the concrete Variable type, and the reset happens only when at least
                    // one variable is active.
                    foreach (IVariableIdentifier id in aList)
                    {
                        ((Welvalia.MCom.CommunicationLayer.Impl.Variable.Variable)_variableService.GetVariableByIdentifier(id)).VariableUpdateState = VariableUpdateState.NotUpdated; 
                    }
                    
                }
                // Runs even when nothing is active, then with an empty list and whatever receipt
                // is current.
                _variableService.UnregisterVariables(_receipt, toUnregister);
            }
        }
            
        private void Register(List<IVariableIdentifier> registrationList)
        {
            if (!_terminated)
            {
                // An empty list neither creates a receipt nor changes an existing one.
                if (registrationList.Count > 0)
                {
                    // The first non-empty registration creates the receipt bound to
                    // VariableChangedHandler; later ones extend that same receipt.
                    if (_receipt == null)
                    {
                        _receipt = _variableService.RegisterVariablesForUpdate(registrationList, VariableChangedHandler);
                        Logger.GetInstance().Info(this, "IVariableService.RegisterVariablesForUpdate(" + string.Join(",", registrationList) + ")");
                    }
                    else
                    {
                        _variableService.AppendVariablesToUpdateReceipt(registrationList, _receipt);
                    }
                }
            }
        }

        private void VariableChangedHandler(IEnumerable<IVariable> changedVariables)
        {
            if (!_terminated)
            {
                // Each changed variable is mapped through the peer registry together with the
                // parent wrapper, and the whole batch goes out in one notification.
                List<ISculiVariable> changedSculiVar = changedVariables.Select(changedVariable => _peerRegistry.GetVariableWrapper(changedVariable, _parent)).ToList();
                _parent.NotifyVariableUpdate(changedSculiVar);
            }
        }

        private void VariableUpdateFinishedChangedHandler()
        {
            if (!_terminated)
            {
                // Unlike the change handler, this reports every variable the service holds, not
                // only those that changed.
                IEnumerable<IVariable> SpsVariables = _variableService.GetVariables();
                List<ISculiVariable> UpdatedSculiVar = SpsVariables.Select(changedVariable => _peerRegistry.GetVariableWrapper(changedVariable, _parent)).ToList();
                _parent.NotifiUpdateFinished(UpdatedSculiVar);
            }
        }

        public void Terminate()
        {
            _terminated = true;
        }
    }
}
