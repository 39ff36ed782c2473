using System;

namespace UpdateOptionPrireren.CommonTools.Zip
{
	/// <summary>
	/// Identifies the relevant host system and version for the file information.
	/// as described in http://www.pkware.com/documents/casestudies/APPNOTE.TXT
	/// </summary>
	public enum HostSystemID
	{
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		Msdos = 0,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		Amiga = 1,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		OpenVms = 2,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		Unix = 3,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		VMCms = 4,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		AtariST = 5,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		OS2 = 6,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		Macintosh = 7,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		ZSystem = 8,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		Cpm = 9,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		WindowsNT = 10,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		MVS = 11,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		Vse = 12,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		AcornRisc = 13,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		Vfat = 14,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		AlternateMvs = 15,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		BeOS = 16,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		Tandem = 17,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		OS400 = 18,
		
		/// <summary>
		/// Retrieved from Info-Zip source header.
		/// </summary>
		OSX = 19,

		/// <summary>
		/// WinZip special for AES encryption, Now Obsolete
		/// </summary>
		WinZipAES = 99,
	}
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
