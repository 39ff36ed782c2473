namespace Welvalia.Identity.Contracts;

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Irony.Ast;
using Irony.Interpreter.Ast;
using Irony.Parsing;

/// <summary>
/// Base class for liuid and liuip without generic type.
/// </summary>
public class IdentifierBase : AstNode
{
}

/// <summary>
/// Base class for liuid and liuip.
/// </summary>
/// <typeparam name="TQualifier">Qualifier type.</typeparam>
[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "For generic casting")]
public class IdentifierBase<TQualifier> : IdentifierBase
{
    /// <summary>
    /// Gets or sets the identifier key.
    /// </summary>
    public KeyName Key { get; set; }

    /// <summary>
    /// Gets the identifier qualifier.
    /// </summary>
    public List<TQualifier> Qualifiers { get; private set; }

    /// <inheritdoc />
    public override void Init(AstContext context, ParseTreeNode treeNode)
    {
        base.Init(context, treeNode);

        var childNodes = treeNode.GetMappedChildNodes();

        // The first mapped child is always the key; qualifiers, when present, sit under the second
        // child.
        Key = (KeyName)AddChild(childNodes[0].Term.Name, childNodes[0]);

        Qualifiers = new List<TQualifier>();

        if (childNodes.Count > 1)
        {
            foreach (var node in childNodes[1].GetMappedChildNodes())
            {
                // The double cast lets the generic qualifier type accept whatever AST node Irony
                // created for the child term.
                Qualifiers.Add((TQualifier)(object)AddChild(node.Term.Name, node));
            }
        }
    }

    /// <summary>
    /// Checks if <paramref name="identifier"/> is valid for this instance.
    /// </summary>
    /// <param name="identifier">Liuid or liuip to check.</param>
    /// <returns><c>true</c> if identifier is valid within the definition pattern.</returns>
    public bool IsValid(IdentifierBase identifier)
    {
        // Either order is accepted: the pattern may be this instance or the argument, and the two
        // casts are swapped when the first pairing fails.
        if (!(this is Liuip liuip) || !(identifier is Liuid liuid))
        {
            liuip = identifier as Liuip;
            liuid = this as Liuid;

            if (liuip == null || liuid == null)
            {
                return false;
            }
        }

        if (!liuip.Key.Equals(liuid.Key))
        {
            return false;
        }

        // Only the pattern's qualifiers are tested; an identifier with more qualifiers still
        // passes, and one with fewer makes the index run past its list and throw.
        for (var i = 0; i < liuip.Qualifiers.Count; i++)
        {
            var liuipQualifier = liuip.Qualifiers[i];
            var liuidValue = liuid.Qualifiers[i];

            if (!liuipQualifier.IsValidValue(liuidValue))
            {
                return false;
            }
        }

        return true;
    }
}
