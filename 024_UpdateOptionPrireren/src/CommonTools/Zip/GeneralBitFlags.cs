using System;

namespace UpdateOptionPrireren.CommonTools.Zip
{
	/// <summary>
	/// This enumeration defines General Bit Flags
	/// </summary>
	[Flags]
	public enum GeneralBitFlags
	{
		/// <summary>
		/// Bit 0: If set, indicates the file is encrypted
		/// </summary>
		Encrypted = unchecked((int)0x0001),

		/// <summary>
		/// Bits 1 and 2  - Only used for imploding in original Zip specification.
		/// </summary>
		/// <remarks>See enum @CompressionMethod for other situations where they are used.
		/// </remarks>
		Method = unchecked((int)0x0006),

		/// <summary>
		/// Bit 3: If set - CRC Size and Compressed size are not available before the data
		/// 
		/// This is stored in a data descriptor immediately following the data.
		/// </summary>
		Descriptor = unchecked((int)0x0008),

		/// <summary>
		/// Bit 4: Reserved by PKware for enhanced deflating.
		/// </summary>
		ReservedPKware4 = unchecked((int)0x0010),

		/// <summary>
		/// Bit 5: If set, indicates the file contains compressed patch data
		/// Reference: http://www.pkware.com/documents/casestudies/APPNOTE.TXT
		/// 
		/// If this bit is set, the <see cref="ZipConstants.VersionMadeBy"/> field will be at least as shown in the following table.
		/// (First byte.  The second byte will normally be 4.5, unless you are using 4.6 beta or later features</p>
		/// <para>
		/// 50 - 2.0   
		/// 51 - 2.1   
		/// 52 - 4.5   
		/// 
		/// </para>
		/// </summary>
		Patched = unchecked((int)0x0020),

		/// <summary>
		/// Bit 6: If set, strong encryption (version 50 or higher) was selected for the file.
		/// Requires PKWARE encryption enhancements to be active.
		/// </summary>
		StrongEncryption = unchecked((int)0x0040),

		/// <summary>
		/// Bit 7: Currently unused.
		/// </summary>
		Unused7 = unchecked((int)0x0080),

		/// <summary>
		/// Bit 8: Currently unused.
		/// </summary>
		Unused8 = unchecked((int)0x0100),

		/// <summary>
		/// Bit 9: Currently unused.
		/// </summary>
		Unused9 = unchecked((int)0x0200),

		/// <summary>
		/// Bit 10: Currently unused.
		/// </summary>
		Unused10 = unchecked((int)0x0400),

		/// <summary>
		/// Bit 11: If set the file name and comment are encoded using UTF8
		/// </summary>
		UnicodeText = unchecked((int)0x0800),

		/// <summary>
		/// Bit 12: Documented as being reserved by PKware for enhanced compression.
		/// </summary>
		EnhancedCompress = unchecked((int)0x1000),

		/// <summary>
		/// Bit 13: Used when encrypting the Central Directory to indicate selected data values in the Local Header are masked to
		/// hide their actual values.
		/// 
		/// See the section describing the Strong Encryption Specification for details.
		/// Reference: http://www.pkware.com/documents/casestudies/APPNOTE.TXT
		/// </summary>
		HeaderMasked = unchecked((int)0x2000),

		/// <summary>
		/// Bit 14: Reserved by PkWare
		/// </summary>
		ReservedPkware14 = unchecked((int)0x4000),

		/// <summary>
		/// Bit 15: Reserved by PkWare
		/// </summary>
		ReservedPkware15 = unchecked((int)0x8000)
	}	
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
