/*
 * Gives a COM caller access to controller messages: current, history and new messages, UEC3
 * service card messages and version file, the total count, acknowledging and erasing. Results that
 * arrive later are pushed to native callbacks, which are registered as function pointers. History
 * reads pair each caller request with a packet from a MessageAgent through two queues guarded by
 * one lock. Connection events stop or replace that agent and clear the queues, so an Open event
 * must come before the history or new-message reads. Errors either reach a callback as a
 * runtime-error object or are rethrown as ApplicationException text through DispatchSculiMessage.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.MCom.CommunicationLayer.Impl;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.Connection;
using Welvalia.MCom.Internal;
using Welvalia.MCom.MComSculi.Impl.Utility;
using Welvalia.MCom.MComSculi.Messages;
using Welvalia.MCom.MessageProvider;
using Welvalia.MCom.Security;
using Welvalia.MCom.SpsMonitoring;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.Sculi;
using Welvalia.MCom.SpsMonitoring.Security;
using System.Runtime.InteropServices;
using System.IO;

namespace Welvalia.MCom.MComSculi.Impl.Messages
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("14EC926D-753E-4004-8B4C-FBC988A0DB55")]
    public class SculiMessageProviderWrapper : ISculiMessageProviderWrapper
    {
        /// <summary>
        /// Each instance keeps the session that was passed to its own constructor.
        /// </summary>
        private Welvalia.MCom.SpsMonitoring.ICommunicationSession _communicationSession;
        /// <summary>
        /// Callbacks to the native caller. Each stays null until its Set method runs, and Close
        /// resets only _retrieveMessagesEvent.
        /// </summary>
        private RetrieveMessagesEvent _retrieveMessagesEvent = null;
        private RetrieveMessagesUec3DownloadEvent _retrieveMessagesUec3DownloadEvent = null;
        private RetrieveMessagesUec3Event _retrieveMessagesUec3Event = null;
        private RetrieveVerisonFileUec3DownloadEvent _retrieveVersionFileUec3DownloadEvent = null;
        private RetrieveVersionFileUec3Event _retrieveVersionFileUec3Event = null;
        /// <summary>
        /// Packets the history agent delivered before any request was waiting to take them. They
        /// are handed out oldest first.
        /// </summary>
        private readonly Queue<string> _historyMessages = new Queue<string>();
        /// <summary>
        /// History requests still waiting for a packet, answered in the order they were made.
        /// </summary>
        private readonly Queue<SculiEventTableAsyncReadOperation> _messageHistoryOrderList = new Queue<SculiEventTableAsyncReadOperation>();
        /// <summary>
        /// Guards both queues, and the finished flag wherever OnNewMessage and
        /// AsyncReadHistoryMessages read or write it, because agent events arrive on another
        /// thread.
        /// </summary>
        private readonly object _messageLock = new object();
        private MessageAgent _messageAgent = null;
        private MessageAgent _serviceCardMessageAgent = null;
        private readonly string _language;
        /// <summary>
        /// Set once the history agent has been triggered. Close and a Closed connection clear it,
        /// so the next history request triggers the agent again.
        /// </summary>
        private bool _agentIsRunning = false;
        /// <summary>
        /// While true, new history requests are answered at once with empty XML. OnNewMessage
        /// copies it from every event, and AsyncReadNewMessages forces it to true.
        /// </summary>
        private bool _isHistoryMessagesFinished = false;

        public SculiMessageProviderWrapper(Welvalia.MCom.SpsMonitoring.ICommunicationSession communicationSession, string language)
        {
            _communicationSession = communicationSession;
            _language = language;
            // _messageAgent stays null until this handler sees an Open state.
            _communicationSession.GetConnectionService().ConnectionStateChangedEvent += OnConnectionChanged;
        }

        /// <summary>
        /// React on lost connections and clean message buffer on new connections
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnConnectionChanged(object sender, ConnectionStateChangedEventArgs args)
        {
            // On a lost connection both agents are stopped, but their subscriptions and the queued
            // requests are kept as they are.
            if (args.State == ConnectionState.Closed)
            {
                Logger.GetInstance().Info(this, "Connection closed");
                if (_messageAgent != null) _messageAgent.Stop();
                if (_serviceCardMessageAgent != null) _serviceCardMessageAgent.Stop();
                _agentIsRunning = false;
            }

            // Each Open builds a fresh history agent. The old agent is unsubscribed first, so it
            // cannot answer requests meant for the new connection.
            if (args.State == ConnectionState.Open)
            {
                Logger.GetInstance().Info(this, "OnConnectionChanged -> Connected");
                if (_messageAgent != null)
                {
                    _messageAgent.OnNewMessageEvent -= OnNewMessage;
                    _messageAgent.Stop();
                }
                _messageAgent = new MessageAgent(_communicationSession, _language, "");
                _messageAgent.AgentProceeding = AgentProceeding.AsyncronousMessageListing;
                _messageAgent.OnNewMessageEvent += OnNewMessage;

                // Requests and packets from the previous connection are dropped. The finished flag
                // is not touched here and keeps its old value until the next OnNewMessage event.
                lock (_messageLock)
                {
                    _historyMessages.Clear();
                    _messageHistoryOrderList.Clear();
                }
            }
        }

        public void SetRetrieveMessagesEventListener(int callbackPointer)
        {
            // Turns the integer from the native side into an IntPtr and wraps the function at that
            // address as a managed delegate of the matching type.
            _retrieveMessagesEvent = (RetrieveMessagesEvent) Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof (RetrieveMessagesEvent));
        }

        public void SetRetrieveMessagesUec3DownloadEvent(int callbackPointer)
        {
            _retrieveMessagesUec3DownloadEvent = (RetrieveMessagesUec3DownloadEvent) Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof (RetrieveMessagesUec3DownloadEvent));
        }

        public void SetRetrieveMessagesUec3Event(int callbackPointer)
        {
            _retrieveMessagesUec3Event = (RetrieveMessagesUec3Event) Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof (RetrieveMessagesUec3Event));
        }

        /// <summary>
        /// Overload for managed callers that pass the delegate directly instead of a function
        /// pointer.
        /// </summary>
        public void SetRetrieveMessagesUec3Event(RetrieveMessagesUec3Event callback)
        {
            _retrieveMessagesUec3Event = callback;
        }

        public void SetRetrieveVersionFileUec3Event(int callbackPointer)
        {
            _retrieveVersionFileUec3Event = (RetrieveVersionFileUec3Event) Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof (RetrieveVersionFileUec3Event));
        }

        public void SetRetrieveVersionFileUec3DownloadEvent(int callbackPointer)
        {
            _retrieveVersionFileUec3DownloadEvent = (RetrieveVerisonFileUec3DownloadEvent) Marshal.GetDelegateForFunctionPointer(new IntPtr(callbackPointer), typeof (RetrieveVerisonFileUec3DownloadEvent));
        }

        /// <summary>
        /// Read all current Controller messages.
        /// Errors are reported to the listener RetrieveMessagesEventListener.
        /// </summary>
        public string ReadCurrentMessages()
        {
            Logger.GetInstance().Info(this, "ReadCurrentMessages");
            try
            {
                // Stops the history agent before the separate read below, so both agents do not
                // run against the session at once.
                if (_messageAgent != null)
                {
                    // The handler is removed before it is added, so OnNewMessage stays subscribed
                    // exactly once to the stopped agent.
                    _messageAgent.OnNewMessageEvent -= OnNewMessage;
                    _messageAgent.OnNewMessageEvent += OnNewMessage;
                    _messageAgent.Stop();
                }

                // A separate agent answers this call synchronously, and it is discarded
                // afterwards.
                var messageAgent = new MessageAgent(_communicationSession, _language, "");
                return messageAgent.GetCurrentMessages();
            }
            catch (Exception e)
            {
                // A wrapped cause reaches the messages callback as a runtime error, and an
                // MComException cause keeps its own error. An exception with no inner cause is
                // rethrown as ApplicationException instead.
                if (e.InnerException != null)
                {
                    if (e.InnerException is MComException)
                    {
                        MComException me = (MComException) e.InnerException;
                        _retrieveMessagesEvent.Invoke("", new MComSculiRunTimeError(me.RuntimeError));
                    }
                    else
                    {
                        MComException me = new MComException(new MComRuntimeError(CommunicationError.ErrorReadingMessages, e));
                        _retrieveMessagesEvent.Invoke("", new MComSculiRunTimeError(me.RuntimeError));
                    }
                }
                else
                {
                    DispatchSculiMessage.ThrowApplicationException(e, "Could not download messages from controller in ReadCurrentMessages=" + e);
                }
            }
            // Reached only after a callback has reported the error, so null here means the read
            // failed.
            return null;
        }

        /// <summary>
        /// Starts reading message history messages from controller.
        /// </summary>
        /// <returns>read operation</returns>
        public ISculiEventTableAsyncRead AsyncReadHistoryMessages()
        {
            Logger.GetInstance().Info(this, "start AsyncReadHistoryMessages");
            var result = new SculiEventTableAsyncReadOperation();

            lock (_messageLock)
            {
                // Requests made before history is finished wait in the queue until OnNewMessage
                // hands them a packet.
                if (!_isHistoryMessagesFinished)
                    _messageHistoryOrderList.Enqueue(result);
                else
                {
                    // Once history is finished, the operation completes at once with no events and
                    // is never queued.
                    result.XmlNewEvents = "";
                    result.State = TSculiAsyncOperationState.earTerminated;
                    Logger.GetInstance().Info(this, "AsyncReadHistoryMessages terminated");
                }
            }
            // The agent is triggered only on the first call after a connect or Close. Later calls
            // just enqueue another request. It starts after the request is queued, so that its first
            // packet finds it. This throws NullReferenceException if no Open event
            // has created _messageAgent yet.
            if (!_agentIsRunning)
            {
                _messageAgent.Trigger();
                _agentIsRunning = true;
            }
            return result;
        }

        /// <summary>
        /// Starts reading new messages from controller.
        /// </summary>
        /// <returns>read operation</returns>
        public ISculiEventTableAsyncRead AsyncReadNewMessages()
        {
            // Marks the agent as running without triggering it, so a later
            // AsyncReadHistoryMessages call will not trigger the history listing.
            if (!_agentIsRunning)
            {
                _agentIsRunning = true;
            }
            Logger.GetInstance().Info(this, "start AsyncReadNewMessages");
            var result = new SculiEventTableAsyncReadOperation();

            // Ends history mode. History requests made after this return empty and terminated
            // right away.
            _isHistoryMessagesFinished = true;
            // Unsubscribing stops further history events from reaching OnNewMessage, so requests
            // still in the queue no longer get answers from this agent.
            _messageAgent.OnNewMessageEvent -= OnNewMessage;

            try
            {
                // Runs synchronously, so the returned operation is already terminated or in error
                // when the caller gets it.
                result.XmlNewEvents = _messageAgent.GetNewMessages();
                result.State = TSculiAsyncOperationState.earTerminated;
            }
            catch (Exception e)
            {
                Logger.GetInstance().Error(this, e.ToString());
                result.XmlNewEvents = "";
                result.State = TSculiAsyncOperationState.earError;
            }
            return result;
        }

        /// <summary>
        /// Message agent response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnNewMessage(object sender, MessageEventArgs args)
        {
            // Packets and requests are matched first in, first out. For example, if packet A
            // arrives with no request waiting and request R1 then comes in, the next packet B is
            // queued behind A and R1 receives A.
            if (args.Error == null)
            {
                Logger.GetInstance().Info(this, "event OnNewMessage triggered");

                lock (_messageLock)
                {
                    // The flag takes the value from each event, so a later unfinished event would
                    // set it back to false.
                    _isHistoryMessagesFinished = args.IsFinished;
                    if (args.IsFinished)
                    {
                        Logger.GetInstance().Info(this, "args.IsFinished");
                    }
                    else
                    {
                        Logger.GetInstance().Info(this, "Range=" + args.LowerIndex + "->" + args.UpperIndex);
                        // The finishing event carries no packet. If a request is waiting when it
                        // arrives and no packet is queued, it is answered with empty XML below.
                        _historyMessages.Enqueue(args.MessagesAsString);
                    }
                    // Answers at most one waiting request per event. A finishing event with an
                    // empty packet queue gives that request empty XML.
                    if (_messageHistoryOrderList.Count > 0)
                    {
                        Logger.GetInstance().Info(this, "Confirm async operation object");
                        var xmlMessages = _historyMessages.Count > 0 ? _historyMessages.Dequeue() : "";
                        var op = _messageHistoryOrderList.Dequeue();
                        op.XmlNewEvents = xmlMessages;
                        op.State = TSculiAsyncOperationState.earTerminated;
                    }
                }
            }
            else
            {
                // An error answers only the oldest waiting request. If none is waiting, the error
                // is dropped without a trace.
                lock (_messageLock)
                {
                    if (_messageHistoryOrderList.Count > 0)
                    {
                        var op = _messageHistoryOrderList.Dequeue();
                        op.XmlNewEvents = "";
                        op.State = TSculiAsyncOperationState.earError;
                        // Throws ApplicationException out of the event handler after the operation
                        // is marked as failed. The lock is released as the exception leaves it.
                        DispatchSculiMessage.ThrowApplicationException(args.Error, "Could not read history message packet from controller.");
                    }
                }
            }
        }

        public void RetrieveMessagesUec3(string nativeLanguage, string isoLanguage)
        {
            Logger.GetInstance().Info(this, "RetrieveMessagesUec3(" + nativeLanguage + ", " + isoLanguage + ")");
            try
            {
                // Only one service card agent exists at a time. The previous agent is stopped and
                // detached before it is replaced.
                if (_serviceCardMessageAgent != null)
                {
                    _serviceCardMessageAgent.Stop();
                    _serviceCardMessageAgent.OnNewMessageEvent -= OnServiceCardMessages;
                }
                // Unlike the history agent, this one is given both a native and an ISO language.
                _serviceCardMessageAgent = new MessageAgent(_communicationSession, nativeLanguage, isoLanguage);
                _serviceCardMessageAgent.OnNewMessageEvent += OnServiceCardMessages;
                _serviceCardMessageAgent.FileDownloadProgressDelegate = FileOperationEventMessagesUec3;
                // Returns before the download ends. The messages arrive later through
                // OnServiceCardMessages, and progress arrives through
                // FileOperationEventMessagesUec3.
                _serviceCardMessageAgent.AsyncRetrieveServiceCardMessagesUec3();
            }
            catch (AggregateException e)
            {
                // Only failures thrown while the retrieval is being set up land here, and they are
                // reported through the UEC3 callback if one is set.
                if (e.InnerException != null)
                {
                    MComException me = (MComException) e.InnerException;
                    if (_retrieveMessagesUec3Event != null) _retrieveMessagesUec3Event("", new MComSculiRunTimeError(me.RuntimeError));
                }
                else
                {
                    DispatchSculiMessage.ThrowApplicationException(e, e.Message);
                }
            }
        }

        private void OnServiceCardMessages(object sender, MessageEventArgs args)
        {
            Logger.GetInstance().Info(this, "Received messages from OnServiceCardMessages: Range=" + args.UpperIndex + "-" + args.LowerIndex + ")");

            // Without a UEC3 callback the event is only logged.
            if (_retrieveMessagesUec3Event == null) return;
            // Packets in between raise no callback. The caller gets either a single error or all
            // messages at once when the finished event arrives.
            if (args.Error != null)
            {
                _retrieveMessagesUec3Event(null, new MComSculiRunTimeError(new MComRuntimeError(CommunicationError.GettingMessagesForUec3Error, args.Error)));
            }
            else if (args.IsFinished)
            {
                _retrieveMessagesUec3Event(args.AllMessages, null);
            }
        }

        private void FileOperationEventMessagesUec3(string filePath, uint size, FileOperationState state, long currentSize)
        {
            if (_retrieveMessagesUec3DownloadEvent == null) return;
            // The path and operation state are not passed on. Only the byte counts reach the
            // native callback, converted to int.
            var actualSize = (int) currentSize;
            var totalSize = (int) size;
            _retrieveMessagesUec3DownloadEvent(actualSize, totalSize);
        }

        /// <summary>
        /// RetrieveVersionFileForUec3
        /// </summary>
        public void RetrieveVersionFileForUec3()
        {
            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                // Builds a chain that first sends the version command, then downloads the file and
                // then reads it as text. The method returns without waiting for it.
                var task =RetrieveVersionFileForUec3(cancellationTokenSource.Token, FileOperationEventVersionFileUec3);
                // ContinueWith runs whether the chain succeeds or faults, so
                // PostRetrieveVersionFileUec3 receives the outcome either way, unless the token is
                // cancelled first.
                task.ContinueWith(t => PostRetrieveVersionFileUec3(task), cancellationTokenSource.Token);
            }
            catch (AggregateException e)
            {
                if (e.InnerException != null)
                {
                    MComException me = (MComException) e.InnerException;
                    _retrieveMessagesEvent.Invoke("", new MComSculiRunTimeError(me.RuntimeError));
                }
                else
                {
                    DispatchSculiMessage.ThrowApplicationException(e, "Could not read version info from controller.");
                }
            }
        }

        private Task<string> RetrieveVersionFileForUec3(CancellationToken token, FileOperationEventHandler progressDelegate = null)
        {
            // The controller is asked to write service.ver before the file is downloaded in the
            // next step.
            const string command = "ver /s service.ver";
            return _communicationSession.GetActionService().WriteActionAsync(command, true)
                .Then(PostFileCommandForVersionInfoUec3, new object[] { token, progressDelegate })
                .Then<IFileDownloadContent, string>(ReadStringFromContentDownloadUec3);
        }

        private Task<IFileDownloadContent> PostFileCommandForVersionInfoUec3(object[] arg)
        {
            string remoteFilePathServiceCard = "UEC3FileSytem\\service.ver";
            // The order of the array passed in RetrieveVersionFileForUec3 sets these positions:
            // the token is element 0 and the progress handler is element 1.
            var token = (CancellationToken)arg[0];
            var progressDelegate = (FileOperationEventHandler) arg[1];
            return _communicationSession.GetFileService().RetrieveFileContentAsyncForUec3(remoteFilePathServiceCard, token, progressDelegate);
        }

        private Task<string> ReadStringFromContentDownloadUec3(object[] args)
        {
            var tcs = new TaskCompletionSource<string>();
            var content = (IFileDownloadContent)args[0];
            // The stream is rewound so the text is read from its start, whatever position the
            // download left it at.
            content.Content.Position = 0;
            var sr = new StreamReader(content.Content);
            // The result is set at once, so the returned task has already completed.
            tcs.SetResult(sr.ReadToEnd());
            return tcs.Task;
        }

        private void PostRetrieveVersionFileUec3(Task<string> task)
        {
            if (_retrieveVersionFileUec3Event == null) return;
            // A faulted chain is passed to the callback as a runtime error that carries the task's
            // exception. Otherwise the file text is passed with no error.
            if (!task.IsFaulted)
            {
                var value = task.Result;
                _retrieveVersionFileUec3Event(value, null);
            }
            else
            {
                _retrieveVersionFileUec3Event(null, new MComSculiRunTimeError(new MComRuntimeError(CommunicationError.GettingMessagesForUec3Error, task.Exception)));
            }
        }

        private void FileOperationEventVersionFileUec3(string filePath, uint size, FileOperationState state, long currentSize)
        {
            if (_retrieveVersionFileUec3DownloadEvent == null) return;
            var actualSize = (int)currentSize;
            var totalSize = (int)size;
            _retrieveVersionFileUec3DownloadEvent(actualSize, totalSize);
        }

        /// <summary>
        /// Read the total message count from all message queues in controller.
        /// </summary>
        public int GetTotalMessageCount()
        {
            try
            {
                // Light and Uec2 controllers are not asked and report 0.
                if (_communicationSession.GetConnectionService().ControllerType == ControllerType.Light || _communicationSession.GetConnectionService().ControllerType == ControllerType.Uec2)
                {
                    return 0;
                }
                var rc = _communicationSession.GetFileService().RetrieveTotalMessageCount();
                // Blocks the caller until the controller answers. A failure comes out of Wait as
                // an AggregateException that wraps the cause.
                rc.Wait();
                return rc.Result;
            }
            catch (Exception e)
            {
                // With a wrapped cause, the error goes to the messages callback and the method
                // then returns 0. Without one it is rethrown as ApplicationException.
                if (e.InnerException != null)
                {
                    MComException me = (MComException)e.InnerException;
                    _retrieveMessagesEvent.Invoke("", new MComSculiRunTimeError(me.RuntimeError));
                }
                else
                {
                    DispatchSculiMessage.ThrowApplicationException(e, "Could not read total message count from controller." + e);
                }
            }
            return 0;
        }

        /// <summary>
        /// This method marks all messages on stack as taken. So they will not be sent anymore.
        /// Further Controller will free the resources for new messages.
        /// </summary>
        /// <param name="stackIndexBegin">The page index begin</param>
        /// <param name="stackIndexEnd">The page index end</param>
        public void AcknowledgeMessages(int stackIndexBegin, int stackIndexEnd)
        {
            IActionService actionService = _communicationSession.GetActionService();
            // The stack range is built into the command text. For example, begin 3 and end 7 give
            // "msgstack /k /g 3 7".
            string command = "msgstack /k /g " + stackIndexBegin + " " + stackIndexEnd;
            try
            {
                // Waits for the command to finish, so the acknowledgement has completed or failed
                // by the time the method returns.
                Task<int> task = actionService.WriteActionAsync(command, true);
                task.Wait();
            }
            catch (AggregateException e)
            {
                if (e.InnerException != null)
                {
                    MComException me = (MComException)e.InnerException;
                    _retrieveMessagesEvent.Invoke("", new MComSculiRunTimeError(me.RuntimeError));
                }
                else
                {
                    DispatchSculiMessage.ThrowApplicationException(e, "Could not acknowledge messages on Controller.");
                }
            }
        }


        /// <summary>
        /// Erase the current message stack on Controller.
        /// </summary>
        public void EraseMessageStack()
        {
            IFileService fileService = _communicationSession.GetFileService();
            try
            {
                // Blocks until the controller reports that the stack is cleared.
                Task<int> task = fileService.ClearMessageStack();
                task.Wait();
            }
            catch (AggregateException e)
            {
                if (e.InnerException != null)
                {
                    MComException me = (MComException)e.InnerException;
                    _retrieveMessagesEvent.Invoke("", new MComSculiRunTimeError(me.RuntimeError));
                }
                else
                {
                    DispatchSculiMessage.ThrowApplicationException(e, "Could erase messages on Controller.");
                }
            }
        }

        public void Close()
        {
            // After Close, errors that these methods send to the messages callback have no
            // receiver until SetRetrieveMessagesEventListener is called again.
            _retrieveMessagesEvent = null;
            if (_messageAgent != null)
                _messageAgent.Stop();
            _agentIsRunning = false;
            if (_serviceCardMessageAgent != null)
                _serviceCardMessageAgent.Stop();
            lock (_messageLock)
            {
                // Requests that were still queued are dropped without being completed, so their
                // callers see them stay pending. The connection subscription from the constructor
                // remains, so a later Open event creates a new agent.
                _messageHistoryOrderList.Clear();
            }
            _historyMessages.Clear();
        }

        public bool RamDriveSupported
        {
            // Assigned values are ignored, and the property has no getter.
            set { }
        }

        public string NativeLanguage { get; set; }
    }
}
