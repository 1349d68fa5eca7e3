/*
 * Tests J_WebSocket against the framework's WebSocket class or raw frame bytes, after
 * NetworkTestServers.AcceptWebSocket has answered the handshake. Connect wires the client's events
 * into queues and starts the client's connect. It answers the upgrade, optionally with frames in
 * the same write, and waits for CONNECTED. It then returns the client, the server side of the
 * stream, the raw upgrade request and the queues.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using J_Networking;
using Xunit;

namespace Tests
{
    public class WebSocketTests
    {
        private static (J_WebSocket Client, NetworkStream Stream, string Request, ConcurrentQueue<string> Received, ConcurrentQueue<J_Socket.J_SocketStatus> Statuses) Connect(int bufferSize, byte[] firstFrames)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            J_WebSocket client = new J_WebSocket();
            ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            ConcurrentQueue<J_Socket.J_SocketStatus> statuses = new ConcurrentQueue<J_Socket.J_SocketStatus>();
            client.DataRX += (s, data) => received.Enqueue(Encoding.ASCII.GetString(data));
            client.SocketStatusChange += (s, status) => statuses.Enqueue(status);

            client.ConnectTo("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, bufferSize, "/matrix");
            // Result blocks until the client's upgrade request has been read and answered; the
            // listener is stopped once that single client is accepted.
            var accepted = NetworkTestServers.AcceptWebSocket(listener, firstFrames).Result;
            listener.Stop();
            Assert.True(TestSupport.WaitUntil(() => statuses.Contains(J_Socket.J_SocketStatus.CONNECTED)));
            return (client, accepted.Stream, accepted.Request, received, statuses);
        }

        [Fact]
        public void UpgradesThenSendsMaskedFramesAndReceivesWholeMessagesOfEveryLength()
        {
            // A frame in the same chunk as the end of the upgrade answer is the first message.
            var link = Connect(100000, new byte[] { 0x81, 0x05, (byte)'f', (byte)'i', (byte)'r', (byte)'s', (byte)'t' });
            // Passing true for isServer makes the framework take the server side, reading the
            // client's masked frames; a zero keep-alive interval stops it sending pings of its
            // own.
            WebSocket server = WebSocket.CreateFromStream(link.Stream, true, null, TimeSpan.Zero);

            link.Client.SendData(Encoding.ASCII.GetBytes("hello"));
            link.Client.SendDataASync(Encoding.ASCII.GetBytes(new string('m', 300)));
            byte[] buffer = new byte[1000];
            WebSocketReceiveResult first = server.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
            Assert.Equal("hello", Encoding.ASCII.GetString(buffer, 0, first.Count));
            int count = 0;
            WebSocketReceiveResult part;
            // The 300-byte message may come back in several parts, so each read appends at count
            // until EndOfMessage.
            do
            {
                part = server.ReceiveAsync(new ArraySegment<byte>(buffer, count, buffer.Length - count), CancellationToken.None).Result;
                count += part.Count;
            } while (!part.EndOfMessage);
            Assert.Equal(300, count);

            // The lengths cover each payload size encoding: 5 fits the one-byte length, 300 needs
            // the 16-bit extended length and 70000 the 64-bit one; the 100000 buffer given to
            // Connect exceeds the largest.
            string medium = new string('a', 300), large = new string('b', 70000);
            server.SendAsync(Encoding.ASCII.GetBytes("short"), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            server.SendAsync(Encoding.ASCII.GetBytes(medium), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            server.SendAsync(Encoding.ASCII.GetBytes(large), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            // Three frames with the final flag set only on the last form one message, which the
            // client must deliver whole as "fragmented".
            server.SendAsync(Encoding.ASCII.GetBytes("frag"), WebSocketMessageType.Text, false, CancellationToken.None).Wait();
            server.SendAsync(Encoding.ASCII.GetBytes("ment"), WebSocketMessageType.Text, false, CancellationToken.None).Wait();
            server.SendAsync(Encoding.ASCII.GetBytes("ed"), WebSocketMessageType.Text, true, CancellationToken.None).Wait();

            Assert.True(TestSupport.WaitUntil(() => link.Received.Count == 5));
            // Five messages in order: the one sent with the handshake, three whole ones and the
            // reassembled fragments.
            Assert.Equal(new[] { "first", "short", medium, large, "fragmented" }, link.Received.ToArray());
            Assert.StartsWith("GET /matrix HTTP/1.1", link.Request);
        }

        [Fact]
        public void PingIsAnsweredPongIsReportedAndACloseFrameDisconnects()
        {
            var link = Connect(J_Socket.DEFAULT_BUFFERSIZE, new byte[0]);
            int pongs = 0;
            link.Client.OnPong += s => Interlocked.Increment(ref pongs);

            // 0x89 0x00 is an unmasked ping with no payload, which the client must answer with a
            // pong.
            link.Stream.Write(new byte[] { 0x89, 0x00 });
            // The expected pong is six bytes: 0x8A, then 0x80 for the mask bit with length 0, then
            // the four-byte masking key every client frame carries.
            byte[] pong = new byte[6];
            for (int read = 0; read < pong.Length;)
                read += link.Stream.Read(pong, read, pong.Length - read);
            Assert.Equal(0x8A, pong[0]);
            Assert.Equal(0x80, pong[1]);

            link.Client.SendPing();
            // Exactly ten bytes of the client's ping are read, and only the first is checked.
            byte[] ping = new byte[10];
            for (int read = 0; read < ping.Length;)
                read += link.Stream.Read(ping, read, ping.Length - read);
            Assert.Equal(0x89, ping[0]);
            // An empty pong from the server must raise OnPong once.
            link.Stream.Write(new byte[] { 0x8A, 0x00 });
            Assert.True(TestSupport.WaitUntil(() => pongs == 1));

            // An empty close frame by itself must move the client to DISCONNECTED and clear
            // IsConnected.
            link.Stream.Write(new byte[] { 0x88, 0x00 });
            Assert.True(TestSupport.WaitUntil(() => link.Statuses.LastOrDefault() == J_Socket.J_SocketStatus.DISCONNECTED));
            Assert.False(link.Client.IsConnected);
        }

        [Fact]
        public void ConnectToWithoutAPathThrows()
        {
            // The two-argument ConnectTo, which takes no path, is expected to throw
            // NotImplementedException.
            Assert.Throws<NotImplementedException>(() => new J_WebSocket().ConnectTo("127.0.0.1", 80));
        }
    }
}
