using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
  /// <summary>
  /// Represents a logical disk.<br/>
  /// This interface only declares functions and properties which are part of 
  /// the Sculi public interface. <br/>
  /// There may be more functions declared in the underlying implementation 
  /// layer (or within the Sculi product itself). 
  /// </summary>
  [ComImport]
  [TypeIdentifier()]
  [Guid("35E9C52E-A3C8-4ED1-B760-79469233068B")]
  public interface ISculiFileProviderVolume
  {
    
    /// <summary>
    /// Volume name.
    /// </summary>
    string Name { [DispId(100)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    
    /// <summary>
    /// Drive type.
    /// This element is derived from TSculiDriveType
    /// </summary>
    TSculiDriveType DriveType { [DispId(110)] get; }

    /// <summary>
    /// File system type.<br/>
       /// This element is derived from TSculiFileSystemType
    /// </summary>
    TSculiFileSystemType FileSystemType { [DispId(120)] get; }

    /// <summary>
       /// Volume flags.<br/>
    /// Unfortunately we are not patient enough to describe all bits (from the 
    /// Microsoft DDK):<br/>
    /// FS_CASE_SENSITIVE = FILE_CASE_SENSITIVE_SEARCH <br/>
    /// FS_CASE_IS_PRESERVED = FILE_CASE_PRESERVED_NAMES <br/>
    /// FS_UNICODE_STORED_ON_DISK = FILE_UNICODE_ON_DISK <br/>
    /// FS_PERSISTENT_ACLS = FILE_PERSISTENT_ACLS <br/>
    /// FS_FILE_COMPRESSION = FILE_FILE_COMPRESSION <br/>
    /// FS_VOL_IS_COMPRESSED = FILE_VOLUME_IS_COMPRESSED
    /// </summary>
    UInt32 Flags { [DispId(130)] get; }

    /// <summary>
    /// Volume serial number.
    /// </summary>
    UInt32 SerialNumber { [DispId(140)] get; }

    /// <summary>
    /// Volume size in bytes.
    /// </summary>
    UInt64 Size { [DispId(150)] get; }

    /// <summary>
    /// Available space.
    /// </summary>
    UInt64 AvailableSpace { [DispId(151)] get; }

    /// <summary>
    /// Used space.
    /// </summary>
    UInt64 UsedSpace { [DispId(152)] get; }

    /// <summary>
    /// Root directory.
    /// </summary>
    ISculiFileProviderDirectory Root { [DispId(200)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    
    /// <summary>
    /// A hook interface which can be used to access file provider specific 
       /// functions which are not
    /// <em>documented</em> in this interface.
    /// </summary>
    ISculiFileProvider FileProvider { [DispId(210)] [return: MarshalAs(UnmanagedType.Interface)] get; } 
    
    /// <summary>
    /// Mounts the volume on its current position (this has no meaning under 
    /// Windows, but it exists for compatibility with UNIX ext2). Mounting gives 
    /// access to the volume's root directory through the IFileProvider.Drives() 
    /// and it also lets Windows users know about the existence of the volume. 
    /// Without mounting, the volume is unknown to everyone and inaccessible (but 
    /// applications can still use the file provider interface to get all the 
    /// available information). Because of this, you should not use the mount 
    /// programatically, but configure it using parameters from the Configuration 
    /// Manager.
    /// </summary>
    [DispId(300)]
    void MountVolume();

    /// <summary>
    /// Unmounts the volume.
    /// This has the complementary effect of MountVolume.
    /// </summary>
    [DispId(310)]
    void UnmountVolume();

    /// <summary>
    /// Formats the volume using the specified filesystem.
    /// </summary>
    /// <param name="Value">The file system.<br/>
       /// The possible values for the filesystem are: efsNTFS, efsFAT and efsEXT2.<br/>
       /// This element is derived from TSculiFileSystemType.
       /// </param>
       [DispId(330)]
    void FormatVolume([In]TSculiFileSystemType Value);
  }

  /// <summary>
  /// Standard drive types for file providers.
  /// </summary>
  [TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiDriveType")]
  [Guid("23697C3A-BDBA-4E82-909C-FA56C04C4E29")]
  public enum TSculiDriveType
  {
       /// <summary>
    /// Unknown type (internal usage only).
    /// </summary>
    edtUnknown = 0,

    /// <summary>
       /// The callee does not have permissions to retrieve this information.
    /// </summary>
    edtNotMounted,

    /// <summary>
    /// A removable media is not mounted currently.
    /// </summary>
    edtRemovable,

    /// <summary>
    /// The volume resides on a local device.
    /// </summary>
    edtFixed,

    /// <summary>
    /// The volume is hosted remotely (but mounted locally).
    /// </summary>
    edtRemote
  }

  /// <summary>
  /// Standard file sytem types.
  /// </summary>
  [TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiFileSystemType")]
  [Guid("BD085761-7B93-49B8-908E-13C560E27AC4")]
  public enum TSculiFileSystemType
  {
       /// <summary>
    /// The volume does not contain a recognized filesystem.
    /// </summary>
    efsNotFormatted,
       /// <summary>
       /// Its purpose is similar to "block device".
       /// </summary>
       efsRaw,
       /// <summary>
       /// Corresponds to the FAT filesystem.
       /// </summary>
       efsFAT,
       /// <summary>
       /// Corresponds to the FAT-32 filesystem.
       /// </summary>
       efsFAT32,
       /// <summary>
       /// Corresponds to the NTFS filesystem.
       /// </summary>
       efsNTFS,
       /// <summary>
    /// NFS version 2.
    /// </summary>
    efsNFS2,
    /// <summary>
    /// NFS version 3.
    /// </summary>
    efsNFS3,
    /// <summary>
    /// EXT2 (Unix).
    /// </summary>
    efsEXT2,
    /// <summary>
    /// EXT3 (journal-capable).
    /// </summary>
    efsEXT3,

    /// <summary>
    /// Filesystem <em>not</em> recognized. <br/>
    /// This should never be returned, it is to be used as an error code by the virtual "null-filesystem".
    /// </summary>
    efsUnknown = -1
    }
}
