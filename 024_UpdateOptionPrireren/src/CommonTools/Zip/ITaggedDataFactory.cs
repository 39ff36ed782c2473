namespace UpdateOptionPrireren.CommonTools.Zip
{
	/// <summary>
	/// A factory that creates <see cref="ITaggedData">tagged data</see> instances.
	/// </summary>
	internal interface ITaggedDataFactory
	{ 
		/// <summary>
		/// Get data for a specific tag value.
		/// </summary>
		/// <param name="tag">The tag ID to find.</param>
		/// <param name="data">The data to search.</param>
		/// <param name="offset">The offset to begin extracting data from.</param>
		/// <param name="count">The number of bytes to extract.</param>
		ITaggedData Create(short tag, byte[] data, int offset, int count);
	}
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
