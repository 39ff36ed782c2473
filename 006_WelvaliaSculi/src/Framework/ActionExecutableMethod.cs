/*
 * Callback signature taking an integer action index and returning nothing.
 */
namespace Welvalia.Sculi.Framework
{
	public delegate void ActionExecutableMethod(int ActionIndex);
}
