/*
 * Callback signature taking no arguments and returning no value.
 */
namespace Welvalia.Sculi.Framework
{
	public delegate void BeforePluginCreationCallBack();
}
