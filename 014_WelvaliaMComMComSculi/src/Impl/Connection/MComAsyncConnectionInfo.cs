/*
 * Holds the progress of an asynchronous connection attempt for a COM caller. State, message and
 * the connected flag are read-only to callers and change only through the Set methods. Baud rate,
 * connection type and the cancellation source are plain settable properties. CancelTask works
 * through whatever source was assigned, so CancellationTokenSource must be set before it is
 * called.
 */
using System;
using System.Threading;
using Welvalia.MCom.MComSculi.Connection;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E0700B2F-DA8C-416D-9D4D-55A3F1D4DD66")]
    class MComAsyncConnectionInfo : IMComAsyncConnectionInfo
    {
        /// <summary>
        /// A new instance reports Disconnected, an empty message and not connected until the Set
        /// methods change these.
        /// </summary>
        private MComSculiConnectionState _state = MComSculiConnectionState.Disconnected;

        private string _message = "";

        private bool _connected = false;

        private int _baudRate = 0;

        private CancellationTokenSource _cancellationTokenSource = null;

        public MComSculiConnectionState State
        {
            get
            {
                return this._state;
            }
        }

        public string Message
        {
            get
            {
                return this._message;
            }
        }

        /// <summary>
        /// Returns true once cancellation is requested on the stored source; with no source
        /// assigned it throws a plain Exception rather than returning false.
        /// </summary>
        public Boolean CancelTask()
        {
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                return true;
            }
            else
            {
                throw new Exception("CancellationToken must not be null.");
            }
        }

        public bool Connected
        {
            get
            {
                return this._connected;
            }
        }

        public int Baudrate
        {
            get
            {
                return _baudRate;
            }
            set
            {
                this._baudRate = value;
            }
        }

        public CancellationTokenSource CancellationTokenSource
        {
            get { return _cancellationTokenSource; }
            set { _cancellationTokenSource = value; }
        }

        public void SetConnectionState(MComSculiConnectionState state)
        {
            this._state = state;
        }

        public void SetMessage(String message)
        {
            this._message = message;
        }

        public void SetConnected(bool connected)
        {
            this._connected = connected;
        }

        public MComConnectionType ConnectionType { get; set; }
    } 
}
