using System;
using System.Runtime.InteropServices;
using Welvalia.Sculi;
using Welvalia.MCom.MComSculi.Connection;
using System.Threading.Tasks;

namespace Welvalia.MCom.MComSculi.Variable
{
    /// <summary>
    /// COM-visible facade over the Sculi variable provider, with register, read, write and snapshot
    /// operations plus native callback hooks.
    /// </summary>
    [Guid("96052D87-4F33-428E-8D69-7D85215C5E97")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiVariableProviderWrapper
    {
        /// <summary>
        /// Terminate is separate from ReleaseVariableUpdateCallback.
        /// </summary>
        void Terminate();
        /// <summary>
        /// Synchronous version of GetVariableByIdetifier.
        /// </summary>
        ISculiVariable VariableByIdentifierSync(string identifier);

        /// <summary>
        /// Returns the variable count.
        /// </summary>
        int VariableCountSync();

        /// <summary>
        /// Returns the preferred update rate.
        /// </summary>
        int VariableUpdateRateMilliseconds { get; set; }

        /// <summary>
        /// WaitTask makes the call block until retrieval ends; runCallbacks chooses whether the
        /// information callbacks are raised for the result.
        /// </summary>
        void RetrieveVariablesInformation(string[] identifiers, bool WaitTask, bool runCallbacks);

        ISculiVariable RetrieveVariableValueForLisualSync(string identifiers);

        ISculiVariable GetVariableForLisual(string identifier);

        /// <summary>
        /// Passing identifiers that were never registered should be harmless, but the shown code
        /// does not prove it.
        /// </summary>
        void UnregisterVariablesForUpdate(string[] identifiers);

        void RegisterVariablesForUpdate(string[] identifiers);

        /// <summary>
        /// Single-identifier form of RegisterVariablesForUpdate, for clients that cannot pass a
        /// string array.
        /// </summary>
        void RegisterVariableForUpdate(string identifier);

        /// <summary>
        /// Return The current plcState. See Welvalia.MCom.MComSculi.Connection.MComSculiPlcState for class definition.
        /// </summary>
        MComSculiPlcState PlcState { get; }
        /// <summary>
        /// Replacing the underlying provider at runtime leaves any variables returned earlier tied
        /// to the old provider.
        /// </summary>
        ISculiVariableProvider SculiVariableProvider { get; set; }

        void SetRegisterVariableForUpdateEvent(int callbackPointer);

        void SetRegisterVariableForUpdateFinishedEvent(int callbackPointer);
        /// <summary>
        /// Returns the variable at once; its information is filled in later and reported through
        /// the retrieve-information callbacks.
        /// </summary>
        ISculiVariable RetrieveVariableInformationAsync(string identifier);

        void SetRetrieveVariableInformationException(int callbackPointer);

        void SetPostRetrieveVariableInformation(int callbackPointer);

        /// <summary>
        /// Unlike the other setters, the parameter here is named I, but it is the callback pointer
        /// like the others.
        /// </summary>
        void SetRetrieveVariableInformationEvent(int I);

        /// <summary>
        /// The returned operation reports Status, CurrentSize and TotalSize; TotalSize can be zero
        /// before the size is known.
        /// </summary>
        ISculiAsyncFileOperation DownloadMasterVarxFile(int dongleLevel, String language);

        IMComAsyncVariableIdentifierOperation RetrieveGlobalVariableIdentifiersAsync(int dongleLevel, String language);

        void SetRetrieveGlobalVariableIdentifiersEvent(int callbackPointer);

        void SetGetVariableFileEvent(int callbackPointer);

        void SetVariableWriteExceptionEventListener(int callbackPointer);

        void SetRetrieveIecCheckEvent(int callbackPointer);

        void SetIecCheckDownloadEvent(int callbackPointer);

        ISculiVariable[] GetActiveVariableList();

        /// <summary>
        /// VariableIsDefined and VariableIsNotDefined are separate calls; the shown code does not
        /// show whether one is always the negation of the other.
        /// </summary>
        bool VariableIsDefined(String identifier);

        void RetrieveIecCheckInformationAsync();

        bool VariableIsNotDefined(string identifier);

        void ReleaseVariableUpdateCallback();

        /// <summary>
        /// The interval is an int, presumably milliseconds like VariableUpdateRateMilliseconds;
        /// StopVariableReadForceState ends it.
        /// </summary>
        void StartUpdateForceState(int updateIntervall);

        void StopVariableReadForceState();

        /// <summary>
        /// This changes a module number on the named CAN line; serialNumber identifies the module
        /// when several share currentNumber.
        /// </summary>
        void SetModuleNummber(int canline, string moduleIdentifier, int currentNumber, int newNumber, int serialNumber);

        /// <summary>
        /// Retrieved a snapshot of the system variables from the controller, compresses these and stores them in a single
        /// output file. Progress (from 0 to 100) of this operation can be checked both through the retrieve-snapshot-progress-event or by reading the
        /// returned async operation's Progress property directly.
        /// </summary>
        /// <param name="storeFolderPath">The destination path for the compressed output file.</param>
        /// <param name="isoLanguage">The iso language being used.</param>
        /// <param name="nativeLanguage">The native language being used.</param>
        /// <param name="variableIdentifierList">An optional parameter allowing the retrieval of specific variables only. 
        ///                                      Multiple variables have to be separated by a TAB stop ("\t")</param>
        String RetrieveVariableSnapshot(string storeFolderPath, string isoLanguage, string nativeLanguage, string variableIdentifierList = "");

        /// <summary>
        /// Async version of RetrieveVariableSnapshot.
        /// </summary>
        Task<String> RetrieveVariableSnapshotAsync(string storeFolderPath, string isoLanguage, string nativeLanguage);

        /// <summary>
        /// Manually executes an update. If there are variables pending for update, they have to be read first.
        /// You might use RetrieveVariableProvider.GetActiveVariableList() to receive all Sculi-Variables that are
        /// currently within the update cycle.
        /// </summary>
        void UpdateVariableCache();
    }
}
