/*
 * Connects managed delegates to a COM object's connection point for three events. The constructor
 * only stores the container, and the first add call runs Init, which finds the connection point
 * and creates the helper list. Each add registers a fresh sink helper with Advise and stores its
 * cookie and one delegate. Each remove finds the first helper holding an equal delegate for that
 * event, drops it and Unadvises its cookie. When the last helper goes, the connection point is
 * released and both fields are reset to null, so a later add runs Init again.
 */
namespace Welvalia.Sculi
{
   using System;
   using System.Collections;
   using System.Reflection;
   using System.Runtime.InteropServices;
   using ComTypes = System.Runtime.InteropServices.ComTypes;

   internal sealed partial class ISculiEvent_EventProvider : ISculiEvent_Event, IDisposable
   {
      /// <summary>
      /// Set once by the constructor and kept after the connection point is released, so Init can
      /// look the point up again.
      /// </summary>
      private ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
      /// <summary>
      /// One sink helper per added handler, each advised with its own cookie; null before the first
      /// add and after the last remove.
      /// </summary>
      private ArrayList m_aEventSinkHelpers;
      /// <summary>
      /// Doubles as the initialised flag: a null value makes the next add call Init.
      /// </summary>
      private ComTypes.IConnectionPoint m_ConnectionPoint;

      private void Init()
      {
         ComTypes.IConnectionPoint connectionPoint = null;
         // The event interface GUID, built from its 16 raw bytes in the order the Guid byte-array
         // constructor expects.
         Guid eventInterfaceGuid = new Guid(new Byte[]{0x38, 0xca, 0x10, 0x2e, 0xbe, 0x90, 0x9b, 0x44, 0xa2, 0x08, 0x5b, 0xab, 0xdb, 0xb5, 0x53, 0x65});
         // A failing HRESULT surfaces as an exception before the field is assigned, so
         // m_ConnectionPoint stays null and the next add retries Init.
         m_ConnectionPointContainer.FindConnectionPoint(ref eventInterfaceGuid, out connectionPoint);
         m_ConnectionPoint = connectionPoint;
         m_aEventSinkHelpers = new ArrayList();
      }

      public void add_OnFactoriesReady(ISculiEvent_OnFactoriesReadyEventHandler handler)
      {
         // The lock keeps the lazy Init, Advise and the list update together, so two threads
         // cannot both run Init or leave an advised helper out of the list.
         lock (this)
         {
            if (m_ConnectionPoint == null) {
               Init();
            }
            ISculiEvent_SinkHelper helper = new ISculiEvent_SinkHelper();
            int icookie = 0;
            // Advise runs before the delegate is stored, so a callback arriving in between reaches
            // a helper whose delegate is still null, and the helper ignores it.
            m_ConnectionPoint.Advise(helper, out icookie);
            helper.m_dwCookie = icookie;
            helper.m_OnFactoriesReadyDelegate = handler;
            // Every add makes its own helper and connection, so adding the same handler twice
            // gives two callbacks and needs two removes.
            m_aEventSinkHelpers.Add(helper);
         }
      }

      public void remove_OnFactoriesReady(ISculiEvent_OnFactoriesReadyEventHandler handler)
      {
         lock (this)
         {
            // A remove before any add, after the last remove, or with a handler never added
            // changes nothing.
            if (m_aEventSinkHelpers != null) {
               int icount = m_aEventSinkHelpers.Count;
               // icount is read before the loop, which is correct because the loop breaks right
               // after RemoveAt and never indexes the shrunken list.
               for (int i = 0; i < icount; i++) {
                  ISculiEvent_SinkHelper helper = (ISculiEvent_SinkHelper)m_aEventSinkHelpers[(i)];
                  // Helpers made for the other events hold null here and are skipped; delegate
                  // Equals compares type, target and method, so a separately created but equal
                  // delegate also matches.
                  if (helper.m_OnFactoriesReadyDelegate != null && helper.m_OnFactoriesReadyDelegate.Equals(handler) == true) {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                     // icount is the count before removal, so 1 means the list is now empty;
                     // releasing the point and nulling both fields returns the object to its state
                     // before the first add.
                     if (icount == 1) {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      public void add_OnQueryPluginDestroy(ISculiEvent_OnQueryPluginDestroyEventHandler handler)
      {
         lock (this)
         {
            if (m_ConnectionPoint == null) {
               Init();
            }
            ISculiEvent_SinkHelper helper = new ISculiEvent_SinkHelper();
            int icookie = 0;
            m_ConnectionPoint.Advise(helper, out icookie);
            helper.m_dwCookie = icookie;
            helper.m_OnQueryPluginDestroyDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
         }
      }

      public void remove_OnQueryPluginDestroy(ISculiEvent_OnQueryPluginDestroyEventHandler handler)
      {
         lock (this)
         {
            if (m_aEventSinkHelpers != null) {
               int icount = m_aEventSinkHelpers.Count;
               for (int i = 0; i < icount; i++) {
                  ISculiEvent_SinkHelper helper = (ISculiEvent_SinkHelper)m_aEventSinkHelpers[(i)];
                  if (helper.m_OnQueryPluginDestroyDelegate != null && helper.m_OnQueryPluginDestroyDelegate.Equals(handler) == true) {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                     if (icount == 1) {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      public void add_OnPluginDestroyed(ISculiEvent_OnPluginDestroyedEventHandler handler)
      {
         lock (this)
         {
            if (m_ConnectionPoint == null) {
               Init();
            }
            ISculiEvent_SinkHelper helper = new ISculiEvent_SinkHelper();
            int icookie = 0;
            m_ConnectionPoint.Advise(helper, out icookie);
            helper.m_dwCookie = icookie;
            helper.m_OnPluginDestroyedDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
         }
      }

      public void remove_OnPluginDestroyed(ISculiEvent_OnPluginDestroyedEventHandler handler)
      {
         lock (this)
         {
            if (m_aEventSinkHelpers != null) {
               int icount = m_aEventSinkHelpers.Count;
               for (int i = 0; i < icount; i++) {
                  ISculiEvent_SinkHelper helper = (ISculiEvent_SinkHelper)m_aEventSinkHelpers[(i)];
                  if (helper.m_OnPluginDestroyedDelegate != null && helper.m_OnPluginDestroyedDelegate.Equals(handler) == true) {
                     m_aEventSinkHelpers.RemoveAt(i);
                     m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                     if (icount == 1) {
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                     }
                     break;
                  }
               }
            }
         }
      }

      public ISculiEvent_EventProvider(object container)
      {
         // The cast throws InvalidCastException when the object lacks IConnectionPointContainer,
         // so a wrong container fails here rather than at the first add.
         m_ConnectionPointContainer = (ComTypes.IConnectionPointContainer)container;
      }

      public void Dispose()
      {
         // Runs the Finalize method that reflection finds directly, and SuppressFinalize then
         // keeps the garbage collector from running it a second time.
         typeof(ISculiEvent_EventProvider).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
         GC.SuppressFinalize(this);
      }
   }
}
