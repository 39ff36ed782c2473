namespace Welvalia.Identity
{
    using System.Diagnostics.CodeAnalysis;
    using Irony.Interpreter.Ast;

    /// <summary>
    /// Represents an abstract class for case-sensitivity
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1402:File may only contain a single type",
        Justification = "It's all about CaseSensitive and CaseInsensitive ChildValidatables")]
    public abstract class ChildValidatable : StatementListNode
    {
    }
}
