using System;

namespace UpdateOptionPrireren.CommonTools.Core
{
	#region ProgressHandler
	/// <summary>
	/// Delegate invoked during processing of files or directories
	/// </summary>
	/// <param name="sender">The event source.</param>
	/// <param name="e">The event arguments.</param>
	public delegate void ProgressHandler(object sender, ProgressEventArgs e);
	#endregion
} /* namespace UpdateOptionPrireren.CommonTools.Core */
