using System;
using System.IO;

namespace UpdateOptionPrireren.CommonTools.Zip
{
	/// <summary>
	/// Defines facilities for data storage when updating Zip Archives.
	/// </summary>
    public interface IArchiveStorage
    {
		/// <summary>
		/// Get the <see cref="FileUpdateMode"/> to apply during updates.
		/// </summary>
		FileUpdateMode UpdateMode { get; }
		
		/// <summary>
		/// Get an empty <see cref="Stream"/> that can be used for temporary output.
		/// </summary>
		/// <returns>Returns a temporary output <see cref="Stream"/></returns>
		/// <seealso cref="ConvertTemporaryToFinal"></seealso>
		Stream GetTemporaryOutput();
		
		/// <summary>
		/// Convert a temporary output stream to a final stream.
		/// </summary>
		/// <returns>Returns the final output stream.</returns>
		/// <seealso cref="GetTemporaryOutput"></seealso>
		Stream ConvertTemporaryToFinal();
		
		/// <summary>
		/// Make a temporary copy of a stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> to copy.</param>
		/// <returns>Returns a temporary output <see cref="Stream"/> that is a copy of the input.</returns>
		Stream MakeTemporaryCopy(Stream stream);

		/// <summary>
		/// Return a stream suitable for performing direct updates on the original source.
		/// </summary>
		/// <param name="stream">The original source stream.</param>
		/// <returns>Returns a stream suitable for direct updating.</returns>
		/// <remarks>This method is not guaranteed in all implementations.</remarks>		
		Stream OpenForDirectUpdate(Stream stream);
		
		/// <summary>
		/// Dispose of this instance.
		/// </summary>
		void Dispose();
    }
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
