using System.IO;

namespace UpdateOptionPrireren.CommonTools.Zip {
	/// <summary>
	/// Defines the desired data sources behaviour when writing .
	/// </summary>
	/// <remarks>
	/// Typical usage would be for adding dynamic data to Zip archives where the 
	/// data is only available when writing begins.
	/// 
	/// #ZipFile will only close streams that it has opened itself.
	/// </remarks>
    public interface IDynamicDataSource
    {
		/// <summary>
		/// Returns a <see cref="Stream"/> for the use of #ZipLib when compressing a needed entry.
		/// </summary>
		/// <param name="entry">The <see cref="ZipEntry"/> to obtain a source for.</param>
		/// <param name="name">The name of the entry required.</param>
		/// <returns>Returns a stream for the use of #ZipLib.</returns>
		Stream GetSource(ZipEntry entry, string name);
    }
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
