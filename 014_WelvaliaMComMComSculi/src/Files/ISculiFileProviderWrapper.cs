using System;
using Welvalia.Sculi;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.MCom.SpsMonitoring.Connection;
using Welvalia.MCom.MComSculi.Impl.Files;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Files
{
    /// <summary>
    /// Provides the SCULI file provider interface.
    /// </summary>
    [Guid("E4412B1F-AC69-49E5-B1EA-08881F11AD47")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiFileProviderWrapper
    {
        /// <summary>
        /// Retrieves a file from the controller and stores it to the local disk. Requires a maximum access level of 4.
        /// </summary>
        /// <param name="FullPathAndFileName">Name of the remote file.</param>
        /// <param name="localFileName">Name of the local file.</param>
        /// <exception cref="System.ApplicationException">Thrown when the reason for the failure cannot specified.</exception>
        ISculiAsyncFileOperation RetrieveFileFromControllerAsync(string FullPathAndFileName, string localFileName);

        /// <param name="Dest">       $Target/    Target/$GROUP</param>
        /// <param name="CallbackPointer">      Optional callback function.</param>
        void CopyDirectory(string cfCard, string DirSource, string Dest, Int32 CallbackPointer);

        /// <summary>
        /// Asynchronously copies a file to the controller. Requires a maximum access level of 4.
        /// </summary>
        /// <param name="localFileName">The local file.</param>
        /// <param name="remoteDirectory">The remote directory.</param>
        ISculiAsyncFileOperation CopyFileToControllerAsync(string localFileName, ISculiFileProviderItem remoteDirectory);
 
        /// <summary>
        /// Retrieves the content of the remote file.
        /// </summary>
        /// <param name="remoteFilePath">Complete path to the remote file.</param>
        /// <returns>The IStream containing the data of the remote file.</returns>
        System.Runtime.InteropServices.ComTypes.IStream RetrieveFileFromControllerSync(String remoteFilePath);

        /// <summary>
        /// The zip flag defaults to false, so plain text is assumed when it is left out.
        /// </summary>
        String RetrieveFileContentFromControllerSync(String remoteFileName, bool isZipFile = false);

        /// <summary>
        /// Failures are reported through the system info error event.
        /// </summary>
        string RetrieveSystemInfoFileContentSync();

        /// <summary>
        /// Starts a background thread that synchronizes the _volumes collection with the mounted media in the controller.
        /// </summary>
        void StartUpdatingVolumes(Int32 updateVolumeIntervalMilliSeconds);

        /// <summary>
        /// Gets the collection of all volumes mounted in the machine.
        /// </summary>
        ISculiFileProviderVolume[] RetrieveVolumesSync();

        /// <summary>
        /// Gets the volume that corresponds to the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        ISculiFileProviderVolume GetVolume(Int32 index);

        /// <summary>
        /// Gets the volumes counted in the machine.
        /// </summary>
        Int32 RetrieveVolumesCountSync();

        /// <summary>
        /// Retrieves all mounted volumes.
        /// </summary>
        void UpdateVolumesSync();

        /// <summary>
        /// Retrieves a file item specified by the given URL or <c>null</c> if the file was not found. 
        /// The file path can either be specified with '/' or '\' path separators. 
        /// If no media is mounted, <c>null</c> is returned.
        /// </summary>
        /// <param name="filePath">Full path of the file to find.</param>
        /// <param name="isDirectory">if set to <see langword="true"/> the specified path is expected to point to a directory. 
        /// Otherwise, the specified path is interpreted as being a path to a file.</param>
        /// <returns>File item for the file. <c>null</c> is returned f the specified file is not located on any mounted media.</returns>
        /// <exception cref="System.ArgumentException">Thrown if parameter 'filePath' is <c>null</c> or empty.</exception>
        ISculiFileProviderItem FindFileItemSync(string filePath, Boolean isDirectory);

        /// <summary>
        /// Method to check if the specified file item exists.
        /// </summary>
        /// <param name="filePath">file path to check</param>
        /// <returns>returns true if the file item exists</returns>
        Boolean FileItemFound(string filePath);

        /// <summary>
        /// Set this before RetrieveFileContent so no content event is missed.
        /// </summary>
        void SetRetrieveFileContenEventListener(int callbackPointer);

        /// <summary>
        /// Registers a native pointer for file handling errors.
        /// </summary>
        void SetFileHandlingExceptionEvent(int callbackPointer);

        void SetRetrieveSystemInfoErrorEvent(int callbackPointer);

        /// <summary>
        /// Removes the system info error listener set above.
        /// </summary>
        void RemoveRetrieveSystemInfoErrorEvent();
        
        /// <summary>
        /// File content for UEC3 controllers, returned synchronously.
        /// </summary>
        String RetrieveFileContentForUec3Sync(String filePath);

        /// <summary>
        /// Uses the dongle level and language to update variables from the varx file.
        /// </summary>
        ISculiAsyncFileOperation UpdateVariablesFromVarxFileAsyncUec3(String dongleLevel, String language);

        /// <summary>
        /// Returns an operation to track; content arrives through the content event.
        /// </summary>
        ISculiAsyncFileOperation RetrieveFileContent(String filePath);

        /// <summary>
        /// Retrieves the file content for the variable groups.
        /// </summary>
        /// <returns><c>null</c> or file content.</returns>
        String RetrieveVariableGroupsFileContentSync();

        /// <summary>
        /// Returns an error object rather than throwing, so check the result.
        /// </summary>
        IMComSculiRunTimeError SetModuleNumber(Int32 canline, String moduleType, Int32 currentNumber, Int32 newNumber, Int32 serialNumber);

        /// <summary>
        /// The error is returned through the out parameter, not thrown.
        /// </summary>
        String RetrieveScottiAsync(String storeFolder, out IMComSculiRunTimeError exception);

        /// <summary>
        /// The error is returned through the out parameter, not thrown.
        /// </summary>
        String[] RetrieveWizardsAsync(String storeFolder, out IMComSculiRunTimeError exception);
    }
}
