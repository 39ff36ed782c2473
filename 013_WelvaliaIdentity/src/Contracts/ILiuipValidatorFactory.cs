namespace Welvalia.Identity.Contracts
{
    using System;
    using System.Text.RegularExpressions;

    using JetBrains.Annotations;

    /// <summary>
    /// LIUIP validator interface
    /// </summary>
    public interface ILiuipValidatorFactory
    {
        /// <summary>
        /// Extracts a LIUIP from LIUID using the a regular expression to find a LIUIP in a more
        /// complex LIUID.
        /// </summary>
        /// <param name="liuid">The liuid.</param>
        /// <param name="extractionExpression">The extraction expression.</param>
        /// <returns>
        /// the LIUIP built from LIUID or an empty string
        /// </returns>
        string ExtractLiuip(string liuid, Regex extractionExpression);

        /// <summary>
        /// Gets the LIUID validator.
        /// </summary>
        /// <param name="liuip">The liuip.</param>
        /// <returns>
        /// the validator
        /// </returns>
        // ReSharper disable once UnusedMember.Global
        // stryker disable once all
        [PublicAPI]
        Func<string, bool> GetLiuidValidator(string liuip);

        /// <summary>
        /// Gets the LIUIP validator.
        /// </summary>
        /// <param name="liuid">The liuid.</param>
        /// <returns>
        /// the validator
        /// </returns>
        Func<string, bool> GetLiuipValidator(string liuid);
    }
}
