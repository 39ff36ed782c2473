using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{

  /// <summary>
  /// Represents a directory on a file system. <br/>
  /// This interface only declares functions and properties which are part of 
  /// the Sculi public interface. <br/>
  /// There may be more functions declared in the underlying implementation 
  /// layer (or within the Sculi product itself).
  /// </summary>
  [ComImport]
  [TypeIdentifier()]
  [Guid("B5314A81-76F0-4A6C-BD55-598CFECC3E9D")]
  public interface ISculiFileProviderDirectory
  {
    /// <summary>
    /// The number of ISculiFileProviderItem on this directory.
    /// </summary>
    Int32 ItemsCount { [DispId(101)] get; }
    
    /// <summary>
    /// The number of ISculiFileProviderItem2 (this interface is derived from 
    /// ISculiFileProviderItem) on this directory.
    /// </summary>
    Int32 ItemsCount2 { [DispId(102)] get; }
    
    /// <summary>
    /// Directory item as ISculiFileProviderItem
    /// </summary>
    /// <param name="Index">The index.</param>
    [DispId(103)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISculiFileProviderItem Item([In]Int32 Index);
    
    /// <summary>
    /// Directory item as ISculiFileProviderItem2.
    /// </summary>
    /// <param name="Index">The index.</param>
    [DispId(104)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISculiFileProviderItem Item2([In]Int32 Index);
    
    /// <summary>
    /// Creates a new directory under the current item.
    /// </summary>
    /// <param name="DirName">Name of the directory.</param>
    [DispId(110)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISculiFileProviderDirectory CreateDirectory([In] [MarshalAs(UnmanagedType.BStr)] string DirName);
    
    /// <summary>
    /// Creates a new file under the current item.
    /// </summary>
    /// <param name="FileName">Name of the file.</param>
    [DispId(111)]
    [return: MarshalAs(UnmanagedType.Interface)]
    ISculiFileProviderFile CreateFile([In] [MarshalAs(UnmanagedType.BStr)] string FileName);
    
    /// <summary>
    /// Retrieves an entire directory and its subdirectories into another 
       /// directory
    /// within the local filesystem.
    /// </summary>
       /// <remarks>
       /// This method creates a dedicated thread for copying. If you need to 
       /// know receive notifications 
       /// when the thread ends, you can register a callback function.
       /// </remarks>
       /// <param name="DirSource">The source directory.</param>
       /// <param name="DirDest">The destination directory.</param>
       /// <param name="CallbackPointer">Pointer to the user-supplied callback 
       /// function or zero.<br/>
       /// This element is derived from TFileOperationCallbackPtr<br/>
       /// Refer to the Sculi documentation for more details.
       /// </param>
    [DispId(112)]
    void DownLoadDirectory(
      [In] [MarshalAs(UnmanagedType.BStr)] string cfCard,
      [In] [MarshalAs(UnmanagedType.BStr)] string DirSource, 
      [In] [MarshalAs(UnmanagedType.BStr)] string DirDest,
      [In] Int32 CallbackPointer);
  }
}
