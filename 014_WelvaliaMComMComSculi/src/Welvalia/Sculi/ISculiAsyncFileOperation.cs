using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{

  /// <summary>
  /// Declares functions which are common to all file operations which can be 
  /// run asynchronously (like downloads, copies, etc).
  /// </summary>
  [ComImport]
  [TypeIdentifier()]
  [Guid("84616393-6140-4868-BD1C-B408B2122994")]
  public interface ISculiAsyncFileOperation
  {
    /// <summary>
    /// Access to the status of the current operation. <br/>
    /// This element is derived from TSculiAsyncOperationStatus<br/>
    /// Possible Values are:<br/>
    /// - running (= operation is running)<br/>
    /// - completed or aborted (= operation completed or aborted successfully)<br/>
    /// - accessDenied (= the destination is write-protected)<br/>
    /// - diskFull (= no space left on destination)<br/>
    /// - unknown Error (any other error occured)
    /// </summary>
    TSculiAsyncFileOperationStatus Status { [DispId(101)] get; }
    
    /// <summary>
    /// The total size (in bytes) of the resource to be copied.
    /// </summary>
    UInt64 TotalSize { [DispId(110)] get; }
    
    /// <summary>
    /// The number of bytes already copied.
    /// </summary>
    UInt64 CurrentSize { [DispId(111)] get; }
    
    /// <summary>
    /// Number of seconds already elapsed.
    /// </summary>
    UInt32 ElapsedTime { [DispId(120)] get; }
    
    /// <summary>
    /// Aborts the currently running file operation.
    /// </summary>
    [DispId(201)] void Abort();
  }

  /// <summary>
  /// Enumeration of all possible FileOperationStatus conditions.
  /// </summary>
  [TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiAsyncFileOperationStatus")]
  [Guid("3E001715-03B9-4D74-91BF-57AF72C430EB")]
  public enum TSculiAsyncFileOperationStatus
  {
    /// <summary>
    /// Operation is currently running.
    /// </summary>
    efoRunning = 1,
    
    /// <summary>
    /// Successfully completed.
    /// </summary>
    efoTerminated = 3,
    
    /// <summary>
    /// The operation ended because someone called FileOperation.Abort().
    /// </summary>
    efoAborted = 4,
    
    /// <summary>
    /// The destination file is write-protected, and the current user has the
    /// necessary permission.
    /// </summary>
    efoAccessDenied = 12,
    
    /// <summary>
    /// There is not enough space on the destination device.
    /// </summary>
    efoDiskFull = 13,
    
    /// <summary>
    /// Any other error.
    /// </summary>
    efoUnknownError = 1000
  }
}
