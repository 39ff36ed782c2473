/*
 * Callback signature taking no arguments and returning a bool result.
 */
namespace Welvalia.Sculi.Framework
{
	public delegate bool LoadDelegate();
}
