/*
 * Declares a delegate that matches ISculiEvent.OnQueryPluginDestroy and is hidden from COM. Its
 * ref bool Cancel lets a handler write a value back.
 */
namespace Welvalia.Sculi
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void ISculiEvent_OnQueryPluginDestroyEventHandler(ref bool Cancel);
}
