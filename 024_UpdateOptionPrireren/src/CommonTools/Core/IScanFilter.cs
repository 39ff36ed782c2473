namespace UpdateOptionPrireren.CommonTools.Core
{
	/// <summary>
	/// Scanning filters support filtering of names.
	/// </summary>
    public interface IScanFilter
    {
		/// <summary>
		/// Test a name to determine if it matches the filter or not.
		/// </summary>
		/// <param name="name">The name to test.</param>
		/// <returns>True if the name matches, false otherwise.</returns>
        bool IsMatch(string name);
    }
} /* namespace UpdateOptionPrireren.CommonTools.Core */
