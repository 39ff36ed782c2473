namespace Welvalia.Identity;

using Contracts;

/// <summary>
/// Welvalia unique identifier Definition.
/// </summary>
public class Liuid : IdentifierBase<IValue>
{
}
