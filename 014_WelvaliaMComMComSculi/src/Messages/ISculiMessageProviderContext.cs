using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Messages
{
    /// <summary>
    /// Provides the SCULI message provider context interface.
    /// </summary>
    [Guid("A9E05BB0-21A2-4545-9FD3-DD9CBFE6B363")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiMessageProviderContext
    {
        /// <summary>
        /// Only used if language settings of the controller shall not be taken but given by the user.
        /// </summary>
        void SetLanguage(String language);

        /// <summary>
        /// Retrieves the messages.
        /// </summary>
        void RetrieveMessages();
    }
}
