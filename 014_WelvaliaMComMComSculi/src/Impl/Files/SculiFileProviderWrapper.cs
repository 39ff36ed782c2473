/*
 * Exposes controller file operations to COM clients. It turns native callback pointers into
 * delegates and runs downloads, uploads, deletes, copies, directory creation and volume queries
 * against the session's file, action, variable and data services, reporting results through
 * SculiAsyncFileOperation objects or the registered error callbacks. Running transfers are kept in
 * AsyncOperationList, keyed by a path, so that progress events, cancellation handlers and
 * completion continuations can find them, and every access to that dictionary is locked because
 * continuations and connection events run on other threads. Most members block on tasks and pass
 * AggregateException to DispatchException, while a self-restarting timer can keep the volume list
 * current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Timers;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.Connection;
using Welvalia.MCom.MComSculi.Connection;
using Welvalia.MCom.MComSculi.Files;
using Welvalia.MCom.MComSculi.Impl.CommunicationSession;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.Sculi;
using Welvalia.MCom.Internal;
using Welvalia.MCom.Webservice;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
  /// <summary>
  /// COM-visible with no generated class interface, so COM clients reach the class only through
  /// ISculiFileProviderWrapper; the fixed Guid keeps its COM identity stable.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  [Guid("C95F95F5-66C2-44E1-AA15-3065E3C1FF91")]
  public class SculiFileProviderWrapper : ISculiFileProviderWrapper
  {
    /// <summary>
    /// Source of the file, action, variable, data and connection services used by every member.
    /// </summary>
    private ICommunicationSession _communicationSession;
    /// <summary>
    /// Built from a native pointer by SetRetrieveFileContenEventListener; stays null until then,
    /// and FinishedFileContentDownload checks for null before calling it.
    /// </summary>
    private RetrieveFileContentEvent _retrieveFileContentEvent;
    /// <summary>
    /// When set, DispatchException reports errors through this delegate instead of throwing.
    /// </summary>
    private FileHandlingExceptionEvent _fileHandlingExceptionEvent;
    /// <summary>
    /// Called by RetrieveSystemInfoFileContentSync when reading the system info fails.
    /// </summary>
    private RetrieveSystemInfoEvent _retrieveSystemInfoErrorEvent;
    /// <summary>
    /// Progress callback for CopyDirectory, built from the first pointer passed and kept for later
    /// calls.
    /// </summary>
    private CopyDirCallBack _CopyDirCallBack;
    /// <summary>
    /// Created once by StartUpdatingVolumes; AutoReset is off, so each update restarts it by hand.
    /// </summary>
    private Timer _volumeTimer;
    /// <summary>
    /// Written through the out parameter of _CopyDirCallBack and checked before each child in
    /// DoInternalCopyDir, which lets the native side stop a directory copy.
    /// </summary>
    private bool _Canceled;
    /// <summary>
    /// Supplies the connection kind (MonoBox or other), the connected state and the variable
    /// provider.
    /// </summary>
    private MComSculiCommunicationSession _sculiCommunicationSessionProvider;
    /// <summary>
    /// Maps IMComFile and IVolume objects to the wrapper items handed out to COM clients.
    /// </summary>
    private PeerRegistry _peerRegistry;
    /// <summary>
    /// Running operations keyed by controller full path; uploads use the local file name and
    /// deletes use the qualified path from the file info. FileOperationEvent matches progress
    /// events against these keys, and unmatched events are ignored.
    /// </summary>
    private readonly Dictionary<string, SculiAsyncFileOperation> AsyncOperationList = new Dictionary<string, SculiAsyncFileOperation>();
    /// <summary>
    /// Set by StartUpdatingVolumes and cleared only when its first, synchronous update fails; while
    /// set, the volume queries answer from the service's current volume list without a new round
    /// trip.
    /// </summary>
    private bool _volumeUpdateIsRunning = false;
    /// <summary>
    /// Set when the connection starts disconnecting and reset at the start of CopyDirectory; both
    /// copy loops stop once it is true.
    /// </summary>
    private bool _Disconnecting = false;

    /// <summary>
    /// The wrapper is bound to one session; the connection-state handler is attached here for the
    /// lifetime of the object.
    /// </summary>
    public SculiFileProviderWrapper(ICommunicationSession communicationSession, MComSculiCommunicationSession sculiCommunicationSessionProvider, PeerRegistry peerRegistry)
    {
      _communicationSession = communicationSession;
      _sculiCommunicationSessionProvider = sculiCommunicationSessionProvider;
      _peerRegistry = peerRegistry;

      _communicationSession.GetConnectionService().ConnectionStateChangedEvent += ConnectionStateChangedEvent;
    }

    /// <summary>
    /// Only the two disconnect states are handled; every other state is ignored.
    /// </summary>
    private void ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs args)
    {
      switch (args.State)
      {
        // Clearing the list drops the entries without changing their statuses, so later progress
        // events and completions find nothing to update.
        case ConnectionState.DisConnected:
          //Alle Downloads abbrechen
          lock (AsyncOperationList) AsyncOperationList.Clear();
          break;
        // Only raises the flag; the directory copy loops check it and stop before their next item.
        case ConnectionState.Disconnecting:
          //Alle laufenden Dowlords abbrechen
          _Disconnecting = true;
          break;
      }

    }

    /// <summary>
    /// Handler to fire a notification when asynchronous operations are finished.
    /// </summary>
    /// <param name="callbackPointer">Adress of handler</param>
    public void SetRetrieveFileContenEventListener(int callbackPointer)
    {
      // Only the first pointer is kept; later calls leave the existing delegate in place, unlike
      // the other setters, which replace it.
      if (_retrieveFileContentEvent == null)
      {
        
        // The int is widened to IntPtr and wrapped as a managed delegate with the
        // RetrieveFileContentEvent signature.
        _retrieveFileContentEvent = (RetrieveFileContentEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RetrieveFileContentEvent));

      }

    }

    public void SetFileHandlingExceptionEvent(int callbackPointer)
    {
      // Replaces any earlier delegate, so the last registered pointer receives the errors from
      // DispatchException.
      _fileHandlingExceptionEvent = (FileHandlingExceptionEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(FileHandlingExceptionEvent));
    }

    public void SetRetrieveSystemInfoErrorEvent(int callbackPointer)
    {
      // Replaces any earlier delegate on each call.
      _retrieveSystemInfoErrorEvent = (RetrieveSystemInfoEvent)Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof(RetrieveSystemInfoEvent));
    }

    public void RemoveRetrieveSystemInfoErrorEvent()
    {
      // After this, the error paths of RetrieveSystemInfoFileContentSync call a null delegate.
      _retrieveSystemInfoErrorEvent = null;
    }

    /// <summary>
    /// Synchron File-Transfer, called by special entities, never by application.
    /// </summary>
    /// <param name="filePath">The full path and file name to the file to be read from the controller</param>
    /// <returns>string containing the file content</returns>
    public string RetrieveFileContentForUec3Sync(string filePath)
    {
      // The operation is registered under its full path so that progress events from the transfer
      // update its sizes and status.
      IFileService fileService = _communicationSession.GetFileService();

      SculiAsyncFileOperation asyncOperation = new SculiAsyncFileOperation();
      asyncOperation.SetFileInfo(filePath);

      var cancellationTokenSource = new System.Threading.CancellationTokenSource();
      // If the token source stored on the operation is cancelled, FileTransferCancelled marks the
      // operation aborted and removes its entry.
      cancellationTokenSource.Token.Register(() => FileTransferCancelled(asyncOperation));
      asyncOperation.CancellationTokenSource = cancellationTokenSource;
      lock (AsyncOperationList) this.AsyncOperationList[asyncOperation.FullPath()] = asyncOperation;

      try
      {
        var task = fileService.RetrieveFileContentAsyncForUec3(filePath, cancellationTokenSource.Token, FileOperationEvent);
        // A faulted task makes Wait throw an AggregateException, so transfer failures end in the
        // catch and yield an empty string.
        task.Wait();
        if (!task.IsFaulted)
        {
          // The downloaded bytes are gzip data; Decompress turns them into text and returns an
          // empty string if they cannot be decompressed.
          var bytes = task.Result.Content.GetBuffer();
          return Decompress(bytes);
        }
      }
      catch (Exception e)
      {
        Welvalia.MCom.Internal.Logger.GetInstance().Warning(this, "RetrieveFileContentForUec3Sync : " + e);
        return "";
      }
      return "";
    }

    public ISculiAsyncFileOperation UpdateVariablesFromVarxFileAsyncUec3(string dongleLevel, string language)
    {
      // No transfer is started: the caller receives an operation that is already terminated,
      // whatever arguments it passes.
      SculiAsyncFileOperation asyncOperation = new SculiAsyncFileOperation();
      asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);

      return asyncOperation;
    }

    public void CopyDirectory(string cfCard, string DirSource, string DirDest, Int32 CallbackPointer)
    {
      // Both stop flags are reset so that an earlier cancel or disconnect does not end this copy
      // at once.
      _Canceled = false;
      _Disconnecting = false;
      // The delegate is built only on the first call; later pointers are ignored.
      if (_CopyDirCallBack == null)
        _CopyDirCallBack = (CopyDirCallBack)Marshal.GetDelegateForFunctionPointer(new IntPtr(CallbackPointer), typeof(CopyDirCallBack));

      CreateDirectory(DirDest);

      IFileService fileService = _communicationSession.GetFileService();
      // The connection kind decides how child listings are read, here and in both recursive
      // helpers.
      MCom.CommunicationLayer.Impl.Connection.ConnectionType ConnectionKind = (MCom.CommunicationLayer.Impl.Connection.ConnectionType)_sculiCommunicationSessionProvider.GetConnectionProvider().ConnectionKind;
      // Blocks until the volume list arrives. Only the first volume whose mount path equals
      // cfCard, ignoring case, is searched.
      var volumes = fileService.RetrieveVolumesAsync().Result;
      foreach (var peer in volumes)
      {
        if (peer.VolumeInfo.MountedOn.QualifiedPath.ToLower().Equals(cfCard.ToLower()))
        {
          IEnumerable<IMComFile> Children;
          if (ConnectionKind == MCom.CommunicationLayer.Impl.Connection.ConnectionType.MonoBox)
            Children = peer.Children().Result;
          else Children = peer.RetrieveChildrenAsync().Result;

          // DirSource is split at backslashes, and DoInternalCopy matches one segment per
          // directory level; for example, "Prog\\Data" first looks for "prog" among the volume's
          // entries, then for "data" inside it.
          string[] Paths = DirSource.Split('\\');
          DoInternalCopy(ConnectionKind, Children, Paths, cfCard, DirSource, DirDest);
          break;
        }
      }
    }

    /// <summary>
    /// Descends one path segment per call: among the children it takes the first directory whose
    /// name equals the first segment, ignoring case, then recurses with the remaining segments or
    /// copies that directory once the last segment has matched. If no entry matches, nothing is
    /// copied and no error is reported.
    /// </summary>
    private void DoInternalCopy(MCom.CommunicationLayer.Impl.Connection.ConnectionType Kind, IEnumerable<IMComFile> Children, IEnumerable<string> Paths, string cfCard, string DirSource, string DirDest)
    {
      foreach (var Item in Children)
      {
        // A disconnect that starts during the walk ends the search before the next entry.
        if (_Disconnecting)
          break;
        if (Item.IsDirectory)
        {
          string path = Item.FileInfo.Result.Path.Name.ToLower();

          if (path.Equals(Paths.First().ToLower()))
          {
            Logger.GetInstance().Info(this, "DoInternalCopy : " + path);
            IEnumerable<IMComFile> subchildren;
            if (Kind == MCom.CommunicationLayer.Impl.Connection.ConnectionType.MonoBox)
              subchildren = Item.Children().Result;
            else subchildren = Item.RetrieveChildrenAsync().Result;
            // More than one segment left means the match is an intermediate folder; with one left,
            // it is the source directory itself and copying starts at Level 0.
            if (Paths.Count() > 1)
              DoInternalCopy(Kind, subchildren, Paths.Skip(1), cfCard, DirSource, DirDest);
            else
              DoInternalCopyDir(Kind, Item, cfCard, DirSource, DirDest, 0);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Copies one controller file into the local folder DirDest, creating that folder first. Any
    /// failure is only logged, so a directory copy carries on with the next item.
    /// </summary>
    private void CopyFile(string DirDest, IMComFile Item)
    {
      try
      {
        System.IO.Directory.CreateDirectory(DirDest);
        string SourceFile = Item.FileInfo.Result.Path.QualifiedPath;
        string Name = Item.FileInfo.Result.Path.Name;
        // Example: DirDest "D:\\Out\\" and name "a.txt" give "D:\\Out\\a.txt"; a trailing
        // backslash is trimmed so the separator is not doubled.
        string DestFile = DirDest.TrimEnd('\\') + "\\" + Name;
        // A controller-side name that contains ".." or a rooted path would resolve outside
        // DirDest; such names are rejected before anything is written.
        if (!IsInsideFolder(DirDest, DestFile))
          throw new IOException("File name " + Name + " leads outside of " + DirDest);
        // This call blocks until the content has been downloaded; writing the local file happens
        // in its continuation.
        RetrieveFileFromControllerAsync(SourceFile, DestFile);
      }
      catch (Exception e)
      {
        Logger.GetInstance().Warning(this, "CopyFile to " + DirDest + " failed due to " + e);
      }
    }

    /// <summary>
    /// Copies every entry of a controller directory to the local tree, recursing into
    /// subdirectories with Level + 1. Errors are caught per child and logged, so one failing entry
    /// does not stop the others.
    /// </summary>
    private void DoInternalCopyDir(MCom.CommunicationLayer.Impl.Connection.ConnectionType Kind, IMComFile mComFile, string cfCard, string DirSource, string DirDest, Int32 Level)
    {
      IEnumerable<IMComFile> Children;
      if (Kind == MCom.CommunicationLayer.Impl.Connection.ConnectionType.MonoBox)
        Children = mComFile.Children().Result;
      else Children = mComFile.RetrieveChildrenAsync().Result;
      var ChildrenArray = Children.ToArray();
      for (int i = 0; i < ChildrenArray.Length; i++)
      {
        try
        {
          var Item = ChildrenArray[i];
          // Checked before each child, so a cancel from the callback or a disconnect takes effect
          // at the next entry, not in the middle of a file.
          if (_Disconnecting || _Canceled)
            return;
          // The local path is the lowercased controller path with the lowercased cfCard +
          // DirSource text replaced by DirDest, everywhere it occurs. Example: with cfCard +
          // DirSource lowercasing to "x:\\src" and DirDest "D:\\Out", the item
          // "X:\\Src\\Sub\\A.txt" maps to "D:\\Out\\sub\\a.txt". The local names therefore come
          // out in lower case.
          string DestDirectoryFile = Item.FileInfo.Result.Path.QualifiedPath.ToLower();
          DestDirectoryFile = DestDirectoryFile.Replace(cfCard.ToLower() + DirSource.ToLower(), DirDest);
          // If the prefix did not match, the controller path stays unchanged and this check
          // rejects it unless it already lies inside DirDest.
          if (!IsInsideFolder(DirDest, DestDirectoryFile))
            throw new IOException("Path " + DestDirectoryFile + " leads outside of " + DirDest);
          if (Item.IsDirectory)
          {
            if (!System.IO.Directory.Exists(DestDirectoryFile))
              System.IO.Directory.CreateDirectory(DestDirectoryFile);

            // Progress goes to the native side only for top-level entries, passing the entry count
            // and the zero-based index; the callback can set _Canceled through the out parameter.
            if (Level == 0)
              _CopyDirCallBack(DestDirectoryFile, ChildrenArray.Length, i, out _Canceled);
            var FileService = _communicationSession.GetFileService();
            var task = FileService.RetrieveFastFileContentAsync(Item.FileInfo.Result.Path, System.Threading.CancellationToken.None, null);
            var asyncOperation = new SculiAsyncFileOperation();
            IMComFile uploadFile = Item;
            // ContinueWith runs whatever the outcome of the first task, and waiting on the
            // continuation means the whole subtree is copied before the next sibling starts.
            task.ContinueWith((t) => DoInternalCopyDir(Kind, Item, cfCard, DirSource, DirDest, Level + 1)).Wait();
            // If the first task faulted, this Wait throws after the subtree has been copied, and
            // the catch below only logs it.
            task.Wait();
          }
          else
          {
            // The file goes into the folder of its mapped path, which CopyFile creates if needed.
            string dest = System.IO.Path.GetDirectoryName(DestDirectoryFile);
            if (Level == 0)
              _CopyDirCallBack(DestDirectoryFile, ChildrenArray.Length, i, out _Canceled);
            CopyFile(dest, Item);
          }
        }
        catch (Exception ex)
        {
          Logger.GetInstance().Warning(this, "DoInternalCopyDir to " + cfCard + DirSource + " failed due to " + ex);
        }
      }
    }

    private void PostUpdateVariablesFromVarxFileAsyncUec3(System.Threading.Tasks.Task<IFileDownloadContent> task, string localFileName, SculiAsyncFileOperation asyncOperation, string dongleLevel, string language)
    {
     
    }

    public ISculiAsyncFileOperation RetrieveFileContent(string filePath)
    {

      // The path is registered before the transfer starts, so the first progress event can already
      // find the operation.
      IFileService fileService = _communicationSession.GetFileService();
      
      var controllerPath = new ControllerPath(filePath);

      SculiAsyncFileOperation asyncOperation = new SculiAsyncFileOperation();
      asyncOperation.SetFileInfo(controllerPath);

      lock (AsyncOperationList) AsyncOperationList[asyncOperation.FullPath()] = asyncOperation;
      var cancellationTokenSource = new System.Threading.CancellationTokenSource();
      asyncOperation.CancellationTokenSource = cancellationTokenSource;

     
      try
      {
        // Controllers that are not Master5 get a normal download, finished in a continuation; the
        // method returns the running operation at once.
        if (!_communicationSession.GetConnectionService().IsMaster5)
        {
          var task = fileService.RetrieveFileContentAsync(controllerPath, cancellationTokenSource.Token, FileOperationEvent);
          // FinishedFileContentDownload decompresses the content, calls the content callback, sets
          // the final status and removes the entry.
          task.ContinueWith((t) => FinishedFileContentDownload(task, asyncOperation));
          return asyncOperation;
        }

        //group.gz 
        if (filePath.Contains("groups.gz"))
        {
          // On Master5 only a path containing "groups.gz" can be served; its content comes back as
          // text from a dedicated call, and every other path ends as an unknown error.
          var task = fileService.RetrieveGroupsFileContentMaster5();

          // Cancelling the operation's token source ends this wait early.
          task.Wait(cancellationTokenSource.Token);
          if (!task.IsFaulted)
          {
            //Write file in the application data folder and make file path from this available
            string tempDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Welvalia\\MCOM");
            if (!Directory.Exists(tempDir))
            {
              Directory.CreateDirectory(tempDir);
            }
            // An empty result counts as a failure, and no file is written.
            if (task.Result.Length > 0)
            {
              string fullfilename = Path.Combine(tempDir, "groups.xml");
              // Each call overwrites the same groups.xml file.
              File.WriteAllText(fullfilename, task.Result);
              var downloadPath = new ControllerPath(fullfilename);
              // The operation now points at the local file instead of the controller path, so the
              // caller reads the result from disk.
              asyncOperation.SetFileInfo(downloadPath);

              asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);
            }
            else asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
          }
        }
        else asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
      }
      catch(AggregateException e)
      {
        // A failed Wait lands here; the operation is returned with an error status instead of
        // throwing.
        Logger.GetInstance().Warning(this, "RetrieveFileContent : " + e);
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        return asyncOperation;
      }
      
      return asyncOperation;
    }

    public string RetrieveVariableGroupsFileContentSync()
    {
      // The token source is local and never cancelled, so the wait below ends only when the task
      // completes.
      var cancellationTokenSource = new System.Threading.CancellationTokenSource();

      try
      {
        // Refreshes variable and group information on the controller side and returns the text the
        // task produces; an empty string means failure.
        var task = _communicationSession.GetVariableService().UpdateVariableAndGroupsInformation();
        task.Wait(cancellationTokenSource.Token);
        if (!task.IsFaulted)
        {
          return task.Result;
        }
      }
      catch (AggregateException e)
      {
        Logger.GetInstance().Warning(this, "RetrieveFileContentSync : " + e);
        return "";
      }
      return "";
    }

    /// <summary>
    /// Runs as the continuation of a non-Master5 RetrieveFileContent download. The callback always
    /// receives 100 as its second argument, with the content on success or an empty string and an
    /// error object on failure.
    /// </summary>
    private void FinishedFileContentDownload(System.Threading.Tasks.Task<IFileDownloadContent> task, SculiAsyncFileOperation asyncOperation)
    {
      try
      {
        if (!task.IsFaulted)
        {
          // The content is gzip data; Decompress returns an empty string if it cannot be read, and
          // that still counts as a success here.
          byte[] bytes = task.Result.Content.GetBuffer();
          string content = Decompress(bytes);
          if (_retrieveFileContentEvent != null)
            _retrieveFileContentEvent(content, 100, null);
          asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);
        }
        else
        {
          // The content callback is skipped when SetRetrieveFileContenEventListener has not been
          // called.
          MComException err = task.Exception.InnerException as MComException;
          if (_retrieveFileContentEvent != null)
            _retrieveFileContentEvent("", 100, ToRunTimeError(err));
          asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        }
      }
      catch (AggregateException e)
      {
        MComException err = e.InnerException as MComException;
        if (_retrieveFileContentEvent != null)
          _retrieveFileContentEvent("", 100, ToRunTimeError(err));
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
      }

      // The entry is removed after the final status is set, so progress events arriving later no
      // longer find it.
      lock (AsyncOperationList)
      if (AsyncOperationList.ContainsKey(asyncOperation.FullPath()))
      {
        AsyncOperationList.Remove(asyncOperation.FullPath());
      }
    }

    /// <summary>
    /// Despite its name this blocks until the file metadata and, if needed, the whole content have
    /// been fetched; only writing the local file runs in a continuation. A cache hit copies the
    /// file locally without any transfer.
    /// </summary>
    public ISculiAsyncFileOperation RetrieveFileFromControllerAsync(
      string FullPathAndFileName, string localFilePath)
    {
      
      IFileService fileService = _communicationSession.GetFileService();
      SculiAsyncFileOperation asyncOperation = null;
      
      ControllerPath downloadPath = new ControllerPath(FullPathAndFileName);

      
      asyncOperation = new SculiAsyncFileOperation();
      asyncOperation.SetFileInfo(downloadPath);

      var cancellationTokenSource = new System.Threading.CancellationTokenSource();
      asyncOperation.CancellationTokenSource = cancellationTokenSource;

      Task <Welvalia.MCom.SpsMonitoring.Files.IMComFile> fileTask = null;
      try
      {
        // Fetches the controller's file object; its size and CRC are what the cache lookup is
        // based on.
        fileTask = fileService.GetMComFile(downloadPath, false);
        
        fileTask.Wait();
        var file = fileTask.Result;
        
        // A reported size of zero can be stale, so the content is invalidated and the file info
        // read again before the cache lookup.
        if (file.FileSize == 0)
        {
          file.InvalidateContent();
          var taskData = file.FileInfo;
          taskData.Wait();
        }

      }
      catch (Exception e)
      {
        // Failure here is only logged; the file object is needed again below, and a failed or
        // missing lookup then ends in the catch with an unknown error.
        MCom.Internal.Logger.GetInstance().Warning(this, "Could not get filesize for download file=" + e);
      }

      // Registered after the metadata step; cancelling the operation's token source marks it
      // aborted and removes its entry.
      cancellationTokenSource.Token.Register(() => FileTransferCancelled(asyncOperation));

      Task<IFileDownloadContent> task = null;
      
      try
      {
        // look for file in cache
        var sculiFileCacheIntf = new SculiCacheFile(fileTask.Result);

        if (sculiFileCacheIntf.IsCachedItem()) //file was found in our cache
        {
          if (sculiFileCacheIntf.CopyFromCache(localFilePath))
            asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);
          else
            throw new ESculiCacheFileException("Cached file found but copy failed for " + localFilePath + " with CRC32=" + sculiFileCacheIntf.CachedFileName(), new Exception());
        }
        else                                // if not found in cache, then retrieve it from the device first
        {
              // Only real downloads are registered, so progress events can update sizes and status
              // while the content is transferred.
              lock (AsyncOperationList)
              AsyncOperationList[asyncOperation.FullPath()] = asyncOperation;               
              task = fileService.RetrieveFileContentAsync(downloadPath, cancellationTokenSource.Token, FileOperationEvent);
              // A faulted download makes Wait throw, so the continuation is attached only to
              // completed downloads and failures go to the catch.
              task.Wait();
              
              // isZipped is false here, so FinishedFileDownload writes the raw bytes and deletes
              // no temporary file; it also adds the result to the cache.
              task.ContinueWith((t) => FinishedFileDownload(task, asyncOperation, localFilePath, downloadPath, false, sculiFileCacheIntf));

        }
        return asyncOperation;
      }
      catch
      {
        lock (AsyncOperationList)
        if (AsyncOperationList.ContainsKey(asyncOperation.FullPath()))
        {
          AsyncOperationList.Remove(asyncOperation.FullPath());
        }

        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        return asyncOperation;
      }
    }

    /// <summary>
    /// Writes downloaded content to localFileName, creating missing folders. When isZipped is true
    /// it first deletes the controller-side temporary file and decompresses the data. On success
    /// the file gets the controller's change time and is added to the cache. The status is always
    /// set and the entry removed.
    /// </summary>
    private void FinishedFileDownload(System.Threading.Tasks.Task<IFileDownloadContent> task, SculiAsyncFileOperation asyncOperation, 
      string localFileName, ControllerPath downloadPath, bool isZipped, ISculiCacheFile sculiFileCacheIntf)
    {
      try
      {
        // remove temporary file, if file has been zipped
        try
        {
          // A failure while deleting the temporary file is logged and does not stop the local
          // write.
          if (isZipped)
          {
            var fileService = _communicationSession.GetFileService();
            var taskData = fileService.DeleteFileAsync(downloadPath, false);
            taskData.Wait();
          }
            
        }
        catch (Exception e)
        {
          Logger.GetInstance().Warning(this, "Could not remove tempfile after File-Download=" + e);
        }

        if (!task.IsFaulted)
        {
          // GetFilePath keeps the trailing separator: "D:\\Out\\a.txt" gives "D:\\Out\\". A name
          // without a backslash throws, and the outer catch marks the operation failed.
          var path = GetFilePath(localFileName);
          if (!Directory.Exists(path))
          {
            var dirInfo = new DirectoryInfo(path);
            CreateLocalDirectory(dirInfo);
          }
          // FileMode.Create truncates an existing local file.
          var resultFileStream = new System.IO.FileStream(localFileName, FileMode.Create);
          System.IO.MemoryStream data;
          if (isZipped)
          {
            var bytes = task.Result.Content.GetBuffer();
            var text = Decompress(bytes);
            // The decompressed text is re-encoded as ASCII, so any non-ASCII character is written
            // as '?'.
            data = new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(text));
          }
          else data = task.Result.Content;

          // Copying starts at the beginning, whatever position the content stream was left at.
          data.Position = 0;
          data.CopyTo(resultFileStream);
          resultFileStream.Close();

          // The local copy keeps the controller's change time instead of the time of download.
          File.SetLastWriteTimeUtc(localFileName, task.Result.FileChangeTime);

          // Called after the file is complete, so the cache receives the full content.
          if (sculiFileCacheIntf!=null)  sculiFileCacheIntf.CopyToCache(localFileName);   // add the file to cached files!


          asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);
        }
        else
        {
          Logger.GetInstance().Warning(this, "Filedownload for " + localFileName + " failed due to " + task.Exception);
          asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        }
      }
      catch (Exception e)
      {
        Logger.GetInstance().Warning(this,"Filedownload for " + localFileName + " failed due to " + e);
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
      }
      lock (AsyncOperationList)
      if (AsyncOperationList.ContainsKey(asyncOperation.FullPath()))
      {
        AsyncOperationList.Remove(asyncOperation.FullPath());
      }

    }

    public ISculiAsyncFileOperation CopyFileToControllerAsync(
      string localFileName,
      ISculiFileProviderItem remoteDirectory)
    {
      
      IFileService fileService = _communicationSession.GetFileService();

      SculiAsyncFileOperation asyncOperation = null;

      // Any exception other than AggregateException, such as the plain Exception from GetFileName
      // for a local name without a backslash, is not caught here.
      try
      {
        // The target is the directory's FullPath, then its Name, then the local file name.
        // Example: FullPath "C:\\Prog\\", Name "Data" and local "D:\\x\\a.txt" give
        // "C:\\Prog\\Data\\a.txt".
        var remotePath = new ControllerPath(remoteDirectory.FullPath.TrimEnd('\\') +  "\\" + remoteDirectory.Name + "\\" + GetFileName(localFileName));

        Task<Welvalia.MCom.SpsMonitoring.Files.IMComFile> mcomFileTask = fileService.GetMComFile(remotePath, false);
        mcomFileTask.Wait();

        Welvalia.MCom.SpsMonitoring.Files.IMComFile uploadFile = mcomFileTask.Result;
        // The target's cached content is invalidated before uploading, so later reads fetch the
        // new data.
        uploadFile.InvalidateContent();

          var controllerPath = new ControllerPath(remoteDirectory.FullPath.TrimEnd('\\')
                                                  + "\\"
                                                  + remoteDirectory.Name
                                                  + "\\"
                                                  + GetFileName(localFileName));

          var localPath = new ControllerPath(localFileName);

          asyncOperation = new SculiAsyncFileOperation();
          asyncOperation.SetFileInfo(controllerPath);

          // Uploads are keyed by the local file name, which PostFileUpload uses to remove the
          // entry again.
          lock (AsyncOperationList) AsyncOperationList[localFileName] = asyncOperation;

          var cancellationTokenSource = new System.Threading.CancellationTokenSource();
          asyncOperation.CancellationTokenSource = cancellationTokenSource;

          cancellationTokenSource.Token.Register(() => FileTransferCancelled(asyncOperation));

          // The force variant of the send is used; the method returns as soon as the transfer has
          // started.
          var task = fileService.SendFileForceAsync(
            localPath,
            controllerPath,
            cancellationTokenSource.Token,
            FileOperationEvent);

          task.ContinueWith((t) => PostFileUpload(task, localFileName, asyncOperation, uploadFile));
      }
      catch (AggregateException exception)
      {
        // When no exception callback is registered, DispatchException hands the exception to
        // DispatchSculiMessage, and the lines below may not run; if the failure came before the
        // operation was created, null is returned.
        DispatchException(exception, "Could not copy file to controller.");
        if (asyncOperation != null)
        {
          asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
          return asyncOperation;
        }
      }
      return asyncOperation;
    }

    public IStream RetrieveFileFromControllerSync(
      string remoteFilePath)
    {
      
      IFileService fileService = _communicationSession.GetFileService();
     
      try
      {
        var cancellationTokenSource = new System.Threading.CancellationTokenSource();
        var controllerPath = new ControllerPath(remoteFilePath);

        // Blocks until the whole file is in memory; no progress callback is passed.
        var task = fileService.RetrieveFileContentAsync(controllerPath, cancellationTokenSource.Token, null);
        task.Wait();
        var content = task.Result.Content;
        SculiStream fileSculiStream = new SculiStream();
        // Only Length bytes are copied, so unused capacity in the memory buffer does not reach the
        // COM stream.
        fileSculiStream.Write(content.GetBuffer(), 0, (int)content.Length);
          
        return fileSculiStream;
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not download file from Controller");
        return null;
      }
    }

    public String RetrieveFileContentFromControllerSync(string remoteFilePath, bool isZipFile = false)
    {
      IFileService fileService = _communicationSession.GetFileService();

      try
      {
        var controllerPath = new ControllerPath(remoteFilePath);
        // A missing file gives an empty string without an error callback; only a failing existence
        // check or download is dispatched.
        var taskExists = fileService.RetrieveFileExistsAsync(controllerPath);
        taskExists.Wait();
        if (taskExists.Result == true)
        {
          var cancellationTokenSource = new System.Threading.CancellationTokenSource();
          var task = fileService.RetrieveFileContentAsync(controllerPath, cancellationTokenSource.Token, null);
          task.Wait();
          if (isZipFile == true)
          {
            // With isZipFile set, the content is read as gzip and decompressed; Decompress returns
            // an empty string when that fails.
            return Decompress(task.Result.Content.GetBuffer());
          }
          // Decodes exactly Length bytes as ASCII, so bytes above 127 become '?'.
          return System.Text.Encoding.ASCII.GetString(task.Result.Content.GetBuffer(), 0, (int)task.Result.Content.Length);
        }
        return "";
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not download file content from Controller");
        return "";
      }
    }

    public String RetrieveSystemInfoFileContentSync()
    {
      IActionService actionService = _communicationSession.GetActionService();

      try
      {
        // The result is the system info text; any failure returns an empty string after reporting
        // through the system info error delegate.
        Task<String> task = actionService.RetrieveSystemInfoAsync();
        task.Wait();
        if (!task.IsFaulted)
        {
          return task.Result;
        }
        else
        {
          if ((task.Exception != null) && (task.Exception.InnerException.InnerException != null))
          {
            var err = task.Exception.InnerException as MComException;
            _retrieveSystemInfoErrorEvent(new MComSculiRunTimeError(err.RuntimeError));
          }
          else 
          {
            _retrieveSystemInfoErrorEvent(new MComSculiRunTimeError(new MCom.CommunicationLayer.MComRuntimeError(CommunicationLayer.Util.CommunicationError.ErrorProcessingCommand)));
          }

          return "";
        }
      }
      catch (AggregateException exception)
      {
        // An inner MComException becomes the reported error; any other inner exception is reported
        // as a generic processing error by ToRunTimeError.
        if (exception.InnerException != null)
        {
          var err = exception.InnerException as MComException;
          _retrieveSystemInfoErrorEvent(ToRunTimeError(err));
        }
        else
        {
          DispatchException(exception, "RetrieveSystemInfoFileContentSync");
        }
        return "";
      }
    }

    public IMComSculiRunTimeError SetModuleNumber(int canline, string moduleType, int currentNumber, int newNumber, int serialNumber)
    {
      IActionService actionService = _communicationSession.GetActionService();

      try
      {
        // The work is done by the variable provider; null means success, and an error object is
        // returned instead of thrown.
        _sculiCommunicationSessionProvider.GetVariableProvider().SetModuleNummber(canline, moduleType, currentNumber, newNumber, serialNumber);
        return null;
      }
      catch (AggregateException exception)
      {
        MCom.MComException e = exception.InnerException as MComException;
        if (e != null)
        {
          return new MComSculiRunTimeError(e.RuntimeError);
        }
        // Without an inner MComException, a generic error carrying a fixed message and the caught
        // exception is returned.
        return new MComSculiRunTimeError(
          new CommunicationLayer.MComRuntimeError(new CommunicationLayer.Util.MComError("", "", 0, "Could not set module number", "", ""), exception));
      }
    }

    public ISculiFileProviderItem FindFileItemSync(string filePath, bool isDirectory)
    {
      // Generic controllers have no file system view, so every lookup returns null.
      if (_communicationSession.GetCommunicationService().ControllerType == ControllerType.Generic)
      {
        return null;
      }

      Welvalia.MCom.Internal.Logger.GetInstance().Info(this, "FindFile: " + filePath);

      IFileService fileService = _communicationSession.GetFileService();

      IEnumerable<IVolume> volumes = fileService.GetVolumes();

       // First pass: compares the qualified path, ignoring case, with the direct children of each
       // volume root only; deeper paths fall through to the lookup below. This scan sits outside
       // the try, so a failing child listing reaches the caller.
       foreach (IVolume volume in volumes)
        {
          var childrenTask = volume.RetrieveChildrenAsync();
          IEnumerable<Welvalia.MCom.SpsMonitoring.Files.IMComFile> content = childrenTask.Result;
          foreach (var file in content)
          {
            var fileInfoTask = file.FileInfo;
            fileInfoTask.Wait();
            if (fileInfoTask.Result.Path.QualifiedPath.ToUpper().Equals(filePath.ToUpper()))
            {
              return _peerRegistry.GetFileItemWrapper(file, this);
            }
          }
        }

      try
      {
        var path = new ControllerPath(filePath);
        // Second pass asks the controller whether the path exists and fetches its file object with
        // the given directory flag.
        bool isFound = fileService.RetrieveFileExists(path);
        if (isFound)
        {
          var fileTask = fileService.GetMComFile(path, isDirectory);
          fileTask.Wait();
          if (fileTask.IsFaulted)
          {
            return null;
          }

          var file = fileTask.Result;
          // An item without a parent lies directly in a volume root; the volume is refreshed first
          // so the item is part of its listing.
          if (file.ParentFile == null)
          {
            var updateTask = file.Volume.UpdateAsync();
            updateTask.Wait();
            if (updateTask.IsFaulted)
            {
              return null;
            }
          }

          // The file info must be readable before a wrapper is handed out; any failure on this
          // path returns null.
          var fileInfo = file.FileInfo;
          fileInfo.Wait();
          if (fileInfo.IsFaulted)
          {
            return null;
          }
          return _peerRegistry.GetFileItemWrapper(file, this);
        }
        else
        {
          return null;
        }

      }
      catch (AggregateException exception)
      {
        Welvalia.MCom.Internal.Logger.GetInstance().Warning(this, exception.Message + "; " + String.Format("Could not find {0} file on controller.", filePath));
        return null;
      }
    }

    public bool FileItemFound(string filePath)
    {
      IFileService fileService = _communicationSession.GetFileService();

      try
      {
        var path = new ControllerPath(filePath);
        // Only an existence check; no file object or wrapper is created.
        bool isFound = fileService.RetrieveFileExists(path);
        return isFound;
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not find file on controller.");
        return false;
      }
    }

    /// <summary>
    /// Starts a chain of tasks (read file info, remove the file, finish the operation) and returns
    /// the operation at once; the final status is set later by PostRemoveFile.
    /// </summary>
    internal ISculiAsyncFileOperation Delete(IMComFile mComFile)
    {
      SculiAsyncFileOperation asyncOperation = new SculiAsyncFileOperation();

      try
      {
        var readInfoTask = mComFile.FileInfo;
        // PostDeleteFile reads the file info as a third element after the two objects passed here.
        AsyncThen.Then(readInfoTask, PostDeleteFile, new object[] { mComFile, asyncOperation});
        return asyncOperation;
      }
      catch (AggregateException exception)
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        DispatchException(exception, "Error could not delete file.");
        return asyncOperation;
      }
    }

    internal Task<int> PostDeleteFile(object[] parameters)
    {
      IMComFile mComFile = (IMComFile)parameters[0];
      SculiAsyncFileOperation asyncOperation = (SculiAsyncFileOperation)parameters[1];
      MCom.CommunicationLayer.Impl.Files.MComFileInfo fileInfo = (MCom.CommunicationLayer.Impl.Files.MComFileInfo)parameters[2];

      asyncOperation.SetFileInfo(fileInfo.Path);

      // Keyed by the qualified path from the file info, which FinishedFileDelete later removes
      // through the operation's FullPath.
      lock (AsyncOperationList) AsyncOperationList[fileInfo.Path.QualifiedPath] = asyncOperation;

      try
      {
        // Items in a volume root are removed through the volume, nested items through their parent
        // directory.
        if (mComFile.ParentFile == null)
        {
          var removeTask = mComFile.Volume.RemoveFileAsync(mComFile.FileInfo.Result.Path);
          return AsyncThen.Then(removeTask, PostRemoveFile, new object[] { asyncOperation, mComFile });
        }
        else
        {
          var removeTask = mComFile.ParentFile.RemoveFileAsync(mComFile.FileInfo.Result.Path);
          return AsyncThen.Then(removeTask, PostRemoveFile, new object[] { asyncOperation, mComFile });
        }
      }
      catch (AggregateException exception)
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        DispatchException(exception, "Error could not delete file.");
      }

      // Reached only after a caught failure: a faulted task with FileNotFound lets the rest of the
      // chain see that the delete failed.
      TaskCompletionSource<Int32> completionSource = new TaskCompletionSource<Int32>();
      completionSource.SetException(new MComException(new MCom.CommunicationLayer.MComRuntimeError(CommunicationLayer.Util.CommunicationError.FileNotFound)));
      return completionSource.Task;
    }

    /// <summary>
    /// Last step of the delete chain: marks the operation terminated, removes its entry and
    /// invalidates the file so the next listing is read again.
    /// </summary>
    internal Task<int> PostRemoveFile(object[] parameters)
    {
      SculiAsyncFileOperation asyncOperation = (SculiAsyncFileOperation)parameters[0];
      IMComFile mComFile = (IMComFile)parameters[1];

      var completionSource = new TaskCompletionSource<Int32>();

      try
      {
        FinishedFileDelete(asyncOperation);
        mComFile.InvalidateContent();
        completionSource.SetResult(0);
      }
      catch (AggregateException exception)
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        DispatchException(exception, "Error could not delete file.");
      }

      return completionSource.Task;
    }

    internal ISculiFileProviderDirectory CreateDirectoryAsync(IVolume volume, string fileName)
    {
      // The name is appended directly to the mount path, and all spaces are removed from the whole
      // result; for example, mount path M and "New Dir" become M + "NewDir". The call is
      // synchronous despite its name.
      string dirPath = volume.VolumeInfo.MountedOn.QualifiedPath + fileName;
      dirPath = dirPath.Replace(" ", "");
      return CreateDirectory(dirPath);
    }

    internal ISculiFileProviderDirectory CreateDirectoryAsync(IMComFile parent, string fileName)
    {
      try
      {
        var readInfoTask = parent.FileInfo;
        readInfoTask.Wait();

        var path = new ControllerPath(readInfoTask.Result.Path);

        // The name joins the parent's path with a backslash, and all spaces are then removed, so
        // "My Dir" becomes "MyDir".
        var dirPath = path.QualifiedPath + "\\" + fileName;
        dirPath = dirPath.Replace(" ", "");

        return CreateDirectory(dirPath);
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Error, could not create directory.");
        return null;
      }
    }

    /// <summary>
    /// Creates a controller directory and returns its wrapper, or null on failure when
    /// DispatchException does not throw.
    /// </summary>
    private ISculiFileProviderDirectory CreateDirectory(string filePath)
    {
      try
      {
        IFileService fileService = _communicationSession.GetFileService();

        var path = new ControllerPath(filePath);
        var fileTask = fileService.GetMComFile(path, true);
        fileTask.Wait();

        IMComFile parent;
        IMComFile file;
        // A path with folders is created through its parent directory; a path without folders lies
        // in a volume root and is created through the volume.
        if (path.Folders != null)
        {
          parent = fileTask.Result.ParentFile;
          var createTask = parent.CreateDirectoryAsync(path);
          createTask.Wait();
          file = createTask.Result;
        }
        else
        {
          parent = fileTask.Result;
          var createTask = parent.Volume.CreateDirectoryAsync(path);
          createTask.Wait();
          file = createTask.Result;
        }

        return (ISculiFileProviderDirectory)_peerRegistry.GetFileItemWrapper(file, this);
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Error, could not create directory.");
        return null;
      }
    }

    internal ISculiFileProviderFile CreateFileSync(string filePath)
    {
      IFileService fileService = _communicationSession.GetFileService();
      // Spaces are removed from the whole path, as for directories.
      var path = new ControllerPath(filePath.Replace(" ", ""));

      try
      {
        var fileTask = fileService.GetMComFile(path, false);
        fileTask.Wait();

        // The file object is fetched before the file is created, and the wrapper returned is built
        // from that object.
        var file = fileTask.Result;

        var fileInfoTask = fileService.CreateFileAsync(path);
        fileInfoTask.Wait();

        return (ISculiFileProviderFile)_peerRegistry.GetFileItemWrapper(file, this);
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Error could not create file " + filePath + ".");
        return null;
      }
    }

    internal String Name(IMComFile mcomFile)
    {
      try
      {
        var readInfoTask = mcomFile.FileInfo;
        readInfoTask.Wait();
        return readInfoTask.Result.Path.Name;
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Error could not create file ");
        return "";
      }
    }

    internal String FullPath(Welvalia.MCom.SpsMonitoring.Files.IMComFile mcomFile)
    {
      try
      {
        var infoTask = mcomFile.FileInfo;
        infoTask.Wait();

        // The result is the volume, a colon and the folders, ending in a backslash, without the
        // item's own name. Example: volume "C" and folders ["Prog","Data"] give
        // "C:\\Prog\\Data\\"; with no folders the result is "C:\\".
        string volume = infoTask.Result.Path.Volume;
        string[] subpath = infoTask.Result.Path.Folders;
        string result = volume + ":";
        if (subpath != null)
        {
          result = subpath.Aggregate(result, (current, s) => current + ("\\" + s));
        }

        return result + "\\";
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Error could not read the file path from Controller.");
        return "";
      }
    }

    /// <summary>
    /// Copies a file within the controller and blocks until the copy is done. It returns an
    /// operation on success and null when the target cannot be read or the copy fails.
    /// </summary>
    internal ISculiAsyncFileOperation CopyTo(string sourceFilePath, Welvalia.MCom.SpsMonitoring.Files.IMComFile targetItem, bool isSourceDirectory)
    {

      IFileService fileService = _communicationSession.GetFileService();

      var source = new ControllerPath(sourceFilePath);

      ControllerPath subPath = null;
      Task<IMComFileInfo> readInfo = null;

      ControllerPath target = null;

      try
      {
        readInfo = targetItem.FileInfo;
        readInfo.Wait();

        subPath = readInfo.Result.Path;

        // For a directory target, everything after the first colon of the source path is appended
        // to the target path; a source without a colon is appended whole, since IndexOf gives -1.
        if (readInfo.Result.IsDirectory)
        {
          target = new ControllerPath(subPath.QualifiedPath + "\\" + sourceFilePath.Substring(sourceFilePath.IndexOf(":") + 1));
        }
        else target = subPath;

      }
      catch (AggregateException exception)
      {
        DispatchException(exception, isSourceDirectory ? "Unknown source directory." : "Unknown source file.");
      }

      try
      {
        // If the target's info could not be read, no copy is attempted and null is returned.
        if (readInfo != null && !readInfo.IsFaulted)
        {
          SculiAsyncFileOperation asyncOperation = new SculiAsyncFileOperation();
          asyncOperation.SetFileInfo(source);

          var task = fileService.CopyFileAsync(source, target);
          task.Wait();
          return asyncOperation;
        }
      }
      catch (AggregateException exception)
      {
        lock (AsyncOperationList) AsyncOperationList.Remove(source.QualifiedPath);
        if (!isSourceDirectory)
        {
          DispatchException(exception, "Error could not copy file " + source.QualifiedPath + ".");
        }
        else
        {
          DispatchException(exception, "Error could not copy file.");
        }
      }

      return null;
    }

    internal void RenameFile(IMComFile mComFile, string name)
    {
      try
      {
        var readInfoTask = mComFile.FileInfo;
        readInfoTask.Wait();
        // The new path keeps the folders and changes only the name.
        var path = new ControllerPath(readInfoTask.Result.Path);
        path.Name = name;

        // Items in a volume root are renamed through the volume; nested items through their parent
        // directory.
        if (readInfoTask.Result.Path.Folders != null)
        {
          Logger.GetInstance().Info(this, "Start renaming file from " + readInfoTask.Result.Path.QualifiedPath + " to " + path.QualifiedPath);
          var task = mComFile.ParentFile.RenameAsync(readInfoTask.Result.Path, path);
          task.Wait();
        }
        else
        {
          Logger.GetInstance().Info(this, "Start renaming file from " + readInfoTask.Result.Path.QualifiedPath + " to " + path.QualifiedPath);
          var task = mComFile.Volume.RenameAsync(readInfoTask.Result.Path, path);
          task.Wait();
        }
        _peerRegistry.GetFileItemWrapper(mComFile, this);
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Error, could not rename file on controller.");
      }

    }

    internal ulong GetFileSize(Welvalia.MCom.SpsMonitoring.Files.IMComFile mconFile)
    {
      try
      {
        var readInfoTask = mconFile.FileInfo;
        readInfoTask.Wait();
        // Returns 0 when the size cannot be read, the same value as an empty file.
        return readInfoTask.Result.Size;
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Error could read file size from controller.");
      }

      return 0;
    }

    internal IEnumerable<Welvalia.MCom.SpsMonitoring.Files.IMComFile> GetChildrenMComFiles(Welvalia.MCom.SpsMonitoring.Files.IMComFile mcomFile)
    {
      // Has no catch, so a failed listing reaches the caller as an AggregateException.
      var childrenTask = mcomFile.RetrieveChildrenAsync();
      childrenTask.Wait();

      return childrenTask.Result;
    }

    internal ISculiFileProviderItem MComFile(Welvalia.MCom.SpsMonitoring.Files.IMComFile mcomFile, int index)
    {
      try
      {
        var kind = (MCom.CommunicationLayer.Impl.Connection.ConnectionType)_sculiCommunicationSessionProvider.GetConnectionProvider().ConnectionKind;
        Task<IEnumerable<IMComFile>> childrenTask = null;
        if (kind == MCom.CommunicationLayer.Impl.Connection.ConnectionType.MonoBox)
        {
          childrenTask = mcomFile.Children();
        }
        else
        {
          childrenTask = mcomFile.RetrieveChildrenAsync();
        }
        childrenTask.Wait();
        // index is zero-based into the child list; a value outside the list throws
        // ArgumentOutOfRangeException, which is not caught here.
        return _peerRegistry.GetFileItemWrapper(childrenTask.Result.ToList()[index], this);
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not find ISculiFileProviderItem with index = " + index);
      }
      return null;
    }

    internal ISculiFileProviderItem MComFile2(Welvalia.MCom.SpsMonitoring.Files.IMComFile mcomFile, int index)
    {
      try
      {
        // Always uses Children(), whatever the connection kind.
        var childList = mcomFile.Children().Result.ToList();
        return _peerRegistry.GetFileItemWrapper(childList[index], this);
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not find ISculiFileProviderItem with index = " + index);
      }
      return null;
    }

    internal UInt32 FileCrc32(IMComFile mcomFile)
    {
      try
      {
        // Returns 0 when reading the CRC fails with an AggregateException.
        return mcomFile.FileCrc32;
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not read crc32 from Controller");
      }
      return 0;
    }

    internal IStream GetStream(Welvalia.MCom.SpsMonitoring.Files.IMComFile mcomFile)
    {
      Task<IMComFileInfo> readInfo = null;
      try
      {
        readInfo = mcomFile.FileInfo;
        readInfo.Wait();

        // Resolves the item's qualified path, then downloads it synchronously into a COM stream.
        return RetrieveFileFromControllerSync(readInfo.Result.Path.QualifiedPath);
      }
      catch (AggregateException exception)
      {
        if (readInfo != null)
        {
          DispatchException(exception, "Could not read file content for " + readInfo.Result.Path.QualifiedPath + " from Controller.");
        }
        else
        {
          DispatchException(exception, "Could not read file content from Controller.");
        }

      }
      return null;
    }

    public void StartUpdatingVolumes(int updateVolumeIntervalMilliSeconds)
    {
      // The flag is set on every call, but the timer is created only once, so a later interval
      // argument has no effect.
      _volumeUpdateIsRunning = true;
      //Timer startet sich selber neu
      if (_volumeTimer == null)
      {
        
        _volumeTimer = new Timer();
        _volumeTimer.Elapsed += OnVolumeTimerTimeout;
        // With AutoReset off, the timer fires once per Start; each update restarts it after
        // finishing, so two updates never overlap.
        _volumeTimer.AutoReset = false;
        _volumeTimer.Interval = updateVolumeIntervalMilliSeconds;
        //fuer die beiden nur synchron aufrufen
        DoUpdateVolume(false);
        _volumeTimer.Start();
      }
    }

    private void OnVolumeTimerTimeout(object sender, ElapsedEventArgs e)
    {
      // While disconnected no update runs and the timer is restarted to try again later.
      if (_sculiCommunicationSessionProvider.GetConnectionProvider().Connected)
        DoUpdateVolume(true);
      else
        _volumeTimer.Start();
      
    }

    /// <summary>
    /// Stops the timer first, so no new tick starts while this update is running.
    /// </summary>
    private void DoUpdateVolume(bool doAsynchrone)
    {
      _volumeTimer.Stop();
      IFileService fileService = _communicationSession.GetFileService();
      try
      {
        
        var task = fileService.RetrieveVolumesAsync();

        // In timer ticks, the list is fetched without blocking, and the continuation refreshes the
        // wrappers and restarts the timer whether or not the fetch succeeded.
        if (doAsynchrone)
        {
          task.ContinueWith((t) =>
          {
            if (!task.IsFaulted)
            {
              var volumes = fileService.GetVolumes().ToList();
              // ToArray forces a wrapper to be built for every volume; the array itself is
              // discarded.
              volumes.Select(volume => _peerRegistry.GetVolumeWrapper(volume, this)).ToArray();
            }
            else
            {
              Internal.Logger.GetInstance().Warning(this,"Updating volumes failed: " + task.Exception);
            }
            _volumeTimer.Start();
          });
        }
        else
        {
          task.Wait();
          _volumeTimer.Start();
        }
      }
      catch (AggregateException e)
      {
        Internal.Logger.GetInstance().Warning(this,"Updating volumes failed: " + e);

        // A failed first, synchronous update clears the flag, so the volume queries go back to
        // fetching from the controller themselves.
        if (!doAsynchrone)
        {
          _volumeUpdateIsRunning = false;
        }
        else
        {
          _volumeTimer.Start();
        }
      }
    }

    public Int32 RetrieveVolumesCountSync()
    {
      IFileService fileService = _communicationSession.GetFileService();

      // While the timer is updating volumes, the count comes from the service's current list
      // without asking the controller.
      if (_volumeUpdateIsRunning)
      {
        return fileService.GetVolumes().ToList().Count;
      }
      
      try
      {
        var task = fileService.RetrieveVolumesAsync();
        task.Wait();
        var volumes = fileService.GetVolumes().ToList();
        volumes.Select(volume => _peerRegistry.GetVolumeWrapper(volume, this)).ToArray();

        // Returns 0 on failure when DispatchException does not throw.
        return task.Result.Count();
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not read available volumes from Controller.");
      }
      return 0;
    }

    public ISculiFileProviderVolume[] RetrieveVolumesSync()
    {
      IFileService fileService = _communicationSession.GetFileService();
      
      // While the timer is running, the wrappers are built from the service's current list;
      // otherwise the list is fetched first. Null is returned on failure.
      if (_volumeUpdateIsRunning)
      {
        var volumes = fileService.GetVolumes().ToList();
        return volumes.Select(volume => _peerRegistry.GetVolumeWrapper(volume, this)).ToArray();
      }

      try
      {
        var task = fileService.RetrieveVolumesAsync();
        task.Wait();
        var volumes = fileService.GetVolumes().ToList();
        return volumes.Select(volume => _peerRegistry.GetVolumeWrapper(volume, this)).ToArray();
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not read available volumes from Controller.");
      }
      return null;
    }

    public ISculiFileProviderVolume GetVolume(Int32 index)
    {
      IFileService fileService = _communicationSession.GetFileService();
      try
      {
        // Reads only the service's current list; no fetch is made.
        Welvalia.MCom.SpsMonitoring.Files.IVolume[] volumes = fileService.GetVolumes().ToArray();
        // index must be from 0 to count - 1; a value at or above the count returns null, and a
        // negative one throws an IndexOutOfRangeException that is not caught here.
        if ((volumes.Length > 0) && (index < volumes.Length))
        {
          return _peerRegistry.GetVolumeWrapper(volumes[index], this);
        }
      }
      catch (AggregateException exception)
      {

        DispatchException(exception, "Could not read volume.");
      }

      return null;
    }

    public void UpdateVolumesSync()
    {
      IFileService fileService = _communicationSession.GetFileService();
      try
      {
        var task = fileService.RetrieveVolumesAsync();
        task.Wait();
        var volumes = fileService.GetVolumes().ToList();
        // Building the wrappers brings the peer registry up to date with the fetched volumes.
        volumes.Select(volume => _peerRegistry.GetVolumeWrapper(volume, this)).ToArray();
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, "Could not read volumes from controller.");
      }
    }

    private static string GetFileName(string remoteFilePath)
    {
      // Returns the part after the last backslash: "C:\\a\\b.txt" gives "b.txt". A path ending in
      // a backslash gives an empty name, and a path without any backslash throws.
      string[] shards = remoteFilePath.Split('\\');
      if (shards.Length > 1)
      {
        return shards[shards.Length - 1];
      }

      throw new Exception("Invalid file path detected.");
    }

    private static string GetFilePath(string remoteFilePath)
    {
      string filename = GetFileName(remoteFilePath);
      // Removes the file name from the end and keeps the trailing backslash: "C:\\a\\b.txt" gives
      // "C:\\a\\".
      return remoteFilePath.Substring(0, remoteFilePath.Length - filename.Length);
    }

    private string Decompress(byte[] gzip)
    {
      try
      {
        // The bytes are treated as a gzip stream and read to the end as text with StreamReader's
        // default encoding; any failure is logged and returns an empty string.
        using (System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(
          new MemoryStream(gzip), System.IO.Compression.CompressionMode.Decompress))
        {
          System.IO.StreamReader reader = new System.IO.StreamReader(stream);
          return reader.ReadToEnd();
        }
      }
      catch (Exception e)
      {
        Logger.GetInstance().Warning(this,"Error while decompressing gzip byte array=" + e.Message);
        return "";
      }
    }

    /// <summary>
    /// Progress callback passed to the file service; the lookup uses the path reported by the
    /// service, and paths with no entry are ignored.
    /// </summary>
    private void FileOperationEvent(string filePath, uint size, Welvalia.MCom.SpsMonitoring.Files.FileOperationState state,
      long currentSize)
    {
      SculiAsyncFileOperation asyncOperation;
      bool found;
      // Only the lookup is locked; the operation's fields are updated after the lock has been
      // released.
      lock (AsyncOperationList)
        found = AsyncOperationList.TryGetValue(filePath, out asyncOperation);
      if (found)
      {
        // Cancelled sets the operation to aborted and Progress to running; any other state leaves
        // the status as it is, while the sizes are updated in every case.
        switch (state) {
          case Welvalia.MCom.SpsMonitoring.Files.FileOperationState.Cancelled:
            asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoAborted);
            break;
          case Welvalia.MCom.SpsMonitoring.Files.FileOperationState.Progress:
            asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoRunning);
            break;
        }
        Logger.GetInstance().Info(this,"FileOperationEvent File: " + filePath + ", current size: " + currentSize);
        asyncOperation.SetCurrentSize(currentSize);
        asyncOperation.SetTotalSize(size);
        
      }
    }

    /// <summary>
    /// Continuation of an upload: removes the entry under the local file name, then marks the
    /// operation failed or, on success, invalidates the uploaded file and refreshes its wrapper.
    /// </summary>
    private void PostFileUpload(System.Threading.Tasks.Task<int> task, string localFileName,
      SculiAsyncFileOperation asyncOperation, IMComFile uploadFile)
    {
      try
      {
        lock (AsyncOperationList) AsyncOperationList.Remove(localFileName);
        if (task.IsFaulted)
        {
          asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        }
        else
        {
          uploadFile.InvalidateContent();
          _peerRegistry.GetFileItemWrapper(uploadFile, this);
          asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);
        }
      }
      catch (Exception)
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
      }
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
      // Both paths are made absolute with GetFullPath, which resolves ".." and relative parts
      // against the current directory; an empty base means the current directory.
      string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd('\\', '/');
      string full = Path.GetFullPath(path).TrimEnd('\\', '/');
      // The path must equal the base or start with the base plus a backslash, ignoring case. With
      // base "D:\\Out", "D:\\Out\\..\\x.txt" resolves to "D:\\x.txt" and fails, and
      // "D:\\Outside\\a" also fails because the prefix must be "D:\\Out\\".
      return full.Equals(root, StringComparison.OrdinalIgnoreCase)
        || full.StartsWith(root + "\\", StringComparison.OrdinalIgnoreCase);
    }

    private static void CreateLocalDirectory(DirectoryInfo dirInfo)
    {
      // Creates the ancestors first, from the root down, and then the folder itself; folders that
      // already exist are skipped.
      if (dirInfo.Parent != null) CreateLocalDirectory(dirInfo.Parent);
      if (!dirInfo.Exists) dirInfo.Create();
    }

    /// <summary>
    /// Runs when the operation's token is cancelled: it sets the aborted status and removes the
    /// entry stored under the operation's FileName().
    /// </summary>
    private void FileTransferCancelled(SculiAsyncFileOperation asyncOperation)
    {
      try
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoAborted);
      }
      catch (Exception)
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
      }
      lock (AsyncOperationList) AsyncOperationList.Remove(asyncOperation.FileName());
    }

    private void FinishedFileDelete(SculiAsyncFileOperation asyncOperation)
    {
      try
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);
      }
      catch (Exception)
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
      }
      lock (AsyncOperationList) AsyncOperationList.Remove(asyncOperation.FullPath());
    }

    internal Int32 ItemCount(Welvalia.MCom.SpsMonitoring.Files.IMComFile mComFile)
    {
      try
      {
        // The item is refreshed before counting; an AggregateException is logged only when it
        // wraps an MComException, and counting goes on either way.
        Welvalia.MCom.Internal.Logger.GetInstance().Info(this, "Read count of files.");
        var task = mComFile.UpdateAsync();
        task.Wait();
      }
      catch (AggregateException exception)
      {
        var err = exception.InnerException as MComException;
        if (err != null)
        {
          Welvalia.MCom.Internal.Logger.GetInstance().Warning(this,"ItemCount failed: " + err);
        }
      }
      catch (Exception e)
      {
        Welvalia.MCom.Internal.Logger.GetInstance().Warning(this, "ItemCount failed: " + e);
        return 0;
      }

      try
      {
        // Children are read as in the other listings: Children() for MonoBox,
        // RetrieveChildrenAsync otherwise; any failure gives 0.
        MCom.CommunicationLayer.Impl.Connection.ConnectionType ConnectionKind = (MCom.CommunicationLayer.Impl.Connection.ConnectionType)_sculiCommunicationSessionProvider.GetConnectionProvider().ConnectionKind;
        if (ConnectionKind == MCom.CommunicationLayer.Impl.Connection.ConnectionType.MonoBox)
          return mComFile.Children().Result.Count();
        else return mComFile.RetrieveChildrenAsync().Result.Count();
      }
      catch (Exception)
      {
        return 0;
      }
    }

    internal Int32 ItemCount2(Welvalia.MCom.SpsMonitoring.Files.IMComFile mComFile)
    {
      try
      {
		// Same as ItemCount for files, except that the children always come from Children().
		Welvalia.MCom.Internal.Logger.GetInstance().Info(this, "Read count2 of files.");
        var task = mComFile.UpdateAsync();
        task.Wait();
      }
      catch (AggregateException exception)
      {
        var err = exception.InnerException as MComException;
        if (err != null)
        {
          Welvalia.MCom.Internal.Logger.GetInstance().Warning(this, "ItemCount2 failed: " + err);
        }
      }
      catch (Exception e)
      {
        Welvalia.MCom.Internal.Logger.GetInstance().Warning(this, "ItemCount2 failed: " + e);
        return 0;
      }

      try
      {
        var task = mComFile.Children();
        task.Wait();
        return task.Result.Count();
      }
      catch (Exception)
      {
        return 0;
      }
    }

    internal Int32 ItemCount(IVolume volume)
    {
      try
      {
        // Unlike the file version, any failure while refreshing the volume returns 0 straight
        // away.
        var task = volume.UpdateAsync();
        task.Wait();
      }
      catch (Exception)
      {
        return 0;
      }

      try
      {
        MCom.CommunicationLayer.Impl.Connection.ConnectionType ConnectionKind = (MCom.CommunicationLayer.Impl.Connection.ConnectionType)_sculiCommunicationSessionProvider.GetConnectionProvider().ConnectionKind;
        if (ConnectionKind == MCom.CommunicationLayer.Impl.Connection.ConnectionType.MonoBox)
          return volume.Children().Result.ToList().Count;
        else return volume.RetrieveChildrenAsync().Result.ToList().Count;
      }
      catch (Exception)
      {
        return 0;
      }
    }

    internal Int32 ItemCount2(IVolume volume)
    {
      try
      {
        var task = volume.UpdateAsync();
        task.Wait();
      }
      catch (Exception)
      {
        return 0;
      }

      try
      {
        // Always uses Children(), whatever the connection kind; any failure gives 0.
        var result = volume.Children().Result;
        return result.Count();
      }
      catch (Exception)
      {
        return 0;
      }
    }

    /// <summary>
    /// If a callback is defined then an exception is thrown by the call back and caller has to catch it in host.
    /// If no callback is defined then an exception is thrown explicitly afterwards. Here the caller has to catch it inside the sculi process.
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="message"></param>
    private void DispatchException(AggregateException exception, string message)
    {
      if (_fileHandlingExceptionEvent != null)
      {
        // The callback receives the MComException's runtime error when there is one, or otherwise
        // a generic error built from message and the exception.
        MComException err = exception.InnerException as MComException;
        _fileHandlingExceptionEvent(err != null ? new MComSculiRunTimeError(err.RuntimeError) : new MComSculiRunTimeError(new CommunicationLayer.MComRuntimeError(new CommunicationLayer.Util.MComError("", "", 0, message, "", ""), exception)));
      }
      else
      {
		DispatchSculiMessage.ThrowApplicationException(exception, message);        
      }
    }
    
    /// <summary>
    /// Reads the volumes and their contents again from the controller; the lazy items are built
    /// from what this returns.
    /// </summary>
    internal ISculiAsyncFileOperation ForceLoad(bool recursive)
    {
      SculiAsyncFileOperation asyncOperation = new SculiAsyncFileOperation();
      try
      {
        // Blocks until the volume list arrives; with recursive set, each volume is then refreshed
        // in turn, and the operation is returned already finished.
        var task = _communicationSession.GetFileService().RetrieveVolumesAsync();
        task.Wait();
        if (recursive)
        {
          foreach (var volume in task.Result)
          {
            volume.UpdateAsync().Wait();
          }
        }
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoTerminated);
      }
      catch (AggregateException exception)
      {
        asyncOperation.SetStatus(TSculiAsyncFileOperationStatus.efoUnknownError);
        DispatchException(exception, "Could not load files from Controller.");
      }
      return asyncOperation;
    }

    /// <summary>
    /// Items of this controller's file provider can be copied here while connected.
    /// </summary>
    internal bool AcceptCopyFrom(ISculiFileProviderItem src)
    {
      // A null source or a source of any other type gives false, as does a closed connection.
      return Connected() && (src is SculiFileProviderFile || src is SculiFileProviderDirectory || src is SculiFileProviderItem);
    }

    internal void MountVolume(IVolume volume)
    {
      // The command is the word "mount" followed by the volume's mount path.
      WriteVolumeCommand("mount " + volume.VolumeInfo.MountedOn.QualifiedPath, "Could not mount volume.");
    }

    internal void UnmountVolume(IVolume volume)
    {
      WriteVolumeCommand("umount " + volume.VolumeInfo.MountedOn.QualifiedPath, "Could not unmount volume.");
    }

    internal void FormatVolume(IVolume volume, TSculiFileSystemType fileSystemType)
    {
      // efsFAT selects "FAT", and any other value "FAT32"; the command ends in " /fs:" and that
      // name.
      string fileSystem = fileSystemType == TSculiFileSystemType.efsFAT ? "FAT" : "FAT32";
      WriteVolumeCommand("format " + volume.VolumeInfo.MountedOn.QualifiedPath + " /fs:" + fileSystem, "Could not format volume.");
    }

    /// <summary>
    /// Volume commands run on the controller's command line; the volume list is read again
    /// afterwards.
    /// </summary>
    private void WriteVolumeCommand(string command, string message)
    {
      try
      {
        // Blocks until the controller has run the command, then fetches the volume list again so
        // the wrappers reflect the change; message is used only if the command or the refresh
        // fails.
        var task = _communicationSession.GetActionService().WriteActionAsync(command, true);
        task.Wait();
        UpdateVolumesSync();
      }
      catch (AggregateException exception)
      {
        DispatchException(exception, message);
      }
    }

    private static MComSculiRunTimeError ToRunTimeError(MComException err)
    {
      // A null exception, such as an inner exception of another type, gives a generic
      // ErrorProcessingCommand error.
      if (err != null)
        return new MComSculiRunTimeError(err.RuntimeError);
      return new MComSculiRunTimeError(new MCom.CommunicationLayer.MComRuntimeError(CommunicationLayer.Util.CommunicationError.ErrorProcessingCommand));
    }

    public bool Connected()
    {
      return _communicationSession.IsConnected;
    }
    
    public void Close()
    {
      // Stops the timer and detaches its handler; the field stays set, so a later
      // StartUpdatingVolumes does not create a new timer.
      if (_volumeTimer != null)
      {
        _volumeTimer.Stop();
        _volumeTimer.Elapsed -= OnVolumeTimerTimeout;
      }
    }

    public string RetrieveScottiAsync(string storeFolder, out IMComSculiRunTimeError exception)
    {
      IWebDataService dataService = _communicationSession.GetDataService();

      exception = null;

      try
      {
        Task<String> task = dataService.RetrieveScottiAsync(storeFolder);

        // Blocks for up to 100000 ms (100 s) despite its name.
        if (task.Wait(100000))
        {
          return task.Result;
        }
        else
        {
          // This exception has no inner exception, so the catch logs it and rethrows it to the
          // caller.
          throw new Exception("timeout over 100000ms");
        }
        
      }
      catch (Exception e)
      {
        // An inner MComException is logged and returned through the out parameter together with an
        // empty string; every other exception is rethrown.
        if (e.InnerException is MComException)
        {
          MComException err = (MComException)e.InnerException;
          Welvalia.MCom.Internal.Logger.GetInstance().Error(this, err.Message);
          exception = new MComSculiRunTimeError(err.RuntimeError);
          return "";
        }
        else
        {
          Welvalia.MCom.Internal.Logger.GetInstance().Error(this, "RetrieveScottiAsync: " + e.Message);
          throw;
        }
      }
    }

    public string[] RetrieveWizardsAsync(string storeFolder, out IMComSculiRunTimeError exception)
    {
      IWebDataService dataService = _communicationSession.GetDataService();

      exception = null;

      try
      {
        System.Threading.Tasks.Task<List<String>> task = dataService.RetrieveWizardsAsync(storeFolder);
        
        // Blocks for up to 100000 ms, like RetrieveScottiAsync.
        if (task.Wait(100000))
        {
          // The logged list joins the names with semicolons.
          string LogInfo = "RetrieveWizardsAsync: " + "lTask.Result.ToArray() = " + String.Join(";", task.Result.ToArray());
          Logger.GetInstance().Info(this, LogInfo);
          return task.Result.ToArray();
        }
        else
        {
          throw new Exception("timeout over 100000ms");
        }
      }
      catch (Exception e)
      {
        if (e.InnerException is MComException)
        {
          MComException err = (MComException)e.InnerException;
          // HTTP error 204 = masters has no wizard projects therefore an empty result from webservice with status code 204, in this
          // situation the wizard list in dongle will be cleared.  
          if (err.WebStatusCode == 204)
          {
            Welvalia.MCom.Internal.Logger.GetInstance().Info(this, "Master has no wizard projects");
            return null;
          }

          // For any other MComException the out parameter is set, and the exception is still
          // rethrown below.
          Welvalia.MCom.Internal.Logger.GetInstance().Error(this, err.Message);
          exception = new MComSculiRunTimeError(err.RuntimeError);
        }
        Welvalia.MCom.Internal.Logger.GetInstance().Error(this, "RetrieveWizardsAsync: " + e.Message);
        throw;
      }
    }
  }


}
