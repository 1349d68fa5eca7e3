// Stand-in for the DalvaRix matrix switch, a device: a console program that listens on 127.0.0.1
// at the port it is given and answers one connection at a time through MatrixSwitch.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DalvaRixSwitch
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out port))
            {
                Console.WriteLine("Usage: DalvaRixSwitch PORT [MODEL]   (MODEL H2X has 16 outputs, any other 4)");
                return 1;
            }
            string model = args.Length == 2 ? args[1] : "";
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Switch " + model + " listening on 127.0.0.1:" + port);
            Serve(listener, new MatrixSwitch(model));
            return 0;
        }

        /// <summary>Answers each connection in turn until the listener stops.</summary>
        public static void Serve(TcpListener listener, MatrixSwitch matrix)
        {
            byte[] buffer = new byte[4096];
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                using (client)
                {
                    Console.WriteLine("Switch: connection from " + client.Client.RemoteEndPoint);
                    NetworkStream stream = client.GetStream();
                    try
                    {
                        int count;
                        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            byte[] answer = Encoding.ASCII.GetBytes(matrix.Receive(Encoding.ASCII.GetString(buffer, 0, count)));
                            stream.Write(answer, 0, answer.Length);
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    Console.WriteLine("Switch: connection closed");
                }
            }
        }
    }
}
