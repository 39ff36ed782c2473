namespace Welvalia.Identity;

using Irony.Parsing;

/// <summary>
/// Holds data to define or extend a grammar.
/// </summary>
public class LiuidDefinition
{
    /// <summary>
    /// Gets or sets the key name representation of this definition.
    /// </summary>
    public BnfExpression KeyName { get; set; }

    /// <summary>
    /// Gets or set the qualifier section of this defintion.
    /// </summary>
    public LiuipExpression Qualifiers { get; set; }
}
