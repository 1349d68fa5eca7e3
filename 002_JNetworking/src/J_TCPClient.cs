/*
 * Adapts the Crestron TCPClient to the J_Socket base, turning its status, receive and send
 * callbacks into J_SocketStatus changes and RX/TX events. ConnectTo has to run before Disconnect
 * or either send method, because those use the client it creates. Once the socket reports
 * connected, a receive loop starts: each received chunk is copied out and raised, then the next
 * asynchronous receive is queued. A synchronous send raises TX with the byte count or zero; an
 * asynchronous one raises TX from its completion callback, or zero at once if queuing fails.
 */
namespace J_Networking
{
    using System;
    using System.Linq;
    using Crestron.SimplSharp;
    using Crestron.SimplSharp.CrestronSockets;
    using Crestron.SimplSharp.Net;
    using J_Debug;

    public class J_TCPClient : J_Socket
    {
        public const string DebugSystem = "J_TCPClient";

        private TCPClient _client;

        private J_Debugger.J_DebugSystem myDebugger = J_Debugger.CreateSubSystem(DebugSystem);

        /// <summary>
        /// False both before the first ConnectTo and while a connection is still in progress.
        /// </summary>
        public bool IsConnected
        {
            get {                
                if(null != _client)
                    return (_client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED);
                else
                    return false;
            }
        }

        /// <summary>
        /// Reports 0 when no client has been created yet.
        /// </summary>
        public int Port
        {
            get {
                if(null != _client)
                    return _client.PortNumber;
                else
                    return 0;
            }
        }
            

        public string RemoteAddress
        {
            get 
            {
                if (null != _client)
                    return _client.AddressClientConnectedTo;
                // Returned before the first ConnectTo, when there is no client to ask.
                return "0.0.0.0";
            }
        }

        public string LocalAddress
        {
            get 
            {
                return "1.2.3.4";
            }
        }

        public override void ConnectTo(string host, int port, int bufferSize)
        {
            myDebugger.PrintLine($"Connect to: {host}:{port} with a buffer of: {bufferSize} bytes");

            // Each call builds a fresh TCPClient and handler; the previous client is unhooked and
            // disposed of first, so it raises nothing more.
            if (null != _client)
            {
                _client.SocketStatusChange -= this._onCrestronSocketChange;
                _client.Dispose();
            }
            _client = new TCPClient(host, port, bufferSize);
            _client.SocketStatusChange += new TCPClientSocketStatusChangeEventHandler(this._onCrestronSocketChange);
            // The completion callback is empty; the connection outcome arrives through
            // SocketStatusChange instead.
            _client.ConnectToServerAsync(t => { });
        }

        public override void ConnectTo(string host, int port)
        {
            // Uses the buffer size defined by the J_Socket base.
            ConnectTo(host, port, DEFAULT_BUFFERSIZE);
        }

        public override void Disconnect()
        {
            myDebugger.PrintLine($"Disconnecting: {RemoteAddress}:{Port}");
            _client.DisconnectFromServer();
            // DISCONNECTED is raised right away rather than waiting for the client to report its
            // own status change.
            Raise_SocketStatusChange(this, J_SocketStatus.DISCONNECTED);
        }


        public override void SendData(byte[] theData)
        {
            int theResult = 0;

            myDebugger.PrintLine($"Attempting synchronous send of {theData.Length} bytes");

            // The send blocks, and only SOCKET_OK counts as success: sending 10 bytes raises
            // TX(10) on success and TX(0) on any other error code.
            SocketErrorCodes errors = _client.SendData(theData, theData.Length);
            if (SocketErrorCodes.SOCKET_OK == errors)
            {
                theResult = theData.Length;
            }

            myDebugger.PrintLine($"Synchronous sent {theResult} bytes");
            Raise_TX(this, theResult);            
        }

        public override void SendDataASync(byte[] theData)
        {
            bool success = true;

            myDebugger.PrintLine($"Attempting asynchronous send of {theData.Length} bytes");

            // On success nothing is raised here; _onCrestronSocketSend raises TX once the bytes
            // have gone.
            SocketErrorCodes errors = _client.SendDataAsync(theData, theData.Length, _onCrestronSocketSend);
            if (SocketErrorCodes.SOCKET_OK != errors)
                success = false;

            if (!success)
            {
                myDebugger.PrintLine("Asynchronous send failed");
                Raise_TX(this, 0);
            }
        }

        private void _onCrestronSocketChange(TCPClient myTCPClient, SocketStatus clientSocketStatus)
        {
            myDebugger.PrintLine($"_onCrestronSocketChange() - {clientSocketStatus}");

            J_SocketStatus result;

            // Only CONNECTED and CONNECT_IN_PROGRESS have their own mapping; every other Crestron
            // status is reported as DISCONNECTED.
            switch (clientSocketStatus)
            {
                case SocketStatus.SOCKET_STATUS_CONNECTED:
                    result = J_SocketStatus.CONNECTED;
                    break;
                case SocketStatus.SOCKET_STATUS_CONNECT_IN_PROGRESS:
                    result = J_SocketStatus.CONNECTING;
                    break;
                default:
                    result = J_SocketStatus.DISCONNECTED;
                    break; 
            }

            Raise_SocketStatusChange(this, result);

            // Receiving starts only on a CONNECTED status, so each new connection begins its own
            // receive loop.
            if (J_SocketStatus.CONNECTED == result)
            {
                // Start asynchronous receiving of bytes on this socket..
                myTCPClient.ReceiveDataAsync(_onCrestronSocketRecieve);
            }
        }

        private void _onCrestronSocketRecieve(TCPClient myTCPClient, int numberOfBytesReceived)
        {           
            // A count of zero or less queues no further receive, which ends the loop for this
            // connection.
            if (numberOfBytesReceived > 0)
            {
                myDebugger.PrintLine($"_onCrestronSocketRecieve() - {numberOfBytesReceived}");

                // Grab that number of bytes..
                var bytesReceived = myTCPClient.IncomingDataBuffer.Take(numberOfBytesReceived).ToArray();

                // A throwing RX listener is caught and logged, so the next receive below is still
                // queued.
                try
                {
                    Raise_RX(this, bytesReceived);
                } catch(Exception ex)
                {
                    myDebugger.PrintLine($"Raise ex: {ex}");
                }
                
                // Wait for some more inbound data.
                myTCPClient.ReceiveDataAsync(_onCrestronSocketRecieve);
            }
        }

        /// <summary>
        /// Completion callback for SendDataASync; it reports the count the client gives rather than
        /// the requested length.
        /// </summary>
        private void _onCrestronSocketSend(TCPClient myTCPClient, int numberOfBytesSent)
        {
            myDebugger.PrintLine($"Asynchronous sent {numberOfBytesSent} bytes");
            Raise_TX(this, numberOfBytesSent);
        }

        public override string ToString()
        {
            // The text reflects the live connection status, so a socket still connecting shows as
            // "Not Connected".
            if (IsConnected)
                return $"{LocalAddress} is connected to {RemoteAddress}:{Port}";
            return "Not Connected";
        }
    }
}
