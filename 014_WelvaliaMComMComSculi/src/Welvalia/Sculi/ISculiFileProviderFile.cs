using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
  /// <summary>
  /// Declares file specific functions.
  /// </summary>
  [ComImport]
  [TypeIdentifier()]
  [Guid("495F366E-16C1-464E-8E76-75DD021D6E54")]
  public interface ISculiFileProviderFile
  {
    
    /// <summary>
    /// Size in bytes
    /// </summary>
    UInt64 Size { [DispId(101)] get; }
    
    /// <summary>
    /// An IStream object (IStream is declared in ActiveX) which represents the 
    /// file content.<br/>
    /// Warning: this should be only used for reading (it does not take data 
    /// consistency in case of writing).
    /// </summary>
    Object Stream { [DispId(102)] [return: MarshalAs(UnmanagedType.IUnknown)] get; } 
    
    /// <summary>
    /// The CRC32 (Cyclic Redunancy Check 32) attribute of the current file.
    /// </summary>
    UInt32 CRC32 { [DispId(120)] get; }
    
  }
}
