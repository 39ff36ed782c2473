/*
 * Exposes a communication session's variable service to COM callers. Native code hands in function
 * pointers, which become delegates, and results, progress and errors are pushed back through them.
 * Calls that register variables for updates are not sent at once: they are queued under Lock, and
 * a 25 ms timer hands each batch to the registration controller on a pool task. On connect to a
 * non-Master controller, the sysstate.state variable is fetched and cached; PlcState later turns
 * its integer value into an enum using one of two tables. A second timer, switched by
 * StartUpdateForceState and StopVariableReadForceState, keeps asking the service to read force
 * states, and Terminate clears the registrations, timers and callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.Connection;
using Welvalia.MCom.Internal;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Impl.Files;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.MComSculi.Variable;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.MCom.SpsMonitoring.Variable;
using Welvalia.Sculi;

namespace Welvalia.MCom.MComSculi.Impl.Variable
{
    /// <summary>
    /// COM-visible with no generated class interface, so COM clients reach it only through
    /// ISculiVariableProviderWrapper; the fixed Guid is its COM class identity.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("16E92AB4-8925-4FD8-AA38-0B06CED79E4E")]
    public class SculiVariableProviderWrapper : ISculiVariableProviderWrapper
    {
        /// <summary>
        /// Controller variable whose integer value PlcState maps to MComSculiPlcState; its
        /// identifier is also compared by string to pick it out of update batches.
        /// </summary>
        private const string VariableNameSysState = "sysstate.state";
        private const string VariableNameM4Tool = "MDAgnAshesLoadLevel";

        private readonly Dictionary<string, SculiAsyncFileOperation> AsyncOperationList = new Dictionary<string, SculiAsyncFileOperation>();
        private readonly ICommunicationSession _communicationSession;
        /// <summary>
        /// Identifiers waiting to be registered for updates. Guarded by Lock, filled by
        /// RegisterVariable(s)ForUpdate and emptied by RegisterTimerEvent; duplicates are not
        /// filtered here.
        /// </summary>
        private readonly List<IVariableIdentifier> UpdateList = new List<IVariableIdentifier>();
        private readonly object Lock = new object();
        /// <summary>
        /// Guards _plcStateVariable between the update callback that sets it and the PlcState
        /// getter that reads it.
        /// </summary>
        private readonly object _specialSculiVariablesLock = new object();

        private IVariableService _variableService;
        /// <summary>
        /// Callback delegates built from native function pointers by the Set* methods. They stay
        /// null until set, and Terminate resets most of them to null.
        /// </summary>
        private RetrieveGlobalVariableIdentifiersEvent _retrieveGlobalVariableIdentifiersEvent;
        private GetVariableFileEvent _getVariableFileEvent;
        private RetrieveVariableInformationException _retrieveVariableInformationException;
        private PostRetrieveVariableInformation _postRetrieveVariableInformation;
        private RetrieveVariableInformationEvent _retrieveVariableInformationEvent;
        private RetrieveIecCheckEvent _retrieveIecCheckEvent;
        private RetrieveIecCheckDownloadEvent _retrieveIecCheckDownloadEvent;
        private VariableWriteExceptionEvent _variableWriteExceptionEvent;
        private SculiVariableRegistrationController _registrationController;
        private RegisterVariablesForUpdateEvent _registerVariablesForUpdateEvent;
        private RegisterVariablesForUpdateEvent _registerVariablesForUpdateFinishedEvent;
        /// <summary>
        /// Drains UpdateList every 25 ms once a connection is up; it is enabled only from
        /// ConnectionStateChangedEvent.
        /// </summary>
        private System.Timers.Timer _registerVariableTimer;
        /// <summary>
        /// Drives ForceReadingForceState at the interval given to StartUpdateForceState.
        /// </summary>
        private System.Timers.Timer _readVariableForceStateTimer;
        private readonly object _readForceStateLock = new object();
        /// <summary>
        /// Tells a force-state tick whether to rearm the timer; read and written only under
        /// _readForceStateLock.
        /// </summary>
        private bool _readForceStateActive;
        /// <summary>
        /// Set by ActivateTransparentChannel; when true, a Connected event neither registers
        /// sysstate.state nor enables the register timer. It is read only when the event fires, so
        /// it must be set before connecting.
        /// </summary>
        private bool _useAsTransparentChannel = false;
        /// <summary>
        /// Receipt from registering sysstate.state for updates; Terminate passes it back to
        /// unregister that handler, and it is still null if that registration never happened.
        /// </summary>
        private object _specialSculiVariablesReceipt;
        /// <summary>
        /// The cached sysstate.state variable; PlcState reads its current value on each call.
        /// </summary>
        private IVariable _plcStateVariable;
        private PeerRegistry _peerRegistry;

        /// <summary>
        /// Wires the session's connection events and builds the registration controller and both
        /// timers. Both timers start disabled: the register timer auto-resets every 25 ms once
        /// enabled on connect, and the force-state timer gets its interval from
        /// StartUpdateForceState.
        /// </summary>
        public SculiVariableProviderWrapper(ICommunicationSession communicationSession, PeerRegistry peerRegistry)
        {
            _communicationSession = communicationSession;
            _peerRegistry = peerRegistry;

            // This subscription is the only path that enables the register timer, so queued
            // registrations wait until a Connected event arrives.
            _communicationSession.GetConnectionService().ConnectionStateChangedEvent += ConnectionStateChangedEvent;
            _variableService = _communicationSession.GetVariableService();
            _registrationController = new SculiVariableRegistrationController(this, communicationSession, peerRegistry);

            _registerVariableTimer = new System.Timers.Timer();
            _registerVariableTimer.Elapsed += RegisterTimerEvent;
            _registerVariableTimer.AutoReset = true;
            _registerVariableTimer.Enabled = false;
            _registerVariableTimer.Interval = 25;
            _readVariableForceStateTimer = new System.Timers.Timer();
            _readVariableForceStateTimer.Elapsed += ReadVariableForceStateEvent;
            _readVariableForceStateTimer.AutoReset = true;
            _readVariableForceStateTimer.Enabled = false;
        }

        /// <summary>
        /// Acts only on Connected; other states are ignored, so an enabled register timer keeps
        /// ticking until Terminate.
        /// </summary>
        private void ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs args)
        {
            if (args.State == ConnectionState.Connected)
            {
                // Master controllers skip the sysstate registration, so _plcStateVariable is not
                // set by this path and PlcState keeps its Master default.
                if (!_useAsTransparentChannel && (_communicationSession.GetConnectionService().ControllerType != ControllerType.Master))
                {
                    RegisterSystemStateVariable();
                }

                if (!_useAsTransparentChannel)
                {
                    _registerVariableTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Takes one of two paths. If the service does not know sysstate.state yet, it requests its
        /// information and registers it for updates in the continuation. If it is already known, it
        /// only fetches the current value and feeds it to SpecialSculiVariablesChangedEvent,
        /// without registering for updates. Either way the method returns before the request
        /// finishes.
        /// </summary>
        private void RegisterSystemStateVariable()
        {
            //Register special Sculi variable: sysstate.state:
            VariableIdentifier identifierPlcState = new VariableIdentifier(VariableNameSysState);
            IVariable variablePlcState = _variableService.GetVariableByIdentifier(identifierPlcState);
            IList<IVariableIdentifier> list = new List <IVariableIdentifier>() { identifierPlcState };

            if (variablePlcState == null)
            {
                try
                {
                    var valueTask = _variableService.RetrieveVariableInformationAsync(list);

                    // The continuation runs whether or not the task faulted;
                    // PostRegisterSystemStateVariable checks IsFaulted itself.
                    valueTask.ContinueWith(t => this.PostRegisterSystemStateVariable(valueTask));
                }
                catch (AggregateException e)
                {
                    Logger.GetInstance().Error(this, "Registration of special Sculi variable sysstate.state failed, client exception: " + e.Message);
                }
            }
            else
            { 
                try
                {
                    var valueTask = _variableService.RetrieveVariableValueAsync(identifierPlcState);

                    valueTask.ContinueWith(t => this.PostRetrieveVariableValueSystemState(valueTask));
                }
                catch (AggregateException e)
                {
                    Logger.GetInstance().Error(this, "Registration of special Sculi variable sysstate.state failed, client exception: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Takes the first returned variable and looks up the service's own instance for that
        /// identifier, so the object cached by SpecialSculiVariablesChangedEvent is the one the
        /// service keeps updating. An empty result would make First throw inside the continuation,
        /// where nothing here observes it.
        /// </summary>
        private void PostRetrieveVariableValueSystemState(Task<IEnumerable<IVariable>> valueTask)
        {
            if (!valueTask.IsFaulted)
            {
                _plcStateVariable = valueTask.Result.First();
                IVariable variablePlcState = _variableService.GetVariableByIdentifier(_plcStateVariable.Identifier);
                var changedvariables = new List<IVariable>() { variablePlcState };

                SpecialSculiVariablesChangedEvent(changedvariables);
            }
        }

        /// <summary>
        /// Registers sysstate.state for updates only when the service has a defined instance with
        /// exactly that identifier and its update state is neither RegisteredByLisual nor
        /// RegisteredByLiPassive, so a variable already registered by those routes is not
        /// registered again. The receipt is kept so that Terminate can unregister it.
        /// </summary>
        private void PostRegisterSystemStateVariable(Task<IEnumerable<IVariable>> valueTask)
        {
            if (!valueTask.IsFaulted)
            {
                _plcStateVariable = valueTask.Result.First();

                IVariable variablePlcState = _variableService.GetVariableByIdentifier(_plcStateVariable.Identifier);

                if (variablePlcState != null && variablePlcState.VariableState != VariableState.Undefined)
                {
                    if (variablePlcState.Identifier.GetIdentifier().Equals(VariableNameSysState))
                    {
                        if ((variablePlcState.VariableUpdateState != VariableUpdateState.RegisteredByLisual) &&
                            (variablePlcState.VariableUpdateState != VariableUpdateState.RegisteredByLiPassive))
                        {
                            IList<IVariableIdentifier> list = new List<IVariableIdentifier>() { _plcStateVariable.Identifier };

                            _specialSculiVariablesReceipt = _variableService.RegisterVariablesForUpdate(list, SpecialSculiVariablesChangedEvent);
                        }
                    }
                }
            }
            else
            {
                if (valueTask.Exception != null)
                    Logger.GetInstance().Warning(this, "Registration of special Sculi variable sysstate.state failed due to unknown identifier on controller: " + valueTask.Exception.Message);
                else
                    Logger.GetInstance().Warning(this, "Registration of special Sculi variable sysstate.state failed due to unknown identifier on controller");
            }
        }

        /// <summary>
        /// Table used when the connection is not IsMaster5: raw values 0 to 12 map directly, for
        /// example 4 gives PlcStateCritical, and any other value, including negatives, gives
        /// PlcStateUndefined.
        /// </summary>
        private MComSculiPlcState ConvertPlcState(int plcState)
        {
            switch (plcState)
            {
                case 0:
                    return MComSculiPlcState.PlcStateSystemIsBooting;
                case 1:
                    return MComSculiPlcState.PlcStateUpAndRunning;
                case 2:
                    return MComSculiPlcState.PlcStateShutdown;
                case 3:
                    return MComSculiPlcState.PlcStateShutoff;
                case 4:
                    return MComSculiPlcState.PlcStateCritical;
                case 5:
                    return MComSculiPlcState.PlcStateAlert;
                case 6:
                    return MComSculiPlcState.PlcStateFatal;
                case 7:
                    return MComSculiPlcState.PlcStateWaitingForMaster;
                case 8:
                    return MComSculiPlcState.PlcMissingApplication;
                case 9:
                    return MComSculiPlcState.PlcFlashErasing;
                case 10:
                    return MComSculiPlcState.PlcFlashProgramming;
                case 11:
                    return MComSculiPlcState.PlcInitialGlobalCanDownload;
                case 12:
                    return MComSculiPlcState.PlcProcessSuspended;
            }
            return MComSculiPlcState.PlcStateUndefined;
        }

        /// <summary>
        /// Table used for IsMaster5 connections. It is shifted against ConvertPlcState because 0
        /// means PlcStateUnknown, so 4 gives PlcStateShutoff here but PlcStateCritical there.
        /// Values outside 0 to 15 give PlcStateUndefined.
        /// </summary>
        private MComSculiPlcState ConvertPlcStateM5(int plcState)
        {
            switch (plcState)
            {
                case 0:
                    return MComSculiPlcState.PlcStateUnknown;
                case 1:
                    return MComSculiPlcState.PlcStateSystemIsBooting;
                case 2:
                    return MComSculiPlcState.PlcStateUpAndRunning;
                case 3:
                    return MComSculiPlcState.PlcStateShutdown;
                case 4:
                    return MComSculiPlcState.PlcStateShutoff;
                case 5:
                    return MComSculiPlcState.PlcStateCritical;
                case 6:
                    return MComSculiPlcState.PlcStateAlert;
                case 7:
                    return MComSculiPlcState.PlcStateFatal;
                case 8:
                    return MComSculiPlcState.PlcStateWaitingForMaster;
                case 9:
                    return MComSculiPlcState.PlcStateCriticalBooting;
                case 10:
                    return MComSculiPlcState.PlcStateAppinit;
                case 11:
                    return MComSculiPlcState.PlcStateAppShutdown;
                case 12:
                    return MComSculiPlcState.PlcStateStartingRtps;
                case 13:
                    return MComSculiPlcState.PlcStateCanInit;
                case 14:
                    return MComSculiPlcState.PlcStateProcessSuspended;
                case 15:
                    return MComSculiPlcState.PlcStateUpdate;
            }
            return MComSculiPlcState.PlcStateUndefined;
        }

        /// <summary>
        /// Stops the timer before the forced read so ticks never overlap; the gap between reads is
        /// therefore the interval plus the read time. If the read throws, the timer stays stopped
        /// until StartUpdateForceState finds it disabled and starts it again.
        /// </summary>
        private void ReadVariableForceStateEvent(object sender, ElapsedEventArgs e)
        {
            _readVariableForceStateTimer.Stop();

            _variableService.ForceReadingForceState();

            // Rearms only if still active, checked under the same lock StopVariableReadForceState
            // uses, so a stop that lands during the read is not undone.
            lock (_readForceStateLock)
            {
                if (_readForceStateActive)
                    _readVariableForceStateTimer.Start();
            }
        }


        /// <summary>
        /// Each setter follows this pattern: the native function pointer arrives as a 32-bit int,
        /// is widened to IntPtr and wrapped in a delegate of the matching type. A later call
        /// replaces the earlier delegate.
        /// </summary>
        public void SetRetrieveGlobalVariableIdentifiersEvent(int callbackPointer)
        {
            _retrieveGlobalVariableIdentifiersEvent = (RetrieveGlobalVariableIdentifiersEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RetrieveGlobalVariableIdentifiersEvent));
        }

        public void SetGetVariableFileEvent(int callbackPointer)
        {
            _getVariableFileEvent = (GetVariableFileEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(GetVariableFileEvent));
        }

        public void SetRegisterVariableForUpdateEvent(int callbackPointer)
        {
            _registerVariablesForUpdateEvent = (RegisterVariablesForUpdateEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RegisterVariablesForUpdateEvent));
        }

        public void SetRegisterVariableForUpdateFinishedEvent(int callbackPointer)
        {
            // The finished callback shares the delegate type of the per-update callback but is
            // stored separately, and NotifiUpdateFinished invokes it.
            _registerVariablesForUpdateFinishedEvent = (RegisterVariablesForUpdateEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RegisterVariablesForUpdateEvent));
        }

        public void SetRetrieveVariableInformationException(int callbackPointer)
        {
            _retrieveVariableInformationException = (RetrieveVariableInformationException)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RetrieveVariableInformationException));
        }

        public void SetPostRetrieveVariableInformation(int callbackPointer)
        {
            _postRetrieveVariableInformation = (PostRetrieveVariableInformation)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(PostRetrieveVariableInformation));
        }

        /// <summary>
        /// This callback gets running counts as progress from RetrieveVariablesInformation and
        /// RetrieveVariablesValues; both invoke it without a null check, so it must be set before
        /// those calls.
        /// </summary>
        public void SetRetrieveVariableInformationEvent(int i)
        {
            _retrieveVariableInformationEvent = (RetrieveVariableInformationEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(i), typeof(RetrieveVariableInformationEvent));
        }

        public void SetVariableWriteExceptionEventListener(int callbackPointer)
        {
            _variableWriteExceptionEvent = (VariableWriteExceptionEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(VariableWriteExceptionEvent));
        }

        public void SetRetrieveIecCheckEvent(int callbackPointer)
        {
            _retrieveIecCheckEvent = (RetrieveIecCheckEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RetrieveIecCheckEvent));
        }
        /// <summary>
        /// This callback receives the current and total byte counts while the IEC check data is
        /// downloaded, through FileOperationEventIecCheck.
        /// </summary>
        public void SetIecCheckDownloadEvent(int callbackPointer)
        {
            _retrieveIecCheckDownloadEvent = (RetrieveIecCheckDownloadEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RetrieveIecCheckDownloadEvent));
        }

        /// <summary>
        /// Clears only the finished callback. NotifiUpdateFinished then skips both that callback
        /// and the cleanup timer restart, but still raises each variable's changed event.
        /// </summary>
        public void ReleaseVariableUpdateCallback()
        {
            _registerVariablesForUpdateFinishedEvent = null;
        }

        /// <summary>
        /// The interval is applied only when the timer is not running, so a second call with a
        /// different interval while ticks continue keeps the old one. Timer.Interval must be
        /// greater than zero, or it throws.
        /// </summary>
        public void StartUpdateForceState(int updateIntervall)
        {
            lock (_readForceStateLock)
            {
                _readForceStateActive = true;
                if (!_readVariableForceStateTimer.Enabled)
                {
                    _readVariableForceStateTimer.Interval = updateIntervall;

                    _readVariableForceStateTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Clearing the flag under the lock means a tick that is running now will not rearm the
        /// timer, even though it stopped the timer itself.
        /// </summary>
        public void StopVariableReadForceState()
        {
            lock (_readForceStateLock)
            {
                _readForceStateActive = false;
                if (_readVariableForceStateTimer.Enabled)
                {
                    _readVariableForceStateTimer.Enabled = false;
                }
            }
        }

        public void SetModuleNummber(int canline, string moduleIdentifier, int currentNumber, int newNumber, int serialNumber)
        {
            _variableService.SetModuleNummber(canline,moduleIdentifier,currentNumber,newNumber,serialNumber);
        }

        /// <summary>
        /// Unregisters the sysstate handler, shuts down the registration controller, disables both
        /// timers and drops the callback delegates. Callbacks that are null-checked before use then
        /// stay silent.
        /// </summary>
        public void Terminate()
        {
            _variableService.UnregisterVariableUpdateHandler(_specialSculiVariablesReceipt);
            _registrationController.Terminate();
            _registerVariableTimer.Enabled = false;
            _readVariableForceStateTimer.Enabled = false;
            _registerVariablesForUpdateEvent = null;
            _retrieveGlobalVariableIdentifiersEvent = null;
            _getVariableFileEvent = null;
            _registerVariablesForUpdateFinishedEvent = null;
            _retrieveVariableInformationException = null;
            _postRetrieveVariableInformation = null;
            _retrieveVariableInformationEvent = null;
            _variableWriteExceptionEvent = null;
            _retrieveIecCheckEvent = null;
        }

        public int VariableCountSync()
        {
            return _variableService.GetCurrentVariableCount();
        }

        /// <summary>
        /// Looks only at what the service already holds and sends no request to the controller; it
        /// returns null when disconnected or when the identifier is unknown.
        /// </summary>
        public ISculiVariable VariableByIdentifierSync(string identifier)
        {
            if (_communicationSession.IsConnected)
            {
                var variable = _variableService.GetVariableByIdentifier(new VariableIdentifier(identifier));
                if (variable != null)
                {
                    return _peerRegistry.GetVariableWrapper(variable, this);
                }
            }

            return null;
        }

        /// <summary>
        /// Only read when a Connected event fires, so it has no effect on a connection that is
        /// already up.
        /// </summary>
        public void ActivateTransparentChannel()
        {
            _useAsTransparentChannel = true;
        }

        /// <summary>
        /// Returns an operation in earRunning state and finishes it along one of three paths,
        /// chosen by controller type. For Uec1 the local variable set is wrapped and pushed at
        /// once, so the operation is already terminated when returned. For Master the archive load
        /// is started and the variables currently held are pushed straight away. For any other type
        /// the identifiers are fetched remotely and the continuation pushes the list and sets the
        /// final state. The identifiers callback is invoked without a null check, so it must be set
        /// first.
        /// </summary>
        public IMComAsyncVariableIdentifierOperation RetrieveGlobalVariableIdentifiersAsync(int dongleLevel, string language)
        {
            Logger.GetInstance().Info(this, "RetrieveGlobalVariableIdentifiersAsync");
            var asyncOperation = new MComAsyncVariableIdentifierOperation();
            asyncOperation.SetState(TSculiAsyncOperationState.earRunning);

            try
            {
                if (_communicationSession.GetConnectionService().ControllerType == ControllerType.Uec1)
                {
                    //local loading
                    var variablesCollection = _variableService.GetVariables();
                    var sculiVariables = variablesCollection.Select(variable => _peerRegistry.GetVariableWrapper(variable, this)).ToArray();

                    _retrieveGlobalVariableIdentifiersEvent.Invoke(sculiVariables);
                    asyncOperation.SetState(TSculiAsyncOperationState.earTerminated);
                }
                else if (_communicationSession.GetConnectionService().ControllerType == ControllerType.Master)
                {
                    // The archive load's result is not waited on, so the list pushed next holds
                    // whatever the service has at that moment.
                    DownloadMasterVarxFile_Uec3(dongleLevel, language, asyncOperation);

                    try
                    {
                        //also load list 
                        var variablesCollection = _variableService.GetVariables();
                        var sculiVariables = variablesCollection.Select(variable => _peerRegistry.GetVariableWrapper(variable, this)).ToArray();

                        _retrieveGlobalVariableIdentifiersEvent.Invoke(sculiVariables);
                        asyncOperation.SetState(TSculiAsyncOperationState.earTerminated);
                    }
                    catch (Exception e)
                    {
                        asyncOperation.SetState(TSculiAsyncOperationState.earError);
                        Logger.GetInstance().Error(this, "Retrieving global variable identifier failed in Post Exception due to: " + e.Message);
                    }
                }
                else
                {
                    // remote loading
                    var task = _variableService.RetrieveGlobalVariableIdentifiersAsync();

                    // Runs on a pool thread after the remote request, so the callback and the
                    // state change happen after this method has returned.
                    task.ContinueWith(t =>
                    {
                        if (!task.IsFaulted)
                        {
                            var variablesCollection = _variableService.GetVariables();
                            var sculiVariables = variablesCollection.Select(variable => _peerRegistry.GetVariableWrapper(variable, this)).ToArray();

                            _retrieveGlobalVariableIdentifiersEvent.Invoke(sculiVariables);
                            asyncOperation.SetState(TSculiAsyncOperationState.earTerminated);
                        }
                        else
                        {
                            asyncOperation.SetState(TSculiAsyncOperationState.earError);
                            Logger.GetInstance().Error(this, "Retrieving global variable identifiers failed");
                        }
                    });
                }
            }
            catch (AggregateException e)
            {
                Logger.GetInstance().Error(this, "Retrieving global variable identifier failed due to: " + e.Message);
                asyncOperation.SetState(TSculiAsyncOperationState.earError);
            }
            return asyncOperation;
        }


        /// <summary>
        /// Reads the operation from parameters[0], pushes the wrapped current variables, marks the
        /// operation terminated and returns an already completed task with result 0. On any
        /// exception it only logs and returns null instead of a task, so a caller has to check for
        /// null.
        /// </summary>
        private Task<int> UpdateVariablesFromVarxFileM4(object[] parameters)
        {
            var operation = (MComAsyncVariableIdentifierOperation)parameters[0];

            var completionSource = new TaskCompletionSource<int>();

            try
            {
                //also load list 
                var variablesCollection = _variableService.GetVariables();
                var sculiVariables = variablesCollection.Select(variable => _peerRegistry.GetVariableWrapper(variable, this)).ToArray();

                _retrieveGlobalVariableIdentifiersEvent.Invoke(sculiVariables);
                operation.SetState(TSculiAsyncOperationState.earTerminated);
                completionSource.SetResult(0);

                return completionSource.Task;
            }
            catch (Exception)
            {
                Logger.GetInstance().Info(this, "No error because no files");
            }

            return null;
        }

        /// <summary>
        /// Resolves the archive against the process's current directory. For example, C:\App gives
        /// C:\App\.\Data\VarxLookup\UEC3_APP_VARS_Enc.zip, because Path.Combine keeps the dot
        /// segment. Only exceptions thrown while starting the load mark the operation as failed.
        /// </summary>
        private void DownloadMasterVarxFile_Uec3(int dongleLevel, string language, MComAsyncVariableIdentifierOperation async)
        {
            try
            {
                string filePathToArchive = "Data\\VarxLookup\\UEC3_APP_VARS_Enc.zip";

                filePathToArchive = System.IO.Path.Combine(Environment.CurrentDirectory, ".\\", filePathToArchive);
                Logger.GetInstance().Info(this, "filePathToArchive: " + filePathToArchive);

                _communicationSession.GetVariableService().UpdateVariablesFromFileUec3Async(dongleLevel, language, filePathToArchive);
            }
            catch (Exception)
            {
                async.SetState(TSculiAsyncOperationState.earError);
            }
        }

        /// <summary>
        /// Requests information only for identifiers the service already knows whose state is
        /// neither Defined nor Requested; unknown identifiers are skipped silently, and an empty
        /// filtered list is still sent. With runCallbacks set, progress fires at every tenth queued
        /// variable: 25 qualifying identifiers give calls at 10 and 20 only. The post callback runs
        /// when the request finishes. With waitTask set the caller blocks, and a fault comes out of
        /// Wait as an AggregateException.
        /// </summary>
        public void RetrieveVariablesInformation(string[] identifiers, bool waitTask, bool runCallbacks)
        {
            if (_communicationSession.IsConnected)
            {
                List<IVariableIdentifier> list = new List<IVariableIdentifier>();
                var count = 0;

                foreach (var identifier in identifiers)
                {
                    IVariable variable = _variableService.GetVariableByIdentifier(new VariableIdentifier(identifier));
                    if (variable != null && variable.VariableState != VariableState.Defined && variable.VariableState != VariableState.Requested)
                    {
                        list.Add(variable.Identifier);
                        if (runCallbacks)
                        {
                            count++;
                            if (count % 10 == 0)
                                _retrieveVariableInformationEvent.Invoke(count);
                        }
                    }
                }

                try
                {
                    // The logged count is the number of identifiers passed in, not the filtered
                    // number actually requested.
                    Logger.GetInstance().Info(this, "RetrieveVariablesInformation: start for " + (identifiers.Count()) + " variables");

                    var task = _variableService.RetrieveVariableInformationAsync(list);
                    if (runCallbacks)
                        task.ContinueWith(t => PostRetrieveVariableInformationByList(task));
                    if (waitTask)
                    {
                        task.Wait();
                    }
                }
                catch (Exception e)
                {
                    if (_retrieveVariableInformationException != null)
                    {
                        // Expects the wrapped exception to be an MComException carrying a
                        // RuntimeError, which is passed to the native exception callback.
                        MComException exception = (MComException)e.InnerException;
                        _retrieveVariableInformationException.Invoke(new MComSculiRunTimeError(exception.RuntimeError));
                    }
                }
            }
        }

        /// <summary>
        /// Same filtering and error reporting as RetrieveVariablesInformation, but it asks for
        /// values. Progress reporting and the post-processing continuation always run here, and
        /// progress calls the information callback without a null check.
        /// </summary>
        public void RetrieveVariablesValues(string[] identifiers, bool waitTask)
        {
            if (_communicationSession.IsConnected)
            {
                List<IVariableIdentifier> list = new List<IVariableIdentifier>();
                var count = 0;
                foreach (var identifier in identifiers)
                {
                    IVariable variable = _variableService.GetVariableByIdentifier(new VariableIdentifier(identifier));

                    if (variable != null && variable.VariableState != VariableState.Defined && variable.VariableState != VariableState.Requested)
                    {
                        list.Add(variable.Identifier);
                        count++;
                        if (count % 10 == 0)
                            _retrieveVariableInformationEvent.Invoke(count);
                    }
                }

                try
                {
                    var task = _variableService.RetrieveVariableValuesAsync(list);
                    task.ContinueWith(t => PostRetrieveVariableInformationByList(task));
                    if (waitTask)
                    {
                        task.Wait();
                    }
                }
                catch (Exception e)
                {
                    if (_retrieveVariableInformationException != null)
                    {
                        MComException exception = (MComException)e.InnerException;
                        _retrieveVariableInformationException.Invoke(new MComSculiRunTimeError(exception.RuntimeError));
                    }
                }
            }
        }

        /// <summary>
        /// On a fault, reports only when the exception chain has an inner exception that itself has
        /// an inner exception, and then passes on the first inner one as an MComException. On
        /// success it logs the returned count and calls the post callback if one is set.
        /// </summary>
        private void PostRetrieveVariableInformationByList(Task<IEnumerable<IVariable>> task)
        {
            if (task.IsFaulted)
            {
                if ((task.Exception != null) && task.Exception.InnerException.InnerException != null)
                {
                    if (_retrieveVariableInformationException != null)
                    {
                        MComException exception = (MComException)task.Exception.InnerException;
                        _retrieveVariableInformationException.Invoke(new MComSculiRunTimeError(exception.RuntimeError));
                    }
                }
            }
            else
            {
                Logger.GetInstance().Info(this, "RetrieveVariablesInformation: finish for " + task.Result.Count() + " variables");
                if (_postRetrieveVariableInformation != null) _postRetrieveVariableInformation();
            }
        }

        /// <summary>
        /// Blocks when the service does not know the identifier yet. Uec1 fetches the value and
        /// other controllers fetch the information, then it waits; an Undefined result or a failure
        /// leads to null. A known variable is returned as a wrapper at once, while fresh
        /// information is requested in the background, and PostRetrieveVariableInformation reports
        /// only selected errors from that request.
        /// </summary>
        public ISculiVariable RetrieveVariableInformationAsync(string identifier)
        {
            if (_communicationSession.IsConnected)
            {
                var variable = _variableService.GetVariableByIdentifier(new VariableIdentifier(identifier));

                if (variable == null)
                {
                    try
                    {
                        Task<IEnumerable<IVariable>> task;

                        if (_communicationSession.GetConnectionService().ControllerType == ControllerType.Uec1)
                        {
                            var newIdentifier = new VariableIdentifier(identifier);
                            task = _variableService.RetrieveVariableValueAsync(newIdentifier);
                            task.Wait();
                            variable = task.Result.First();
                        }
                        else
                        {
                            var list = new List<IVariableIdentifier> { new VariableIdentifier(identifier) };

                            task = _variableService.RetrieveVariableInformationAsync(list);
                            task.Wait();
                            variable = task.Result.First();
                        }

                        // Undefined after the request means the controller did not resolve the
                        // identifier, so no wrapper is created.
                        if (variable.VariableState == VariableState.Undefined)
                        {
                            return null;
                        }

                        var wrapper = _peerRegistry.GetVariableWrapper(variable, this);

                        return wrapper;
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().Info(this, "Loading variable " + identifier + " from controller failed due to: " + e.Message);
                    }
                }

                // After a failed first branch the variable is normally still null, so the method
                // falls through and returns null.
                if (variable != null)
                {
                    // hack: we need to reload variables that have previously been defined
                    try
                    {
                        var list = new List<IVariableIdentifier> { new VariableIdentifier(identifier) };

                        var task = _variableService.RetrieveVariableInformationAsync(list);
                        task.ContinueWith(t => PostRetrieveVariableInformation(task));
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().Info(this, "Loading variable " + identifier + " from controller failed due to: " + e.Message);
                    }

                    // The wrapper reflects the cached state; the refreshed information arrives
                    // later through the service.
                    return _peerRegistry.GetVariableWrapper(variable, this);
                }
            }

            return null;
        }

        /// <summary>
        /// Splits the optional list on semicolons, so "a;b" gives two identifiers and "a;" gives
        /// "a" plus an empty identifier. An empty or null list passes null to the service. The
        /// calling thread is blocked, polling every 500 ms until the task completes. A faulted task
        /// makes Result throw; that is logged and "" is returned.
        /// </summary>
        public string RetrieveVariableSnapshot(string storeFolderPath, string isoLanguage, string nativeLanguage, string variableIdentifierList = "")
        {
            try
            {
                List<IVariableIdentifier> listIdentifier = null;
                if (!string.IsNullOrEmpty(variableIdentifierList))
                {
                    listIdentifier = new List<IVariableIdentifier>();
                    var identifiers = variableIdentifierList.Split(';');
                    foreach (var identifier in identifiers)
                    {
                        listIdentifier.Add(new VariableIdentifier(identifier));
                    }
                }

                Task<string> task = _variableService.RetrieveVariableSnapshotAsync(storeFolderPath, isoLanguage, nativeLanguage,listIdentifier);
                while (!task.IsCompleted)
                {
                    Thread.Sleep(500);
                }
                return task.Result;
            }
            catch(Exception e)
            {
                Logger.GetInstance().Error(this, "error in RetrieveVariableSnapshot: " + e);
                return "";
            }
        }

        /// <summary>
        /// Non-blocking variant that always passes a null identifier list.
        /// </summary>
        public Task<string> RetrieveVariableSnapshotAsync(string storeFolderPath, string isoLanguage, string nativeLanguage)
        {
            return _variableService.RetrieveVariableSnapshotAsync(storeFolderPath, isoLanguage, nativeLanguage, null);
        }

        /// <summary>
        /// Reports a fault to the native exception callback only when the inner MComException has
        /// this exact code; other faults are dropped silently.
        /// </summary>
        private void PostRetrieveVariableInformation(Task task)
        {
            if (task.IsFaulted)
            {
                if ((task.Exception != null) && task.Exception.InnerException != null)
                {
                    if (_retrieveVariableInformationException != null)
                    {
                        MComException exception = (MComException)task.Exception.InnerException;
                        if (exception.Code == 0x21000044)
                        {
                            _retrieveVariableInformationException.Invoke(new MComSculiRunTimeError(exception.RuntimeError));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unregistration goes straight to the controller instead of through UpdateList. An
        /// identifier still waiting in the queue is therefore registered at the next tick even if
        /// it was unregistered now.
        /// </summary>
        public void UnregisterVariablesForUpdate(string[] identifiers)
        {
            string[] copyIdentifiers = new string[identifiers.Count()];
            identifiers.CopyTo(copyIdentifiers, 0);

            List<IVariableIdentifier> list = new List<IVariableIdentifier>();
            for (var i = 0; i < copyIdentifiers.Count(); i++)
            {
                list.Add(new VariableIdentifier(copyIdentifiers[i]));
            }
            _registrationController.UnregisterVariables(list);
        }

        /// <summary>
        /// Only queues the identifiers. They are registered at the next 25 ms tick, which happens
        /// only after a Connected event with the transparent channel off.
        /// </summary>
        public void RegisterVariablesForUpdate(string[] identifiers)
        {
            var list = identifiers.Select(identifier => new VariableIdentifier(identifier)).Cast<IVariableIdentifier>().ToList();

            lock (Lock)
            {
                UpdateList.AddRange(list);
            }
        }

        public void RegisterVariableForUpdate(string identifier)
        {
            lock (Lock)
            {
                UpdateList.Add(new VariableIdentifier(identifier));
            }
        }

        /// <summary>
        /// Taking Lock here makes the restart wait for any queue access that is running.
        /// </summary>
        public void RestartCleanUpTimer()
        {
            lock (Lock)
            {
                _registrationController.RestartCleanUpTimer();
            }
        }

        /// <summary>
        /// Synchronized locks on this instance, so batches from successive timer ticks register one
        /// at a time. When the controller reports that the monitoring list exceeds its size limit,
        /// older registrations are reduced on a separate task; the rejected batch is not retried
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void Register(IEnumerable<IVariableIdentifier> aList)
        {
            try
            {
                _registrationController.RegisterVariables(aList);
            }
            catch (AggregateException e)
            {
                if (e.InnerException is MComException)
                {
                    var exception = (MComException)e.InnerException;
                    if ((exception.RuntimeError.Error != null) && (exception.RuntimeError.Error == CommunicationError.MonitoringListExceedsSizeLimit))
                    {
                        Task.Factory.StartNew(() => ReduceMonitoringList(aList));
                    }
                }
            }
        }

        private void ReduceMonitoringList(IEnumerable<IVariableIdentifier> aList)
        {
            _registrationController.UnregisterOldVariables(aList);
        }

        /// <summary>
        /// Swaps out the queue under Lock and registers outside it, so callers adding identifiers
        /// are not blocked by the controller. Each tick builds a new list, so the task never shares
        /// a list with the queue.
        /// </summary>
        private void RegisterTimerEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            var aList = new List<IVariableIdentifier>();

            lock (Lock)
            {
                if (UpdateList.Count > 0)
                {
                    aList.AddRange(UpdateList);
                    UpdateList.Clear();
                }
            }

            if (aList.Count > 0)
            {
                Task.Factory.StartNew(() => Register(aList));
            }
        }

        /// <summary>
        /// Uses GetVariable rather than GetVariableByIdentifier. A variable that is neither Defined
        /// nor Requested is fetched and waited on, and a failure returns null. The wrapper is
        /// returned only when the variable is no longer Undefined.
        /// </summary>
        public ISculiVariable RetrieveVariableValueForLisualSync(string identifier)
        {
            var variable = _variableService.GetVariable(new VariableIdentifier(identifier));

            if (variable != null)
            {
                if (variable.VariableState != VariableState.Defined && variable.VariableState != VariableState.Requested)
                {
                    try
                    {
                        var task = _variableService.RetrieveVariableValueAsync(variable.Identifier);
                        task.Wait();
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }

                return variable.VariableState != VariableState.Undefined ? _peerRegistry.GetVariableWrapper(variable, this) : null;
            }
            return null;
        }

        /// <summary>
        /// No null check: whatever GetVariable returns goes straight to GetVariableWrapper.
        /// </summary>
        public ISculiVariable GetVariableForLisual(string identifier)
        {
            var variable = _variableService.GetVariable(new VariableIdentifier(identifier));
            return _peerRegistry.GetVariableWrapper(variable, this);
        }

        /// <summary>
        /// Works only on Master controllers and reports efoTerminated as soon as the archive load
        /// has been started, not when it is done. Other controller types log a warning and get
        /// efoUnknownError.
        /// </summary>
        public ISculiAsyncFileOperation DownloadMasterVarxFile(int dongleLevel, string language)
        {
            Logger.GetInstance().Info(this, "DownloadMasterVarxFile: start");

            var asyncOperation = new SculiAsyncFileOperation();

            if (_communicationSession.GetConnectionService().ControllerType == ControllerType.Master)
            {
                try
                {
                    string filePathToArchive = "Data\\VarxLookup\\UEC3_APP_VARS_Enc.zip";

                    filePathToArchive = System.IO.Path.Combine(Environment.CurrentDirectory, ".\\", filePathToArchive);
                    Logger.GetInstance().Info(this, "filePathToArchive: " + filePathToArchive);

                    _communicationSession.GetVariableService().UpdateVariablesFromFileUec3Async(dongleLevel, language, filePathToArchive);

                    asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);
                    return asyncOperation;
                }
                catch (Exception)
                {
                    asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
                    return asyncOperation;
                }
            }
            else
            {
                Logger.GetInstance().Warning(this, "DownloadMasterVarxFile: must not be called");
                asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
                return asyncOperation;
            }
        }

        public ISculiVariable[] GetActiveVariableList()
        {
            var variablesCollection = _variableService.GetVariables();
            Logger.GetInstance().Info(this, "_variableService.GetVariables().Count(): " + variablesCollection.Count());
            var sculiVariables = variablesCollection.Select(variable => _peerRegistry.GetVariableWrapper(variable, this)).ToArray();
            return sculiVariables;
        }

        /// <summary>
        /// True only for Defined; a Requested or unknown variable gives false.
        /// </summary>
        public bool VariableIsDefined(string identifier)
        {
            var variable = _variableService.GetVariableByIdentifier(new VariableIdentifier(identifier));

            if (variable != null && variable.VariableState == VariableState.Defined)
            {
                return true;
            }

            return false;
        }

        public int VariableUpdateRateMilliseconds
        {
            get
            {
                return _variableService.VariableUpdateRateMilliseconds;
            }

            set
            {
                _variableService.VariableUpdateRateMilliseconds = value;
            }
        }

        public ISculiVariableProvider SculiVariableProvider { get; set; }
        public bool IsConnected
        {
            get
            {
                return _communicationSession.IsConnected;
            }
        }

        /// <summary>
        /// Called by the service with update batches for sysstate.state and directly by
        /// PostRetrieveVariableValueSystemState. Only the first matching variable is cached; later
        /// calls only log its value, because PlcState reads the current value from the cached
        /// object itself.
        /// </summary>
        private void SpecialSculiVariablesChangedEvent(IEnumerable<IVariable> changedvariables)
        {
            lock (_specialSculiVariablesLock)
            {
                foreach (IVariable variable in changedvariables)
                {
                    if (variable.Identifier.GetIdentifier().Equals(VariableNameSysState))
                    {
                        if (_plcStateVariable == null)
                        {
                            _plcStateVariable = variable;
                        }

                        if (variable.CurrentValue != null)
                            Logger.GetInstance().Info(this, "Receiving PLC State= " + variable.CurrentValue.AsString());
                    }
                }
            }
        }

        /// <summary>
        /// The default depends on controller type: non-Master gives PlcStateSystemIsBooting and
        /// Master gives PlcStateUndefined. The default is replaced only when the cached variable is
        /// neither Undefined nor Unrequested. The table is chosen by IsMaster5, so a raw 2 gives
        /// PlcStateUpAndRunning there and PlcStateShutdown otherwise.
        /// </summary>
        public MComSculiPlcState PlcState
        {
            get
            {
                MComSculiPlcState retvalue;

                if (_communicationSession.GetConnectionService().ControllerType != ControllerType.Master)
                {
                    retvalue = MComSculiPlcState.PlcStateSystemIsBooting;
                }
                else
                {
                    retvalue = MComSculiPlcState.PlcStateUndefined;
                }


                lock (_specialSculiVariablesLock)
                {
                    if (_plcStateVariable != null)
                    {
                        var variableState = _plcStateVariable.VariableState;
                        if ((variableState != VariableState.Undefined) && (variableState != VariableState.Unrequested))
                        {

                            if (_communicationSession.GetConnectionService().IsMaster5)
                                retvalue = ConvertPlcStateM5(_plcStateVariable.CurrentValue.AsInt());
                            else
                                retvalue = ConvertPlcState(_plcStateVariable.CurrentValue.AsInt());
                        }
                    }
                }
                return retvalue;
            }
        }

        /// <summary>
        /// Needs a connected session and casts the connection service to the concrete
        /// ConnectionService. Ethernet and Serial return twice their watchdog timeout, so a 5
        /// second Ethernet watchdog gives 10. Lidat and any other type return the Lidat watchdog
        /// timeout unchanged.
        /// </summary>
        public double CleanUpTimeoutSeconds
        {
            get
            {
                if (!((CommunicationLayer.Impl.Connection.ConnectionService)_communicationSession.GetConnectionService()).IsConnected)
                    throw new Exception("should never happen");

                switch (((CommunicationLayer.Impl.Connection.ConnectionService)_communicationSession.GetConnectionService()).ConnectionType)
                {
                    case CommunicationLayer.Impl.Connection.ConnectionType.Ethernet:
                        return _communicationSession.GetConnectionService().GetConfiguration().SpsEthernetWatchdogTimeoutSeconds * 2;
                    case CommunicationLayer.Impl.Connection.ConnectionType.Serial:
                        return _communicationSession.GetConnectionService().GetConfiguration().SpsSerialWatchdogTimeoutSeconds * 2;
                    case CommunicationLayer.Impl.Connection.ConnectionType.Lidat:
                        return _communicationSession.GetConnectionService().GetConfiguration().SpsLidatWatchdogTimeoutSeconds;
                }
                return _communicationSession.GetConnectionService().GetConfiguration().SpsLidatWatchdogTimeoutSeconds;
            }
        }

        /// <summary>
        /// Starts the IEC check retrieval with a token that is never cancelled, reports download
        /// progress through FileOperationEventIecCheck and delivers the result or error through the
        /// continuation.
        /// </summary>
        public void RetrieveIecCheckInformationAsync()
        {
            try
            {
                var cts = new CancellationTokenSource();
                var task = _variableService.RetrieveIecCheckInformationForUec3(cts.Token, FileOperationEventIecCheck);
                task.ContinueWith(t => this.PostRetrieveIecCheckInformation(task));
            }
            catch(AggregateException e)
            {
                _retrieveIecCheckEvent.Invoke(null, new MComSculiRunTimeError(new MComRuntimeError(CommunicationError.GettingIecVariablesError, e)));
            }
        }
        /// <summary>
        /// The native callback takes ints, so both sizes are narrowed with unchecked casts; it is
        /// skipped when no download callback is set.
        /// </summary>
        void FileOperationEventIecCheck(string filePath, uint size, FileOperationState state, long currentSize)
        {
            if(_retrieveIecCheckDownloadEvent != null)
            {
                var actualSize = (int)currentSize;
                var fileSize = (int)size;
                _retrieveIecCheckDownloadEvent(actualSize, fileSize);
            }

        }

        /// <summary>
        /// Scans every held variable and lets the first one with the same identifier decide; an
        /// identifier not found gives true.
        /// </summary>
        public bool VariableIsNotDefined(string identifier)
        {
            var variablesCollection = _variableService.GetVariables();

            foreach (var variable in variablesCollection)
            {
                if (variable.Identifier.GetIdentifier().Equals(identifier))
                {
                    return variable.VariableState  != VariableState.Defined;
                }
            }

            return true;
        }

        /// <summary>
        /// Catches exceptions thrown by the native callback so they are logged instead of faulting
        /// the continuation task.
        /// </summary>
        private void PostRetrieveIecCheckInformation(Task<string> task)
        {
            try
            {
                if (!task.IsFaulted)
                {
                    if (_retrieveIecCheckEvent != null)
                    {
                        _retrieveIecCheckEvent.Invoke(task.Result, null);
                    }
                }
                else
                {
                    // error case
                    if (_retrieveIecCheckEvent != null)
                    {
                        _retrieveIecCheckEvent.Invoke(null, new MComSculiRunTimeError(new MComRuntimeError(CommunicationError.GettingIecVariablesError, task.Exception)));
                    }
                }
            }

            catch(Exception e)
            {
                Logger.GetInstance().Error(this, "Error in external function=" + e);
            }

        }

        /// <summary>
        /// Passes the updated wrappers to the native per-update callback as an array when it is
        /// set.
        /// </summary>
        public void NotifyVariableUpdate(List<ISculiVariable> result)
        {
            if (_registerVariablesForUpdateEvent != null)
            {
                _registerVariablesForUpdateEvent.Invoke(result.ToArray());
            }
        }

        /// <summary>
        /// When the finished callback is set, it is invoked and the registration controller's
        /// cleanup timer is restarted. Each variable then raises its own changed event regardless,
        /// which requires every element to be a SculiVariable.
        /// </summary>
        public void NotifiUpdateFinished(IEnumerable<ISculiVariable> variables)
        {
            if (_registerVariablesForUpdateFinishedEvent != null)
            {
                _registerVariablesForUpdateFinishedEvent.Invoke(variables.ToArray());

                _registrationController.RestartCleanUpTimer();
            }

            foreach (ISculiVariable variable in variables)
            {
                ((SculiVariable)variable).VariableChangedEvent();
            }
        }

        /// <summary>
        /// Forwards the error carried by the connection event arguments to the native write
        /// exception callback, if one is set.
        /// </summary>
        public void HandleVariableWriteException(string variableIdentifier, ConnectionStateChangedEventArgs connectionStateChangedEventArgs)
        {
            if (_variableWriteExceptionEvent != null)
            {
                _variableWriteExceptionEvent.Invoke(variableIdentifier, new MComSculiRunTimeError(connectionStateChangedEventArgs.Error));
            }
        }

        /// <summary>
        /// For Uec1 only, first blocks while min and max values are fetched for every held
        /// variable. Then the wrapper of every variable refreshes its cache, which requires every
        /// wrapper to be an ISculiMComVariable.
        /// </summary>
        public void UpdateVariableCache()
        {
            var variablesCollection = _variableService.GetVariables();

            // update our caches - this is expensive => only do this if needed !!!
            if (_communicationSession.GetConnectionService().ControllerType == ControllerType.Uec1)
            {
                var identifiers = variablesCollection.Select(variable => variable.Identifier);
                Logger.GetInstance().Info(this, "RetrieveVariableMinMaxValuesAsync start");
                var task = _variableService.RetrieveVariableMinMaxValuesAsync(identifiers);

                task.Wait();
                Logger.GetInstance().Info(this, "RetrieveVariableMinMaxValuesAsync stop");
            }

            var sculiVariables = variablesCollection.Select(variable => _peerRegistry.GetVariableWrapper(variable, this)).ToArray();
            foreach (ISculiMComVariable variable in sculiVariables)
            {
                variable.UpdateCache();
            }
        }
    }
}
