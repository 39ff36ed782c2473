using System;

namespace UpdateOptionPrireren.CommonTools.Core
{
	#region ProcessDirectoryHandler
	/// <summary>
	/// Delegate invoked before starting to process a directory.
	/// </summary>
	/// <param name="sender">The event source.</param>
	/// <param name="e">The event arguments.</param>
	public delegate void ProcessDirectoryHandler(object sender, DirectoryEventArgs e);
	#endregion
	
	#region ProcessFileHandler
	/// <summary>
	/// Delegate invoked during processing of a file or directory
	/// </summary>
	/// <param name="sender">The event source.</param>
	/// <param name="e">The event arguments.</param>
	public delegate void ProcessFileHandler(object sender, ScanEventArgs e);
	#endregion
	
	#region CompletedFileHandler
	/// <summary>
	/// Delegate invoked when a file has been completely processed.
	/// </summary>
	/// <param name="sender">The event source.</param>
	/// <param name="e">The event arguments.</param>
	public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
	#endregion
	
	#region DirectoryFailureHandler
	/// <summary>
	/// Delegate called when a directory failure is detected.
	/// </summary>
	/// <param name="sender">The event source</param>
	/// <param name="e">The event arguments</param>
	public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);
	#endregion
	
	#region FileFailureHandler
	/// <summary>
	/// Delegate called when a file failure is detected.
	/// </summary>
	/// <param name="sender">The event source</param>
	/// <param name="e">The event arguments</param>
	public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);
	#endregion
	
} /* namespace UpdateOptionPrireren.CommonTools.Core */
