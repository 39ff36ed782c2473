/*
 * Receives COM event calls for three events and forwards each one to its delegate field when that
 * field is set. The event provider creates one helper per handler, assigns a single delegate and
 * stores the cookie returned by Advise.
 */
namespace Welvalia.Sculi
{
   using System.Runtime.InteropServices;

   /// <summary>
   /// ClassInterfaceType.None exposes only the implemented event interface to COM, and FHidden
   /// keeps the class out of type-library browsers.
   /// </summary>
   [TypeLibType(TypeLibTypeFlags.FHidden)]
   [ClassInterface(ClassInterfaceType.None)]
   public sealed class ISculiEvent_SinkHelper : ISculiEvent
   {
      public ISculiEvent_OnFactoriesReadyEventHandler m_OnFactoriesReadyDelegate;
      public ISculiEvent_OnQueryPluginDestroyEventHandler m_OnQueryPluginDestroyDelegate;
      public ISculiEvent_OnPluginDestroyedEventHandler m_OnPluginDestroyedDelegate;

      public int m_dwCookie;

      public void OnFactoriesReady()
      {
         if (m_OnFactoriesReadyDelegate != null) {
            m_OnFactoriesReadyDelegate();
         }
      }

      /// <summary>
      /// The flag is passed by ref, so a value the handler assigns travels back to the COM caller.
      /// </summary>
      public void OnQueryPluginDestroy(ref bool a)
      {
         if (m_OnQueryPluginDestroyDelegate != null) {
            m_OnQueryPluginDestroyDelegate(ref a);
         }
      }

      public void OnPluginDestroyed()
      {
         if (m_OnPluginDestroyedDelegate != null) {
            m_OnPluginDestroyedDelegate();
         }
      }

      /// <summary>
      /// Internal, so only this assembly can create helpers even though the class is public.
      /// </summary>
      internal ISculiEvent_SinkHelper()
      {
         this.m_dwCookie = 0;
         this.m_OnFactoriesReadyDelegate = null;
         this.m_OnQueryPluginDestroyDelegate = null;
         this.m_OnPluginDestroyedDelegate = null;
      }
   }
}
