/*
 * Chooses an action from the first argument and checks how many arguments it has: an HTTP or HTTPS
 * get or post, a small HTTP echo server, an interactive TCP, UDP or WebSocket session, or the
 * DALVARIX module run through ModuleHost. A wrong count breaks out of the switch to print the
 * usage and return 1. The three socket verbs share RunSocket, which sends typed lines until
 * standard input ends and then disconnects.
 */
using System;
using System.Text;
using System.Threading;
using J_Networking;

namespace Example
{
    /// <summary>
    /// Shows the libraries from the command line; each verb prints what comes back.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments the verb is empty, which falls through to the usage.
            string verb = args.Length > 0 ? args[0] : "";
            switch (verb)
            {
                case "get":
                    // Either a URL alone or a URL followed by a user and a password.
                    if (args.Length != 2 && args.Length != 4)
                        break;
                    Print(args[1].StartsWith("https://")
                        ? HttpsClient(args).GetRequest(args[1], null)
                        : HttpClient(args).GetRequest(args[1], null));
                    return 0;
                case "post":
                    if (args.Length != 3)
                        break;
                    Print(args[1].StartsWith("https://")
                        ? new J_HTTPSClient().PostRequest(args[1], args[2])
                        : new J_HTTPClient().PostRequest(args[1], args[2]));
                    return 0;
                case "serve":
                    if (args.Length != 2)
                        break;
                    new J_HTTPServer().Initialise(int.Parse(args[1]), (sender, request) =>
                    {
                        Console.WriteLine("Request: " + request.Request.Path + " " + request.Request.ContentString);
                        // The reply echoes the request: POST /a with body "x" answers "/a x".
                        request.Response.ContentString = request.Request.Path + " " + request.Request.ContentString;
                    });
                    Console.WriteLine("Serving on port " + args[1] + "; Ctrl+C stops");
                    // Requests are served on callbacks, so the main thread only has to stay alive.
                    Thread.Sleep(Timeout.Infinite);
                    return 0;
                case "tcp":
                    if (args.Length != 3)
                        break;
                    // The port is parsed inside the lambda, after RunSocket has subscribed its
                    // handlers, so a non-numeric port throws at that point.
                    RunSocket(new J_TCPClient(), s => s.ConnectTo(args[1], int.Parse(args[2])), null);
                    return 0;
                case "udp":
                    if (args.Length != 3)
                        break;
                    RunSocket(new J_UDP(), s => s.ConnectTo(args[1], int.Parse(args[2])), null);
                    return 0;
                case "ws":
                    if (args.Length != 4)
                        break;
                    J_WebSocket webSocket = new J_WebSocket();
                    webSocket.OnPong += s => Console.WriteLine("OnPong");
                    // An empty typed line sends a ping instead of empty data.
                    RunSocket(webSocket, s => webSocket.ConnectTo(args[1], int.Parse(args[2]), args[3]), webSocket.SendPing);
                    return 0;
                case "module":
                    if (args.Length != 4)
                        break;
                    RunModule(args[1], args[2], args[3]);
                    return 0;
            }
            Console.WriteLine("Usage: get URL [USER PASSWORD] | post URL DATA | serve PORT | tcp HOST PORT | udp HOST PORT | ws HOST PORT PATH | module IP PORT MODEL");
            return 1;
        }

        /// <summary>
        /// Starts the DALVARIX module as its host does, prints each output join as it changes and
        /// takes typed lines that set inputs.
        /// </summary>
        private static void RunModule(string ipAddress, string port, string model)
        {
            ModuleHost host = new ModuleHost();
            // Trimming the trailing CR LF keeps TX lines to the switch on one console line; the
            // handler is added before Start, so start-up outputs are printed as well.
            host.Module.OutputChanged += (kind, join, value) => Console.WriteLine(kind + " output " + join + " = " + value.TrimEnd('\r', '\n'));
            host.Start(ipAddress, port, model);
            string line;
            // ReadLine returns null at the end of input, which ends the session.
            while ((line = Console.ReadLine()) != null)
            {
                string error = host.Command(line);
                if (null != error)
                    Console.WriteLine(error);
            }
        }

        private static J_HTTPClient HttpClient(string[] args)
        {
            J_HTTPClient client = new J_HTTPClient();
            // Credentials are set only in the four-argument form.
            if (args.Length == 4)
                client.Initialise(args[2], args[3]);
            return client;
        }

        private static J_HTTPSClient HttpsClient(string[] args)
        {
            J_HTTPSClient client = new J_HTTPSClient();
            if (args.Length == 4)
                client.Initialise(args[2], args[3]);
            return client;
        }

        private static void Print(string result)
        {
            // A null result is printed as the word "null".
            Console.WriteLine(result ?? "null");
        }

        /// <summary>
        /// Prints status changes and RX, and sends each typed line; an empty line calls onEmptyLine
        /// when one is given.
        /// </summary>
        private static void RunSocket(J_Socket socket, Action<J_Socket> connect, Action onEmptyLine)
        {
            socket.SocketStatusChange += (s, status) => Console.WriteLine("Status: " + status);
            socket.DataRX += (s, data) => Console.WriteLine("RX: " + Encoding.ASCII.GetString(data));
            socket.DataTX += (s, count) => Console.WriteLine("TX: " + count + " bytes");
            // Handlers are attached before connecting so that the first status changes are
            // printed.
            connect(socket);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // An empty line with no onEmptyLine is sent as zero bytes.
                if (line.Length == 0 && null != onEmptyLine)
                    onEmptyLine();
                else
                    socket.SendData(Encoding.ASCII.GetBytes(line));
            }
            // Reached only after standard input ends.
            socket.Disconnect();
        }
    }
}
