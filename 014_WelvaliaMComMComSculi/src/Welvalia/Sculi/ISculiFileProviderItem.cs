using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
  /// <summary>
  /// Basic interface for directory entries.<br/>
  /// This interface only declares functions and properties which are part of 
  /// the Sculi public interface. 
  ///There may be more functions declared in the underlying implementation 
  /// layer (or within the Sculi product itself).
  /// </summary>
  [ComImport]
  [TypeIdentifier()]
  [Guid("BAB4EAE1-80FF-43DF-85DB-71B0D2DD427B")]
  public interface ISculiFileProviderItem
  {
    /// <summary>
    /// The item name.
    /// </summary>
    string Name
    {
      // Get and set share DispId 101, as COM requires for the two accessors of one property.
      [DispId(101)] [return: MarshalAs(UnmanagedType.BStr)] get;
      // The property setter renames the item; for a read-only volume or a user without rights,
      // Writeable reports false.
      [DispId(101)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set;
    }
    
    /// <summary>
    /// Timestamp of the current item.<br/>
    /// TimeStamp is part of the ActiveX interface.
    /// </summary>
    Object WriteTime { [DispId(102)] [return: MarshalAs(UnmanagedType.Struct)] get; }
    
    /// <summary>
    /// Is it possible to write on the item? (depends on the volume read-only 
    /// status and the current user access rights)
    /// </summary>
    Boolean Writeable { [DispId(103)] get; }
    
    /// <summary>
    /// Is it possible to delete the item? (depends on the volume read-only 
    /// status and the current user access rights)
    /// </summary>
    Boolean Deleteable { [DispId(104)] get; }
    
    /// <summary>
    /// Full item path.
    /// </summary>
    string FullPath { [DispId(110)] [return: MarshalAs(UnmanagedType.BStr)] get; }

    /// <summary>
    /// The volume where the current item is stored.
    /// </summary>
    ISculiFileProviderVolume Volume { [DispId(120)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    
    /// <summary>
    /// Deletes the item and all its subitems.
    /// </summary>
    [DispId(130)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISculiAsyncFileOperation Delete();
    
    /// <summary>
    /// Determines if this item can accept the content of another item.
    /// </summary>
    /// <param name="Src">The source item.</param>
    [DispId(140)]
    bool AcceptCopyFrom([In] [MarshalAs(UnmanagedType.Interface)] ISculiFileProviderItem Src);
        
    /// <summary>
    /// Copies itself and all the subitems to Tgt.
    /// </summary>
    /// <param name="Tgt">The destination item.</param>
    [DispId(141)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISculiAsyncFileOperation CopyTo([In] [MarshalAs(UnmanagedType.Interface)] ISculiFileProviderItem Tgt);
  }
}
