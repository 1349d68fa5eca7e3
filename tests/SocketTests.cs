/*
 * Exercises J_TCPClient and J_UDP against plain loopback peers from System.Net.Sockets. Their
 * SocketStatusChange, DataTX and DataRX events are recorded in concurrent queues, because the
 * handlers may run on other threads. Each test connects, makes a synchronous and an asynchronous
 * send, has the peer reply, and disconnects. It then checks the reported byte counts and the exact
 * order of status changes.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using J_Networking;
using Xunit;

namespace Tests
{
    public class SocketTests
    {
        [Fact]
        public void TcpClientConnectsSendsReceivesAndDisconnects()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            J_TCPClient client = new J_TCPClient();
            ConcurrentQueue<J_Socket.J_SocketStatus> statuses = new ConcurrentQueue<J_Socket.J_SocketStatus>();
            ConcurrentQueue<int> sent = new ConcurrentQueue<int>();
            ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            client.SocketStatusChange += (s, status) => statuses.Enqueue(status);
            client.DataTX += (s, count) => sent.Enqueue(count);
            client.DataRX += (s, data) => received.Enqueue(Encoding.ASCII.GetString(data));

            // ConnectTo is issued before AcceptTcpClient; the listener's backlog holds the pending
            // connection until the accept below.
            client.ConnectTo("127.0.0.1", port);
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                Assert.True(TestSupport.WaitUntil(() => client.IsConnected));
                // The test expects this exact text from a connected client.
                Assert.Equal("1.2.3.4 is connected to 127.0.0.1:" + port, client.ToString());
                client.SendData(Encoding.ASCII.GetBytes("hello"));
                client.SendDataASync(Encoding.ASCII.GetBytes("again"));
                byte[] buffer = new byte[10];
                int read = 0;
                // Both sends must arrive in order as the ten bytes "helloagain"; the peer loops
                // because TCP may deliver them over several reads.
                while (read < 10)
                    read += peer.GetStream().Read(buffer, read, 10 - read);
                Assert.Equal("helloagain", Encoding.ASCII.GetString(buffer));
                peer.GetStream().Write(Encoding.ASCII.GetBytes("reply"));
                // Waits for the peer's reply to come through DataRX and for both DataTX events,
                // since the asynchronous send may report after its bytes have arrived.
                Assert.True(TestSupport.WaitUntil(() => received.Contains("reply") && sent.Count == 2));

                client.Disconnect();
                // Sending after Disconnect is expected to raise DataTX with 0 rather than throw,
                // which makes the final sent list 5, 5, 0.
                client.SendData(Encoding.ASCII.GetBytes("late"));
            }
            listener.Stop();

            Assert.Equal(new[] { 5, 5, 0 }, sent.ToArray());
            // TCP passes through CONNECTING before CONNECTED, and Disconnect adds exactly one
            // DISCONNECTED.
            Assert.Equal(new[] { J_Socket.J_SocketStatus.CONNECTING, J_Socket.J_SocketStatus.CONNECTED, J_Socket.J_SocketStatus.DISCONNECTED },
                statuses.ToArray());
            Assert.Equal("Not Connected", client.ToString());
        }

        [Fact]
        public void TcpClientReportsDisconnectedWhenThePeerCloses()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            J_TCPClient client = new J_TCPClient();
            ConcurrentQueue<J_Socket.J_SocketStatus> statuses = new ConcurrentQueue<J_Socket.J_SocketStatus>();
            client.SocketStatusChange += (s, status) => statuses.Enqueue(status);

            client.ConnectTo("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // Accepting and closing at once means the peer ends the connection, and the client has
            // to notice this by itself.
            listener.AcceptTcpClient().Close();
            listener.Stop();

            // Exactly three changes must be seen with DISCONNECTED last, so the peer's close is
            // reported once.
            Assert.True(TestSupport.WaitUntil(() => statuses.LastOrDefault() == J_Socket.J_SocketStatus.DISCONNECTED && statuses.Count == 3));
        }

        [Fact]
        public void UdpSendsAndReceivesDatagramsUntilDisconnected()
        {
            // The stand-in binds the port it sends to, so the peer listens on that port at another
            // loopback address.
            UdpClient peer = new UdpClient();
            // ReuseAddress is set before Bind because it only affects binding done afterwards.
            peer.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // Port 0 lets the OS choose; the chosen port is read back and passed to ConnectTo.
            peer.Client.Bind(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0));
            int port = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
            J_UDP udp = new J_UDP();
            ConcurrentQueue<J_Socket.J_SocketStatus> statuses = new ConcurrentQueue<J_Socket.J_SocketStatus>();
            ConcurrentQueue<int> sent = new ConcurrentQueue<int>();
            ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            udp.SocketStatusChange += (s, status) => statuses.Enqueue(status);
            udp.DataTX += (s, count) => sent.Enqueue(count);
            udp.DataRX += (s, data) => received.Enqueue(Encoding.ASCII.GetString(data));

            udp.ConnectTo("127.0.0.2", port);
            udp.SendData(Encoding.ASCII.GetBytes("one"));
            IPEndPoint from = null;
            Assert.Equal("one", Encoding.ASCII.GetString(peer.Receive(ref from)));
            udp.SendDataASync(Encoding.ASCII.GetBytes("two"));
            Assert.Equal("two", Encoding.ASCII.GetString(peer.Receive(ref from)));
            // Replies to the endpoint the datagrams came from, and this reply must reach the
            // DataRX handler of J_UDP.
            peer.Send(Encoding.ASCII.GetBytes("back"), 4, from);
            Assert.True(TestSupport.WaitUntil(() => received.Contains("back") && sent.Count == 2));
            udp.Disconnect();
            peer.Close();

            Assert.Equal(new[] { 3, 3 }, sent.ToArray());
            // UDP has no handshake, so there is no CONNECTING: ConnectTo reports CONNECTED
            // directly, and Disconnect reports DISCONNECTED.
            Assert.Equal(new[] { J_Socket.J_SocketStatus.CONNECTED, J_Socket.J_SocketStatus.DISCONNECTED }, statuses.ToArray());

            // A port that another socket holds cannot be enabled, and that is not reported as CONNECTED.
            UdpClient holder = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0));
            J_UDP refused = new J_UDP();
            // Starts at CONNECTING, a value J_UDP never reported above, so the assertion proves
            // that a status change actually arrived.
            J_Socket.J_SocketStatus refusedStatus = J_Socket.J_SocketStatus.CONNECTING;
            refused.SocketStatusChange += (s, status) => refusedStatus = status;
            refused.ConnectTo("127.0.0.2", ((IPEndPoint)holder.Client.LocalEndPoint).Port);
            // The holder is closed only after ConnectTo, so the port is occupied during the
            // attempt.
            holder.Close();
            Assert.Equal(J_Socket.J_SocketStatus.DISCONNECTED, refusedStatus);
        }
    }
}
