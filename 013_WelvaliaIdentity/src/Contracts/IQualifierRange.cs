namespace Welvalia.Identity.Contracts
{
    /// <summary>
    /// A LIUIP qualifier: the range, list or regular expression a LIUID value is checked against.
    /// </summary>
    public interface IQualifierRange
    {
        /// <summary>
        /// Determines whether the LIUID value lies within this qualifier.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>
        /// success/failure as bool.
        /// </returns>
        bool IsValidValue(IValue value);
    }
}
