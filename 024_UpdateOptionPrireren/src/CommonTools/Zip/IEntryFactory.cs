using UpdateOptionPrireren.CommonTools.Core;

namespace UpdateOptionPrireren.CommonTools.Zip 
{
	/// <summary>
	/// Defines factory methods for creating new <see cref="ZipEntry"/> values.
	/// </summary>
	public interface IEntryFactory 
	{
		/// <summary>
		/// Create a <see cref="ZipEntry">Zip entry</see> for a file given its name
		/// </summary>
		/// <param name="fileName">The name of the file to create an entry for.</param>
		/// <returns>Returns a <see cref="ZipEntry">file entry</see> based on the <paramref name="fileName"/> passed.</returns>
		ZipEntry MakeFileEntry(string fileName);

		/// <summary>
		/// Create a <see cref="ZipEntry">Zip entry</see> for a file given its actual name and optional existence check.
		/// </summary>
		/// <param name="fileName">The name of the file to create an entry for.</param>
		/// <param name="useFileSystem">If true checks for the files existence and sets extra information based on its size and last write time.</param>
		/// <returns>Returns a <see cref="ZipEntry">file entry</see> based on the <paramref name="fileName"/> passed.</returns>
		ZipEntry MakeFileEntry(string fileName, bool useFileSystem);

		/// <summary>
		/// Create a <see cref="ZipEntry">Zip entry</see> for a directory given its name
		/// </summary>
		/// <param name="directoryName">The name of the directory to create an entry for.</param>
		/// <returns>Returns a <see cref="ZipEntry">directory entry</see> based on the <paramref name="directoryName"/> passed.</returns>
		ZipEntry MakeDirectoryEntry(string directoryName);

		/// <summary>
		/// Create a <see cref="ZipEntry">Zip entry</see> for a directory given its actual name and optional existence check.
		/// </summary>
		/// <param name="directoryName">The name of the directory to create an entry for.</param>
		/// <param name="useFileSystem">If true checks for the directories existence and sets extra information based on its size and last write time.</param>
		/// <returns>Returns a <see cref="ZipEntry">directory entry</see> based on the <paramref name="directoryName"/> passed.</returns>
		ZipEntry MakeDirectoryEntry(string directoryName, bool useFileSystem);
		
		/// <summary>
		/// Get/set the <see cref="INameTransform"/> applicable.
		/// </summary>
		INameTransform NameTransform { get; set; }
	}
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
