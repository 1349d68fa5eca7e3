/*
 * Provides loopback servers for the networking tests. One is a small HTTP server that records
 * every request it reads into a list the caller owns. The other answers a single WebSocket
 * handshake. Start binds an ephemeral port, runs an endless accept loop and hands each connection
 * to Serve on its own task. Serve may wrap the stream in TLS with the certificate SelfSigned made
 * for that server, then parses the request with ReadLine, appends it to the shared list under a
 * lock and writes a fixed reply. AcceptWebSocket reuses ReadLine for the upgrade headers and
 * returns the raw stream, so the test can then speak frames itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>A request as the test HTTP server read it.</summary>
    class SeenRequest
    {
        public string Method;
        public string Path;
        /// <summary>
        /// Header names compare case-insensitively, so the Content-Length lookup matches whatever
        /// case the client sent; a repeated header keeps only its last value.
        /// </summary>
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body;
    }

    static class NetworkTestServers
    {
        /// <summary>
        /// Binding port 0 makes the OS pick an unused loopback port, which is read back and
        /// released; nothing holds the port after Stop.
        /// </summary>
        public static int FreeTcpPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves one HTTP/1.1 request a connection on 127.0.0.1, over TLS with a self-signed
        /// certificate when tls is set. The path "/missing" answers 404; any other, 200 with the
        /// body "answer to PATH".
        /// </summary>
        public static string Start(bool tls, List<SeenRequest> seen)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // One certificate is made per server, before the accept loop, so every connection
            // presents the same one.
            X509Certificate2 certificate = tls ? SelfSigned() : null;
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    // Each connection is served on its own task, so a slow client does not hold up
                    // accepting the next one.
                    _ = Task.Run(() => Serve(client, certificate, seen));
                }
            });
            return (tls ? "https" : "http") + "://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void Serve(TcpClient client, X509Certificate2 certificate, List<SeenRequest> seen)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                if (null != certificate)
                {
                    SslStream ssl = new SslStream(stream);
                    // The TLS handshake completes before any request bytes are read, and the
                    // wrapped stream replaces the plain one for every read and write below.
                    ssl.AuthenticateAsServer(certificate);
                    stream = ssl;
                }
                SeenRequest request = new SeenRequest();
                // The request line is split on spaces, e.g. "POST /a HTTP/1.1" gives Method POST
                // and Path /a; a line with fewer than two parts makes start[1] throw.
                string[] start = ReadLine(stream).Split(' ');
                request.Method = start[0];
                request.Path = start[1];
                string line;
                while ((line = ReadLine(stream)).Length > 0)
                {
                    int colon = line.IndexOf(':');
                    request.Headers[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
                }
                // The body length comes only from Content-Length; without that header the body is
                // empty.
                byte[] body = new byte[request.Headers.ContainsKey("Content-Length") ? int.Parse(request.Headers["Content-Length"]) : 0];
                // Read may return fewer bytes than asked for, so the loop runs until the whole
                // body is in.
                for (int read = 0; read < body.Length;)
                    read += stream.Read(body, read, body.Length - read);
                request.Body = Encoding.UTF8.GetString(body);
                // Serve runs on several tasks at once, so additions to the shared list are
                // serialized here.
                lock (seen)
                    seen.Add(request);

                bool missing = request.Path == "/missing";
                // For example, path /x gives the body "answer to /x" with Content-Length 12, while
                // /missing gets a 404 with an empty body.
                byte[] content = Encoding.UTF8.GetBytes(missing ? "" : "answer to " + request.Path);
                byte[] head = Encoding.ASCII.GetBytes((missing ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
                    + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(content, 0, content.Length);
                stream.Flush();
            }
        }

        /// <summary>
        /// Reads one byte at a time up to LF, so nothing past the line is taken from the stream and
        /// the body or following frames stay intact. CR is dropped and each byte becomes one char.
        /// At end of stream it returns what it has, and an empty result ends the header loops.
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n')
            {
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }

        private static X509Certificate2 SelfSigned()
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
                }
            }
        }

        /// <summary>
        /// Accepts one WebSocket client on the listener and answers its upgrade request with 101
        /// and the accept key the protocol asks for, followed in the same write by firstFrames;
        /// returns the stream, now carrying frames.
        /// </summary>
        public static async Task<(NetworkStream Stream, string Request)> AcceptWebSocket(TcpListener listener, byte[] firstFrames)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            NetworkStream stream = client.GetStream();
            StringBuilder request = new StringBuilder();
            string line;
            while ((line = ReadLine(stream)).Length > 0)
                request.Append(line).Append('\n');
            string key = "";
            // The key header is matched case-insensitively; if it is absent, the key stays empty.
            foreach (string header in request.ToString().Split('\n'))
            {
                if (header.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                    key = header.Substring(18).Trim();
            }
            // The accept value is the Base64 of the SHA-1 of the client key joined with the fixed
            // GUID the WebSocket handshake defines.
            string accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            // The frames are appended to the 101 answer so both go out in one write, which makes a
            // frame arrive in the same chunk as the end of the handshake.
            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n").Concat(firstFrames).ToArray();
            await stream.WriteAsync(answer, 0, answer.Length);
            return (stream, request.ToString());
        }
    }
}
