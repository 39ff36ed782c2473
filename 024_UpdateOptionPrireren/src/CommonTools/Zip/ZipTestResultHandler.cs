using System;

namespace UpdateOptionPrireren.CommonTools.Zip
{
	/// <summary>
	/// Delegate invoked during testing to report status and errors.
	/// </summary>
	/// <param name="status">The current test status.</param>
	/// <param name="message">A message associated with the status.</param>
	public delegate void ZipTestResultHandler(TestStatus status, string message);
} /* namespace UpdateOptionPrireren.CommonTools.Zip */
