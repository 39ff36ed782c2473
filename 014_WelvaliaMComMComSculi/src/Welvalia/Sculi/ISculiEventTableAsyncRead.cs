using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{

  /// <summary>
  /// A handle on an asynchronous file operation.
  /// </summary>
  [ComImport]
  [TypeIdentifier()]
  [Guid("F1C0AEEA-5518-477B-9B64-806A0EC3A986")]
  public interface ISculiEventTableAsyncRead
  {
    /// <summary>
       /// The lowest already read index in EventTable.
    /// </summary>
    int KnownFromIndex { [DispId(100)] get; }
    
    /// <summary>
       /// The highest already read index in EventTable.
    /// </summary>
    int KnownToIndex { [DispId(101)] get; }
    
    /// <summary>
    /// The state of the asynchronous event.<br/>
    /// This element is derived from TSculiAsyncOperationState<br/>
    /// Possible values are:<br/>
    /// earPending = could not start yet (usually because another event was 
    /// running) <br/>
    /// earRunning = is currently running<br/>
    /// earError = ended with an error <br/>
    /// earTerminated = ended successfully <br/>
    /// earAborted = ended prematurely because someone requested that
    /// </summary>
    TSculiAsyncOperationState State { [DispId(110)] get; }


    /// <summary>
    /// The async read operation. <br/>
    /// This element is derived from TPMUEventTableEntry<br/>
    /// Refer to the Sculi documentation for more details.
    /// </summary>
    string XmlNewEvents { [DispId(120)] [return: MarshalAs(UnmanagedType.BStr)] get; }
  }

  /// <summary>
  /// Current state of an asynchronous event.
  /// </summary>
  [TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiAsyncOperationState")]
  [Guid("DA274D1D-552F-473E-8AC1-6FADF04A2CA5")]
  public enum TSculiAsyncOperationState
  {
    /// <summary>
    /// Event could not start yet (usually because another event was running).
    /// </summary>
    earPending,

    /// <summary>
    /// Event is running (and it's state is unknown).
    /// </summary>
    earRunning,

    /// <summary>
    /// Event ended with an error.
    /// </summary>
    earError,

    /// <summary>
    /// Event ended successfully
    /// </summary>
    earTerminated,

    /// <summary>
    /// Event ended prematurely because someone requested that.
    /// </summary>
    earAborted
    }
}
