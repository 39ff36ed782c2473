namespace Welvalia.Sculi
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Event side of the ISculiEvent source interface: the add_/remove_ pairs that
    /// ISculiEvent_EventProvider implements over the host's connection point.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(ISculiEvent), typeof(ISculiEvent_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface ISculiEvent_Event
    {
        void add_OnFactoriesReady(ISculiEvent_OnFactoriesReadyEventHandler handler);
        void remove_OnFactoriesReady(ISculiEvent_OnFactoriesReadyEventHandler handler);
        void add_OnQueryPluginDestroy(ISculiEvent_OnQueryPluginDestroyEventHandler handler);
        void remove_OnQueryPluginDestroy(ISculiEvent_OnQueryPluginDestroyEventHandler handler);
        void add_OnPluginDestroyed(ISculiEvent_OnPluginDestroyedEventHandler handler);
        void remove_OnPluginDestroyed(ISculiEvent_OnPluginDestroyedEventHandler handler);
    }
}
