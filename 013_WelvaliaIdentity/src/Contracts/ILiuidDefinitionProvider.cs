namespace Welvalia.Identity.Contracts
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Irony.Parsing;

    /// <summary>
    /// Interface which provides all LIUID definitions
    /// </summary>
    public interface ILiuidDefinitionProvider
    {
        /// <summary>
        /// Gets the LIUIDs.
        /// </summary>
        /// <param name="s">The "s" non terminal.</param>
        /// <param name="S">The "S" non terminal.</param>
        /// <param name="c">The "c" non terminal.</param>
        /// <param name="C">The "C" non terminal.</param>
        /// <param name="a">The "a" non terminal.</param>
        /// <param name="A">The "A" non terminal.</param>
        /// <param name="D">The "D" non terminal.</param>
        /// <param name="N">The "N" non terminal.</param>
        /// <param name="R">The "R" non terminal.</param>
        /// <returns>
        ///     List of LIUIDs
        /// </returns>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Variable naming follows liuid/liuip documentation definition")]
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:Parameter names should begin with lower-case letter", Justification = "Variable naming follows liuid/liuip documentation definition")]
        List<LiuidDefinition> GetLiuidDefinitions(NonTerminal s, NonTerminal S, NonTerminal c, NonTerminal C, NonTerminal a, NonTerminal A, NonTerminal D, NonTerminal N, NonTerminal R);
    }
}
