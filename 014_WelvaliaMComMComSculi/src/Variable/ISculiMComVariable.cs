using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Variable
{
    /// <summary>
    /// COM-visible wrapper around a controller variable; the dual interface lets clients call it by
    /// IDispatch or through the vtable.
    /// </summary>
    [Guid("B92498E2-DF61-4DC8-BF95-594C16902837")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiMComVariable
    {
        /// <summary>
        /// Fires if the underlying ISculiVariable is changed.
        /// </summary>
        void SetSculiMcomVariableChangedListener(int callbackPointer);

        String Identifier { get; }

        /// <summary>
        /// Clear is a separate call from DoUpdate and UpdateCache.
        /// </summary>
        void Clear();

        /// <summary>
        /// DoUpdate and UpdateCache are separate members; whether DoUpdate refreshes the cached
        /// value is not shown here.
        /// </summary>
        void DoUpdate();

        /// <summary>
        /// A settable flag that a client can change directly; this interface shows no call that
        /// sets it.
        /// </summary>
        bool ReadRequested { get; set; }

        bool ValueChanged { get; }

        /// <summary>
        /// Sets/Return Data as specified by the TVariableType.
        /// Using reflection allows correct types to be passed.
        /// </summary>
        int VarType { get; set; }

        /// <summary>
        /// The value comes back as a VARIANT whose concrete type depends on VarType.
        /// </summary>
        object ValueAsVariant { get; }

        /// <summary>
        /// The value is passed as object so that any VARIANT can be written; write failures are
        /// reported through VariableWriteExceptionEvent.
        /// </summary>
        void WriteValue(System.Object value);

        /// <summary>
        /// IsRegistered is settable here, so it can differ from what the provider's registration
        /// lists hold.
        /// </summary>
        bool IsRegistered { get; set; }
        bool IsValid { get; }

        void UpdateCache();
    }
}
