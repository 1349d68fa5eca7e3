/*
 * Implements J_Socket over a Crestron UDPServer. ConnectTo builds and enables a server for the
 * given host and port, arms an asynchronous receive and reports the resulting status. Each receive
 * callback copies the datagram bytes, raises DataRX and re-arms the receive. Synchronous and
 * asynchronous sends report byte counts through DataTX, with 0 meaning failure. Before the first
 * ConnectTo, the properties return fixed defaults instead of touching the server.
 */
using System.Linq;

using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronSockets;

namespace J_Networking
{
    public class J_UDP : J_Socket
    {
        

        #region Members

        J_Debug.J_Debugger.J_DebugSystem myDebugger = J_Debug.J_Debugger.CreateSubSystem(DebugSystem);
        /// <summary>
        /// Takes care of networking for us
        /// </summary>
        UDPServer _client;
        /// <summary>
        /// True only after ConnectTo, and only while the UDPServer reports SOCKET_STATUS_CONNECTED.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (null != _client)
                {
                    return _client.ServerStatus == SocketStatus.SOCKET_STATUS_CONNECTED;
                }

                return false;

            }
        }

        /// <summary>
        /// Returns 0 until ConnectTo has created the server.
        /// </summary>
        public int Port
        {
            get
            {
                if (null != _client)
                {
                    return _client.PortNumber;
                }

                return 0;

            }
        }
        /// <summary>
        /// Reports the address the UDPServer accepts datagrams from, which is the host given to
        /// ConnectTo.
        /// </summary>
        public string RemoteAddress
        {
            get
            {
                if (null != _client)
                {
                    return _client.AddressToAcceptConnectionFrom;
                }

                return "0.0.0.0";

            }
        }

        /// <summary>
        /// Returns the sender address of the most recently received datagram, as reported by the
        /// UDPServer.
        /// </summary>
        public string LocalAddress
        {
            get
            {
                if (null != _client)
                {
                    return _client.IPAddressLastMessageReceivedFrom;
                }

                return "0.0.0.0";

            }
        }

        private void SetLocalEndPoint()
        {
        }
        #endregion Properties

        /// <summary>
        /// CONNECTED is raised straight after enabling the server, DISCONNECTED when it could not
        /// be enabled. Receive is armed before the status event, so datagrams can arrive while
        /// handlers run. Calling this again disables the previous server before it replaces _client.
        /// </summary>
        public override void ConnectTo(string host, int port, int bufferSize)
        {
            myDebugger.PrintLine("Connect to: " + host + ":" + port + " with a buffer of: " + bufferSize + " bytes");
            // Stops the previous server so that only one receive loop is running after a
            // reconnect.
            if (null != _client)
                _client.DisableUDPServer();
            _client = new UDPServer(host, port, bufferSize);

            _client.EnableUDPServer();

            // Starts the receive loop; _onCrestronSocketRecieve re-arms it after each datagram.
            _client.ReceiveDataAsync(new UDPServerReceiveCallback(_onCrestronSocketRecieve));

            // The status comes from the server state right after enabling, so a failed enable is
            // reported as DISCONNECTED.
            this.Raise_SocketStatusChange(this, IsConnected ? J_SocketStatus.CONNECTED : J_SocketStatus.DISCONNECTED);

        }

        public override void ConnectTo(string host, int port)
        {
            ConnectTo(host, port, J_Socket.DEFAULT_BUFFERSIZE);
        }

        /// <summary>
        /// Must follow ConnectTo, because it uses _client directly. DISCONNECTED is raised whatever
        /// state the server was in.
        /// </summary>
        public override void Disconnect()
        {
            myDebugger.PrintLine("Disconnecting: " + this.RemoteAddress + ":" + this.Port);
            _client.DisableUDPServer();
            Raise_SocketStatusChange(this, J_SocketStatus.DISCONNECTED);
        }

        /// <summary>
        /// DataTX reports the full array length when the send returns SOCKET_OK, and 0 otherwise;
        /// it is raised in both cases.
        /// </summary>
        public override void SendData(byte[] theData)
        {
            int numOfBytesSent = 0;
            SocketErrorCodes status = _client.SendData(theData, theData.Length);
            if (status == SocketErrorCodes.SOCKET_OK)
            {
                numOfBytesSent = theData.Length;
            }

            myDebugger.PrintLine("Synchronous sent " + numOfBytesSent + " bytes");

            Raise_TX(this, numOfBytesSent);
        }

        /// <summary>
        /// SOCKET_OPERATION_PENDING counts as success, and DataTX then comes later from
        /// _onCrestronSocketSend. An immediate failure raises DataTX with 0 straight away.
        /// </summary>
        public override void SendDataASync(byte[] theData)
        {
            bool success = true;

            myDebugger.PrintLine("Attempting asynchronous send of " + theData.Length + " bytes");

            SocketErrorCodes status = _client.SendDataAsync(theData, theData.Length, new UDPServerSendCallback(_onCrestronSocketSend));
            if (status != SocketErrorCodes.SOCKET_OK && status != SocketErrorCodes.SOCKET_OPERATION_PENDING)
            {
                success = false;

                myDebugger.PrintLine("Asynchronous send failed " + status);


            }

            if (!success)
            {
                myDebugger.PrintLine("Asynchronous send failed");
                Raise_TX(this, 0);
            }
        }

        /// <summary>
        /// A callback with zero bytes does not re-arm the receive, so no further DataRX arrives
        /// until the next ConnectTo.
        /// </summary>
        void _onCrestronSocketRecieve(UDPServer myUDPClient, int numberOfBytesReceived)
        {
            if (numberOfBytesReceived > 0)
            {
                myDebugger.PrintLine("_onCrestronSocketRecieve() - " + numberOfBytesReceived);

                byte[] incomingBytes;

                // IncomingDataBuffer is as large as the configured buffer. Take copies only this
                // datagram, so a 10-byte datagram in a 32000-byte buffer yields a 10-byte array.
                incomingBytes = myUDPClient.IncomingDataBuffer
                             .Take(numberOfBytesReceived)
                             .ToArray();

                Raise_RX(this,incomingBytes);

                // The receive is re-armed only after the handlers return, so the next datagram is
                // read after the current one has been delivered.
                myUDPClient.ReceiveDataAsync(new UDPServerReceiveCallback(_onCrestronSocketRecieve));
            }

        }

        void _onCrestronSocketSend(UDPServer myUDPClient, int numberOfBytesSent)
        {
            myDebugger.PrintLine("Asynchronous sent " + numberOfBytesSent + " bytes");

            Raise_TX(this, numberOfBytesSent);
        }


        public static string DebugSystem = "J_UDP";
        #region Overloads

        /// <summary>
        /// Uses LocalAddress, RemoteAddress and Port, which reflect the current UDPServer.
        /// </summary>
        public override string ToString()
        {
            if (IsConnected)
            {
                return  LocalAddress + " is connected to " + RemoteAddress + ":" + Port;
            }
            else
                return "Not Connected";
        }

        #endregion

    }
}
