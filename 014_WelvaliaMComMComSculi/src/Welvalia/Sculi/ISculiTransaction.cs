using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{

  /// <summary>
  /// Interface for atomic transactions. Guarantees that all persistent information is 
  /// restored to a consistent state (and the persistent volume variables are flushed in any case).
  /// </summary>
  [ComImport]
  [TypeIdentifier()]
  [Guid("FF7C44D1-E8BE-4A4D-8CBE-7471BBCDBA6B")]
  public interface ISculiTransaction
  {

    /// <summary>
       /// Starts a transaction on persistent storage (or within a transaction).
    /// </summary>
    /// <returns>
       /// Returns true if the transaction could be started.
    /// </returns>
    [DispId(100)]
    Boolean StartTransaction();

    /// <summary>
    /// Returns the persistent storage to its state before the first
    /// StartTransaction.<br/>
    /// Can be called several times, e.g. after several StartTransaction.
    /// </summary>
    [DispId(101)]
    void RollbackTransaction();
    
    /// <summary>
    /// Makes all modifications on the persistent storage indelible.<br/>
    /// For nested transactions only of persistent storage is flushed when the topmost commit is called.
    /// </summary>
    [DispId(102)]
    void CommitTransaction();
  }
}
