namespace Welvalia.Identity;

using Irony.Ast;
using Irony.Interpreter.Ast;
using Irony.Parsing;
using JetBrains.Annotations;

/// <summary>
/// Liuip or Liuid key or resource name.
/// </summary>
public class KeyName : AstNode
{
    /// <summary>
    /// Gets or sets the key name.
    /// </summary>
    public string Key { get; set; }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (!(obj is KeyName that))
        {
            return false;
        }

        // Two keys are equal when their hash codes match, so null and non-null keys compare by the
        // value returned below rather than by string content.
        return that.GetHashCode() == GetHashCode();
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        if (Key != null)
        {
            return Key.GetHashCode();
        }

        return 0;
    }

    /// <inheritdoc />
    public override void Init([CanBeNull] AstContext context, ParseTreeNode treeNode)
    {
        // The key is taken from the grammar term's name, not from the matched text, so it names
        // the rule that produced the node.
        Key = treeNode.Term.Name;
    }
}
