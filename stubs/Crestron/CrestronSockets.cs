// Stand-in for Crestron's SIMPL# SDK sockets (Crestron.SimplSharp.CrestronSockets), which no registry
// serves: TCPClient and UDPServer do their work on .NET's own System.Net.Sockets.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Crestron.SimplSharp.CrestronSockets
{
    /// <summary>
    /// Only part of the SDK's SocketStatus: the real enum has more states, such as waiting and DNS
    /// lookup, which nothing here ever reports.
    /// </summary>
    public enum SocketStatus
    {
        SOCKET_STATUS_NO_CONNECT,
        SOCKET_STATUS_CONNECT_IN_PROGRESS,
        SOCKET_STATUS_CONNECTED,
        SOCKET_STATUS_CONNECT_FAILED,
        SOCKET_STATUS_BROKEN_REMOTE,
        SOCKET_STATUS_BROKEN_LOCALLY
    }

    /// <summary>
    /// Only four codes: the SDK's SocketErrorCodes has many more, while every method here returns
    /// one of these four.
    /// </summary>
    public enum SocketErrorCodes
    {
        SOCKET_OK,
        SOCKET_OPERATION_PENDING,
        SOCKET_NOT_CONNECTED,
        SOCKET_CONNECTION_FAILED
    }

    public delegate void TCPClientSocketStatusChangeEventHandler(TCPClient myTCPClient, SocketStatus clientSocketStatus);
    public delegate void TCPClientConnectCallback(TCPClient myTCPClient);
    public delegate void TCPClientReceiveCallback(TCPClient myTCPClient, int numberOfBytesReceived);
    public delegate void TCPClientSendCallback(TCPClient myTCPClient, int numberOfBytesSent);

    public class TCPClient : IDisposable
    {
        private readonly string _host;
        private TcpClient _tcp;
        private NetworkStream _stream;
        private readonly object _sendLock = new object();

        public TCPClient(string addressToConnectTo, int portNumber, int bufferSize)
        {
            _host = addressToConnectTo;
            PortNumber = portNumber;
            IncomingDataBuffer = new byte[bufferSize];
            ClientStatus = SocketStatus.SOCKET_STATUS_NO_CONNECT;
        }

        public event TCPClientSocketStatusChangeEventHandler SocketStatusChange;

        public int PortNumber { get; private set; }
        public string AddressClientConnectedTo { get; private set; }
        public SocketStatus ClientStatus { get; private set; }
        public byte[] IncomingDataBuffer { get; private set; }

        public SocketErrorCodes ConnectToServerAsync(TCPClientConnectCallback callback)
        {
            SetStatus(SocketStatus.SOCKET_STATUS_CONNECT_IN_PROGRESS);
            Task.Run(async () =>
            {
                try
                {
                    _tcp = new TcpClient();
                    await _tcp.ConnectAsync(_host, PortNumber);
                    _stream = _tcp.GetStream();
                    IPAddress remote = ((IPEndPoint)_tcp.Client.RemoteEndPoint).Address;
                    AddressClientConnectedTo = (remote.IsIPv4MappedToIPv6 ? remote.MapToIPv4() : remote).ToString();
                    SetStatus(SocketStatus.SOCKET_STATUS_CONNECTED);
                }
                catch (Exception)
                {
                    SetStatus(SocketStatus.SOCKET_STATUS_CONNECT_FAILED);
                }
                callback(this);
            });
            return SocketErrorCodes.SOCKET_OPERATION_PENDING;
        }

        /// <summary>Closes the link; the caller raises its own status change.</summary>
        public SocketErrorCodes DisconnectFromServer()
        {
            ClientStatus = SocketStatus.SOCKET_STATUS_BROKEN_LOCALLY;
            if (null != _tcp)
                _tcp.Close();
            return SocketErrorCodes.SOCKET_OK;
        }

        /// <summary>The link is all this client holds, so disposing of it closes the link.</summary>
        public void Dispose()
        {
            DisconnectFromServer();
        }

        public SocketErrorCodes ReceiveDataAsync(TCPClientReceiveCallback callback)
        {
            NetworkStream stream = _stream;
            if (ClientStatus != SocketStatus.SOCKET_STATUS_CONNECTED || null == stream)
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            Task.Run(async () =>
            {
                int count = 0;
                try
                {
                    count = await stream.ReadAsync(IncomingDataBuffer, 0, IncomingDataBuffer.Length);
                }
                catch (Exception)
                {
                }
                if (count == 0 && ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED)
                    SetStatus(SocketStatus.SOCKET_STATUS_BROKEN_REMOTE);
                callback(this, count);
            });
            return SocketErrorCodes.SOCKET_OPERATION_PENDING;
        }

        public SocketErrorCodes SendData(byte[] dataToSend, int lengthToSend)
        {
            if (ClientStatus != SocketStatus.SOCKET_STATUS_CONNECTED)
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            try
            {
                lock (_sendLock)
                {
                    _stream.Write(dataToSend, 0, lengthToSend);
                }
                return SocketErrorCodes.SOCKET_OK;
            }
            catch (Exception)
            {
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            }
        }

        /// <summary>Writes in call order, then calls back from another thread with the count sent.</summary>
        public SocketErrorCodes SendDataAsync(byte[] dataToSend, int lengthToSend, TCPClientSendCallback callback)
        {
            SocketErrorCodes result = SendData(dataToSend, lengthToSend);
            if (result == SocketErrorCodes.SOCKET_OK)
                ThreadPool.QueueUserWorkItem(state => callback(this, lengthToSend));
            return result;
        }

        private void SetStatus(SocketStatus status)
        {
            ClientStatus = status;
            TCPClientSocketStatusChangeEventHandler handler = SocketStatusChange;
            if (null != handler)
                handler(this, status);
        }
    }

    public delegate void UDPServerReceiveCallback(UDPServer myUDPServer, int numberOfBytesReceived);
    public delegate void UDPServerSendCallback(UDPServer myUDPServer, int numberOfBytesSent);

    /// <summary>
    /// Binds its port on every local address and sends to the given address at that same port.
    /// </summary>
    public class UDPServer
    {
        private UdpClient _udp;
        private IPEndPoint _remote;

        public UDPServer(string addressToAcceptConnectionFrom, int portNumber, int bufferSize)
        {
            AddressToAcceptConnectionFrom = addressToAcceptConnectionFrom;
            PortNumber = portNumber;
            IncomingDataBuffer = new byte[bufferSize];
            ServerStatus = SocketStatus.SOCKET_STATUS_NO_CONNECT;
        }

        public int PortNumber { get; private set; }
        public string AddressToAcceptConnectionFrom { get; private set; }
        public string IPAddressLastMessageReceivedFrom { get; private set; }
        public SocketStatus ServerStatus { get; private set; }
        public byte[] IncomingDataBuffer { get; private set; }

        public SocketErrorCodes EnableUDPServer()
        {
            try
            {
                _remote = new IPEndPoint(Dns.GetHostAddresses(AddressToAcceptConnectionFrom)[0], PortNumber);
                _udp = new UdpClient();
                _udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _udp.Client.Bind(new IPEndPoint(IPAddress.Any, PortNumber));
                ServerStatus = SocketStatus.SOCKET_STATUS_CONNECTED;
                return SocketErrorCodes.SOCKET_OK;
            }
            catch (Exception)
            {
                return SocketErrorCodes.SOCKET_CONNECTION_FAILED;
            }
        }

        public SocketErrorCodes DisableUDPServer()
        {
            ServerStatus = SocketStatus.SOCKET_STATUS_NO_CONNECT;
            if (null != _udp)
                _udp.Close();
            return SocketErrorCodes.SOCKET_OK;
        }

        public SocketErrorCodes ReceiveDataAsync(UDPServerReceiveCallback callback)
        {
            if (ServerStatus != SocketStatus.SOCKET_STATUS_CONNECTED)
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            UdpClient udp = _udp;
            Task.Run(async () =>
            {
                int count = 0;
                try
                {
                    UdpReceiveResult received = await udp.ReceiveAsync();
                    count = Math.Min(received.Buffer.Length, IncomingDataBuffer.Length);
                    Array.Copy(received.Buffer, IncomingDataBuffer, count);
                    IPAddressLastMessageReceivedFrom = received.RemoteEndPoint.Address.ToString();
                }
                catch (Exception)
                {
                }
                callback(this, count);
            });
            return SocketErrorCodes.SOCKET_OPERATION_PENDING;
        }

        public SocketErrorCodes SendData(byte[] dataToSend, int lengthToSend)
        {
            if (ServerStatus != SocketStatus.SOCKET_STATUS_CONNECTED)
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            try
            {
                _udp.Send(dataToSend, lengthToSend, _remote);
                return SocketErrorCodes.SOCKET_OK;
            }
            catch (Exception)
            {
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            }
        }

        public SocketErrorCodes SendDataAsync(byte[] dataToSend, int lengthToSend, UDPServerSendCallback callback)
        {
            SocketErrorCodes result = SendData(dataToSend, lengthToSend);
            if (result == SocketErrorCodes.SOCKET_OK)
                ThreadPool.QueueUserWorkItem(state => callback(this, lengthToSend));
            return result;
        }
    }
}
