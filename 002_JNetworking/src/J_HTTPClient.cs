/*
 * Sends one-shot HTTP GET and POST requests through the Crestron HttpClient and returns the
 * response body as a string, or null when the request throws. The Initialise overloads store
 * credentials and a content type in fields that later requests read. GetRequest applies the
 * credentials only when both are set. Each request builds its own HttpClient, and exceptions are
 * logged through the debugger subsystem or the console instead of being passed to the caller.
 */
using System.Collections.Generic;

using Crestron.SimplSharp.CrestronSockets;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Describe;
using Crestron.SimplSharp.Net.Http;

namespace J_Networking
{
    public class J_HTTPClient
    {
        /// <summary>
        /// Static field initializers run before any instance is built, so DebugSystem already holds
        /// "J_HTTPClient" when this subsystem is created.
        /// </summary>
        J_Debug.J_Debugger.J_DebugSystem myDebugger = J_Debug.J_Debugger.CreateSubSystem(DebugSystem);
        public static string DebugSystem = "J_HTTPClient";


        /// <summary>
        /// Together with _password, a null value means requests are sent without credentials.
        /// </summary>
        private string _userName;
        private string _password;
        private string _contentType;


        /// <summary>
        /// Initialise an empty HTTP Client, needed for when we trigger from a HTTP device
        /// </summary>
        public void Initialise(string userName, string password)
        {
            _userName = userName;
            _password = password;  

        }

        public void Initialise(string userName, string password,string contentType)
        {
            _userName = userName;
            _password = password;
            _contentType = contentType;

        }

        /// <summary>
        /// Nulling both credentials makes every later GetRequest unauthenticated until another
        /// Initialise overload sets them again.
        /// </summary>
        public void Initialise(string contentType)
        {
            _userName = null;
            _password = null;
            _contentType = contentType;

        }

        /// <summary>
        /// Returns the body text of a successful GET. Any exception leaves result null, so a null
        /// return covers both a 404 and other failures.
        /// </summary>
        public string GetRequest(string url,Dictionary<string,string> headers)
        {
            string result = null;
            myDebugger.PrintLine("To Fetch: " + url);
            try
            {
                HttpClient httpClient = new HttpClient();
                // Both values must be non-null; setting only one of them sends the request with no
                // credentials.
                if(null != _userName && null != _password)
                {
                    httpClient.UserName = _userName ;
                    httpClient.Password = _password ;
                }
                result = httpClient.Get(url);
            }
            catch (HttpException e)
            {
                
                // A 404 is treated as a quiet miss: nothing is logged and the caller gets null.
                if (e.Response.Code != 404)
                {
                    myDebugger.PrintLine("Exception: " + e.ToString());

                }
            }
            catch (System.Exception e)
            {
                myDebugger.PrintLine("Exception: " + e.ToString());

            }
            return result;

        }

        /// <summary>
        /// Delegates to the full overload with no extra headers and no user agent.
        /// </summary>
        public string PostRequest(string url, string postData)
        {
           return PostRequest( url, postData, null, null);
        }

        public string PostRequest(string url, string postData, Dictionary<string, string> headers)
        {
            return PostRequest(url, postData, headers, null);
        }

        /// <summary>
        /// Builds a POST request with the given headers and body and dispatches it on a fresh
        /// client. Returns the response ContentString, or null if building or dispatching the
        /// request throws.
        /// </summary>
        public string PostRequest(string url, string postData,Dictionary<string,string> headers,string userAgent)
        {
            string result = null;
            myDebugger.PrintLine("To Fetch: " + url);

            byte[] data = System.Text.Encoding.ASCII.GetBytes(postData);

            try
            {

                HttpClientRequest poster = new HttpClientRequest();
                HttpClient httpClient = new HttpClient();
                CrestronConsole.PrintLine("PostRequest url" + url);
                // A null dictionary adds no custom headers. A key that appears again overwrites
                // the earlier value through SetHeaderValue.
                if (null != headers)
                {
                    foreach (KeyValuePair<string,string> kvp in headers)
                    {
                        poster.Header.SetHeaderValue(kvp.Key, kvp.Value);
                    }
                }
                poster.RequestType = RequestType.Post;
                poster.ContentString = postData;
                poster.KeepAlive = true;
                poster.Url = new UrlParser(url);
                HttpClientResponse resp;
                resp = httpClient.Dispatch(poster);
                myDebugger.PrintLine(resp.ContentString);
                result = resp.ContentString;
            }
            catch (HttpException e)
            {
                // Both branches log to the console; only the message text differs for a 404.
                if (e.Response.Code != 404)
                {
                    CrestronConsole.PrintLine("Exception: " + e.ToString());

                }else
                    CrestronConsole.PrintLine("Exception: 404  " + e.ToString());
            }
            catch (System.Exception e)
            {
                myDebugger.PrintLine("Exception: " + e.ToString());

            }
            return result;

        }



    }
}
