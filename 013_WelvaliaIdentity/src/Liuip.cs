namespace Welvalia.Identity;

using Contracts;

/// <summary>
/// Welvalia unique identification pattern defintion.
/// </summary>
public class Liuip : IdentifierBase<IQualifierRange>
{
}
