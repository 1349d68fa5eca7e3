namespace J_Networking
{
    /// <summary>
    /// Base for the socket wrappers. Derived classes report status, received bytes and sent byte
    /// counts only through the three events below.
    /// </summary>
    public abstract class J_Socket
    {

        #region Delegates

        public delegate void J_SocketRXEventHandler(J_Socket j_Socket, byte[] theData);
        public delegate void J_SocketTXEventHandler(J_Socket j_Socket, int numOfBytes);

        public delegate void J_SocketStatusChangeEventHandler(J_Socket j_Socket, J_SocketStatus status);


        #endregion Delegates

        #region Enums

        public enum J_SocketStatus { DISCONNECTED, CONNECTING, CONNECTED };

        #endregion

        /// <summary>
        /// Each event has its own lock, so adding or removing a handler cannot race with that event
        /// being raised.
        /// </summary>
        private event J_SocketStatusChangeEventHandler _SocketStatusChange;
        /// <summary>
        /// Event raised when the status of the socket changes
        /// </summary>
        public event J_SocketStatusChangeEventHandler SocketStatusChange
        {
            add
            {
                lock (J_SocketStatusChangeEventHandler_Lock)
                {
                    _SocketStatusChange += value;
                }
            }
            remove
            {
                lock (J_SocketStatusChangeEventHandler_Lock)
                {
                    _SocketStatusChange -= value;
                }
            }
        }
        private object J_SocketStatusChangeEventHandler_Lock = new object();

        private event J_SocketRXEventHandler _DataRX;
        /// <summary>
        /// Event raised when data is received
        /// </summary>
        public event J_SocketRXEventHandler DataRX
        {
            add
            {
                lock (J_SocketRXEventHandler_Lock)
                {
                    _DataRX += value;
                }
            }
            remove
            {
                lock (J_SocketRXEventHandler_Lock)
                {
                    _DataRX -= value;
                }
            }
        }
        private object J_SocketRXEventHandler_Lock = new object();

        private event J_SocketTXEventHandler _DataTX;
        /// <summary>
        /// Raised when data is sent via either SendData or SendDataASync
        /// </summary>
        public event J_SocketTXEventHandler DataTX
        {
            add
            {
                lock (J_SocketTXEventHandler_Lock)
                {
                    _DataTX += value;
                }
            }
            remove
            {
                lock (J_SocketTXEventHandler_Lock)
                {
                    _DataTX -= value;
                }
            }
        }
        private object J_SocketTXEventHandler_Lock = new object();
        #region Functions
        /// <summary>
        /// Handlers run while the lock is held. A handler that subscribes or unsubscribes from
        /// another thread and then waits on it will deadlock; the same thread may re-enter because
        /// Monitor locks are reentrant.
        /// </summary>
        protected void Raise_SocketStatusChange(J_Socket j_Socket, J_SocketStatus status)
        {
            lock (J_SocketStatusChangeEventHandler_Lock)
            {
                if (null != _SocketStatusChange)
                {
                    _SocketStatusChange(j_Socket, status);
                }
            }

        }

        /// <summary>
        /// The byte array is handed to every handler as is, so all handlers see the same instance.
        /// </summary>
        protected void Raise_RX(J_Socket j_Socket, byte[] theData)
        {
            lock (J_SocketRXEventHandler_Lock)
            {
                if (null != _DataRX)
                {
                    _DataRX(j_Socket, theData);
                }
            }
        }

        /// <summary>
        /// A count of 0 is raised for failed sends, so handlers should treat 0 as failure rather
        /// than as an empty send.
        /// </summary>
        protected void Raise_TX(J_Socket j_Socket, int numOfBytes)
        {
            lock (J_SocketTXEventHandler_Lock)
            {
                if(null != _DataTX)
                {
                    _DataTX(j_Socket, numOfBytes);
                }
            }
        }

        #endregion Functions

        /// <summary>
        /// Used by the two-argument ConnectTo overloads; it also sets the largest frame or datagram
        /// that can be buffered.
        /// </summary>
        public const int DEFAULT_BUFFERSIZE = 32000;
        /// <summary>
        /// Opens a socket and connects to a specifc host and port
        /// </summary>
        abstract public void ConnectTo(string host, int port, int bufferSize);
        /// <summary>
        /// Overloads ConnectTo(string host, int port, int bufferSize) to just use a default buffer size
        /// </summary>
        abstract public void ConnectTo(string host, int port);
        /// <summary>
        /// Closes the current socket
        /// </summary>
        abstract public void Disconnect();

        /// <summary>
        /// Send a specifc set of bytes to the connection - Synchronously
        /// </summary>
        /// <param name="theData"></param>
        abstract public void SendData(byte[] theData);
        /// <summary>
        /// Send a specific set of bytes to the connection - ASynchronously
        /// </summary>
        /// <param name="theData"></param>
        abstract public void SendDataASync(byte[] theData);

    }
}
