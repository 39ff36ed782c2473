/*
 * Declares a delegate with no arguments or result that matches ISculiEvent.OnPluginDestroyed and
 * is hidden from COM.
 */
namespace Welvalia.Sculi
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void ISculiEvent_OnPluginDestroyedEventHandler();
}
