using System.IO;

namespace UpdateOptionPrireren.CommonTools.Zip
{
	/// <summary>
	/// Represents a source of data that can be saved in an archive.
	/// </summary>
    public interface IStaticDataSource
    {
		/// <summary>
		/// Get a <see cref="Stream"/> representing an entry data source.
		/// </summary>
		/// <returns>Returns a stream for the use of #ZipLib.</returns>
		Stream GetSource();
    }
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
