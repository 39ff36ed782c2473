using System;

namespace UpdateOptionPrireren.CommonTools.Zip
{
	/// <summary>
	/// Determines how entries are tested to see if they should use Zip64 extensions or not.
	/// </summary>
	public enum UseZip64
	{
		/// <summary>
		/// Zip64 will not be forced on entries during processing.
		/// </summary>
		/// <remarks>An entry can have this overridden if required <see cref="ZipEntry.ForceZip64"></see></remarks>
		Off,

		/// <summary>
		/// Zip64 should always be used.
		/// </summary>
		On,

		/// <summary>  
		/// #ZipLib will determine use based on entry values when added to archive.
		/// </summary>
		Dynamic
	}

	/// <summary>
	/// The kind of compression used for an entry in an archive
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// A direct copy of the file contents is held in the archive.
		/// </summary>
		Stored = 0,

		/// <summary>
		/// Common Zip compression method using a sliding dictionary 
		/// of up to 32KB and secondary compression from Huffman/Shannon-Fano trees.
		/// </summary>
		Deflated = 8,

		/// <summary>
		/// An extension to deflate with a 64KB window.
		/// </summary>
		Deflate64  = 9,

		/// <summary>
		/// BZip2 compression.
		/// </summary>
		BZip2 = 11,
		
		/// <summary>
		/// WinZip special for AES encryption, Now Obsolete
		/// </summary>
		WinZipAES = 99,
	}
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
