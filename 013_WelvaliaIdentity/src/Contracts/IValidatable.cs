namespace Welvalia.Identity.Contracts
{
    /// <summary>
    /// Interface for classes, which implement a value check.
    /// </summary>
    public interface IValidatable
    {
        /// <summary>
        /// Determines whether the LiUiP value is valid according to its range and format
        /// regular expression grammar.  
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>
        /// success/failure as bool.
        /// </returns>
        bool IsValidValue(IValue value);
    }
}
