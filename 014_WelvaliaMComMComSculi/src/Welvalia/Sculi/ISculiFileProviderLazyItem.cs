using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
  /// <summary>
  /// Follow-on interface for ISculiFileProviderItem.
  /// </summary>
  [ComImport]
  [TypeIdentifier()]
  [Guid("802839FD-9331-447B-ABBF-E02A445D8165")]
  public interface ISculiFileProviderLazyItem
  {
    
    /// <summary>
    /// Forces the immediate loading of all the subitems (only for lazy-loading 
       /// volumes; in the other cases the operation always succeeds).
    /// </summary>
    /// <param name="Recursive">False - loads only one level of subitems (the 
    /// subitems of the current item).<br/>True - loads the deeper levels of the 
    /// requested item.</param>
       /// <returns>
       /// Returns an operation that can be used to determine operation status
       /// and exit code of the called method.<br/>
       /// Please see interface ISculiAsyncFileOperation.
       /// </returns>
    [DispId(101)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISculiAsyncFileOperation ForceLoad([In]bool Recursive);
  }
}
