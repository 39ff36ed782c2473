using System;
using System.Runtime.InteropServices;
using Welvalia.Sculi;

namespace Welvalia.MCom.MComSculi.Messages
{

    /// <summary>
    /// Wrapper for the MessageProvider instance.<br/>
    /// Do not use this interface directly!
    /// </summary>
    [Guid("97E582D5-8A22-4B21-AF5B-39FEDA7F6ACB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISculiMessageProviderWrapper
    {
        /// <summary>
        /// This property is write-only, so callers cannot read back the value they set.
        /// </summary>
        bool RamDriveSupported { set; }

        /// <summary>
        /// Callback setters take the function pointer as a 32-bit int, which only holds a full
        /// pointer in a 32-bit process.
        /// </summary>
        void SetRetrieveMessagesEventListener(int callbackPointer);

        void SetRetrieveMessagesUec3DownloadEvent(int callbackPointer);

        void SetRetrieveMessagesUec3Event(int callbackPointer);

        void SetRetrieveVersionFileUec3Event(int callbackPointer);

        void SetRetrieveVersionFileUec3DownloadEvent(int callbackPointer);

        /// <summary>
        /// Synchronous counterpart of AsyncReadHistoryMessages; it blocks the calling thread until
        /// the message text is returned.
        /// </summary>
        string ReadCurrentMessages();

        /// <summary>
        /// The count covers the whole controller stack, which can differ from the range a single
        /// async read has fetched.
        /// </summary>
        int GetTotalMessageCount();


        /// <summary>
        /// Async version of ReadCurrentMessages.
        /// Updates the internal messageList and raises the message event on the main thread.
        /// if message file has changed.
        /// </summary>
        ISculiEventTableAsyncRead AsyncReadHistoryMessages();

        /// <summary>
        /// Each returned handle reports KnownFromIndex and KnownToIndex, which show which part of
        /// the event table a read covered.
        /// </summary>
        ISculiEventTableAsyncRead AsyncReadNewMessages();

        /// <summary>
        /// Messages are requested in this language and in an ISO language, and RetrieveMessagesUec3
        /// also takes both as arguments.
        /// </summary>
        string NativeLanguage { get; set; }


        /// <summary>
        /// Requests the uec3 messages from the controller.
        /// </summary>
        void RetrieveMessagesUec3(string nativeLanguage, string isoLanguage);

        /// <summary>
        /// Starts the retrieval of uec3 version file from the CF-Card.
        /// </summary>
        void RetrieveVersionFileForUec3();

        /// <summary>
        /// Acknowledge the specified Messages.
        /// </summary>
        /// <param name="stackIndexBegin">The index of the stack begin. This is included.</param>
        /// <param name="stackIndexEnd">The index of the stack end. This is included.</param>
        void AcknowledgeMessages(int stackIndexBegin, int stackIndexEnd);

        /// <summary>
        /// Causes all messages to be erased from the controllers message stack. Note that this operation currently cannot be undone.
        /// Make sure to have absolute control over the application and the communication channel when
        /// calling this method.
        /// </summary>
        void EraseMessageStack();

        /// <summary>
        /// After Close the registered callback pointers may no longer be invoked, so native callers
        /// should release them only after this call.
        /// </summary>
        void Close();

        /// <summary>
        /// Managed delegate overload of SetRetrieveMessagesUec3Event(int).
        /// </summary>
        void SetRetrieveMessagesUec3Event(Impl.Messages.RetrieveMessagesUec3Event callback);
    }
}
