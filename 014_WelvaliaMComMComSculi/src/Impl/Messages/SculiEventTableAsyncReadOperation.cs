/*
 * Holds the result of an asynchronous event-table read, exposed to COM with an auto-dual
 * interface. It carries the index range already known, the operation state and the new events as
 * XML. Each value is a plain settable property with no checks. The state starts as earRunning and
 * the XML starts as an empty string, so a reader sees no events until someone sets them.
 */
using System;
using System.Runtime.InteropServices;
using Welvalia.Sculi;
using Welvalia.MCom.CommunicationLayer.Data;

namespace Welvalia.MCom.MComSculi.Impl.Messages
{
    [Guid("68597913-2E3E-4182-95BC-266DAE56B6F4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class SculiEventTableAsyncReadOperation : ISculiEventTableAsyncRead
    {
        private int _stackIndexBegin;
        private int _stackIndexEnd;

        public int KnownFromIndex
        {
            get
            {
                return _stackIndexBegin;
            }
            set
            {
                _stackIndexBegin = value;
            }
        }

        public int KnownToIndex
        {
            get
            {
                return _stackIndexEnd;
            }
            set
            {
                _stackIndexEnd = value;
            }
        }

        /// <summary>
        /// Starts as earRunning, so a new operation reports itself as in progress until its state
        /// is changed.
        /// </summary>
        TSculiAsyncOperationState _asyncOperationState = TSculiAsyncOperationState.earRunning;
        public TSculiAsyncOperationState State
        {
            get
            {
                return _asyncOperationState;
            }
            set
            {
                _asyncOperationState = value;
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so callers can read it before any events
        /// arrive.
        /// </summary>
        string _xmlEvents = "";
        public string XmlNewEvents
        {
            get
            {
                return _xmlEvents;
            }
            set
            {
                _xmlEvents = value;
            }
        }
    }
}
