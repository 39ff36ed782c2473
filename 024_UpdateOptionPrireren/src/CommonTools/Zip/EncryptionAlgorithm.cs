namespace UpdateOptionPrireren.CommonTools.Zip
{
	/// <summary>
	/// Identifies the encryption algorithm used for an entry.
	/// </summary>
	public enum EncryptionAlgorithm
	{
		/// <summary>
		/// No encryption has been used.
		/// </summary>
		None = 0,

		/// <summary>
		/// Encrypted using PKZIP 2.0 or 'classic' encryption.
		/// </summary>
		PkzipClassic = 1,

		/// <summary>
		/// DES encryption.
		/// </summary>
		Des = 0x6601,

		/// <summary>
		/// RC2 encryption.
		/// </summary>
		RC2 = 0x6602,

		/// <summary>
		/// Triple DES with a 168 bit key.
		/// </summary>
		TripleDes168 = 0x6603,

		/// <summary>
		/// Triple DES with a 112 bit key.
		/// </summary>
		TripleDes112 = 0x6609,

		/// <summary>
		/// AES with a 128 bit key.
		/// </summary>
		Aes128 = 0x660e,

		/// <summary>
		/// AES with a 192 bit key.
		/// </summary>
		Aes192 = 0x660f,

		/// <summary>
		/// AES with a 256 bit key.
		/// </summary>
		Aes256 = 0x6610,

		/// <summary>
		/// Corrected RC2 encryption.
		/// </summary>
		RC2Corrected = 0x6702,

		/// <summary>
		/// Blowfish encryption.
		/// </summary>
		Blowfish = 0x6720,

		/// <summary>
		/// Twofish encryption.
		/// </summary>
		Twofish = 0x6721,

		/// <summary>
		/// RC4 encryption.
		/// </summary>
		RC4 = 0x6801,

		/// <summary>
		/// An unknown algorithm.
		/// </summary>
		Unknown = 0xffff
	}
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
