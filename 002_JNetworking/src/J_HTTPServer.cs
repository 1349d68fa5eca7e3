/*
 * Hosts a Crestron HttpServer: the constructor creates it, and Initialise sets the port, attaches
 * the caller's request handler and opens it, so requests reach the handler only after Initialise.
 */
using Crestron.SimplSharp.Net.Http;

namespace J_Networking
{
    public class J_HTTPServer
    {
        J_Debug.J_Debugger.J_DebugSystem myDebugger = J_Debug.J_Debugger.CreateSubSystem(DebugSystem);
        public static string DebugSystem = "J_HTTPServer";

        HttpServer _server; 
        public J_HTTPServer()
        {
            _server = new HttpServer();
        }
        public void Initialise(int portNum, OnHttpRequestHandler handler)
        {
            this._server.Port = portNum;
            this._server.OnHttpRequest += handler;
            this._server.Open();
        }
    }
}
