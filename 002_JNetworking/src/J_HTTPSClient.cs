/*
 * Wraps the Crestron HttpsClient for one-shot GET and POST calls that return the response body as
 * a string, or null when the call throws. The Initialise overloads store values in fields, and
 * GetRequest reads the stored credentials from them. Exceptions are logged and swallowed rather
 * than rethrown, so callers only ever see a string or null.
 */
namespace J_Networking
{
    using System;
    using System.Collections.Generic;
    using Crestron.SimplSharp;
    using Crestron.SimplSharp.Net;
    using Crestron.SimplSharp.Net.Https;
    using J_Debug;

    /// <summary>
    /// Holds credentials and content type between calls; every request builds a new HttpsClient and
    /// disposes of it, so no connection state is shared.
    /// </summary>
    public class J_HTTPSClient
    {
        /// <summary>
        /// The instance field below reads this value when each object is constructed, so changing
        /// it affects only instances created afterwards.
        /// </summary>
        public static string DebugSystem = "J_HTTPClient";
        private J_Debugger.J_DebugSystem myDebugger = J_Debugger.CreateSubSystem(DebugSystem);

        private string _userName = null;
        private string _password = null;
        private string _contentType = null;

        public void Initialise(string userName, string password)
        {
            _userName = userName;
            _password = password;
        }

        public void Initialise(string userName, string password, string contentType)
        {
            _userName = userName;
            _password = password;
            _contentType = contentType;
        }

        /// <summary>
        /// Clears any stored credentials, so later GetRequest calls are sent without a user name or
        /// password.
        /// </summary>
        public void Initialise(string contentType)
        {
            _userName = null;
            _password = null;
            _contentType = contentType;
        }



        public string GetRequest(string url, Dictionary<string, string> headers)
        {
            string content = null;

            myDebugger.PrintLine("To Fetch: " + url);

            try
            {
                using var client = new HttpsClient();

                // Credentials are applied only when both are set; a user name with a null password
                // sends neither.
                if(null != _userName && null != _password)
                {
                    client.UserName = _userName;
                    client.Password = _password;
                }

                // If Get throws, content keeps its initial null, and that null is what the caller
                // receives as the failure signal.
                content = client.Get(url);
            }
            catch (HttpsException ex)
            {
                // Response may be null, and then the comparison reads 404 != null, which is true,
                // so the exception is still logged; only a real 404 response stays silent.
                if(404 != ex.Response?.Code)
                {
                    myDebugger.PrintLine("Exception: " + ex);
                }
            }
            catch (Exception ex)
            {
                myDebugger.PrintLine("Exception: " + ex);
            }

            return content;
        }

        public string PostRequest(string url, string postData)
        {
            // Shorthand for a post with no extra headers and a null user agent.
            return PostRequest(url, postData, null, null);
        }

        public string PostRequest(string url, string postData, Dictionary<string, string> headers)
        {
            return PostRequest(url, postData, headers, null);
        }

        public string PostRequest(string url, string postData, Dictionary<string, string> headers, string userAgent)
        {            
            string content = null;

            myDebugger.PrintLine("To Fetch: " + url);

            // GetBytes sits outside the try, so a null postData throws ArgumentNullException to
            // the caller instead of returning null.
            byte[] dataToSend = System.Text.Encoding.ASCII.GetBytes(postData);

            try
            {
                HttpsClientRequest httpRequest = new HttpsClientRequest();

                using HttpsClient httpClient = new HttpsClient();                

                myDebugger.PrintLine("PostRequest url" + url);
                myDebugger.PrintLine("PostRequest postData" + postData);
                myDebugger.PrintLine("PostRequest userAgent" + userAgent);


                // A null headers dictionary is allowed; otherwise each entry becomes its own
                // HttpsHeader on the request.
                if (null != headers)
                {
                    foreach (var kvp in headers)
                    {
                        httpRequest.Header.AddHeader(new HttpsHeader(kvp.Key, kvp.Value));

                        myDebugger.PrintLine("PostRequest Key " + kvp.Key);
                    }
                }

               
                httpRequest.RequestType = RequestType.Post;              

                httpRequest.ContentString = postData;
                // Posts are always labelled application/json here, whatever body is passed in.
                httpRequest.Header.ContentType = "application/json";
                httpRequest.Url = new Crestron.SimplSharp.Net.Http.UrlParser(url);

                httpClient.UserAgent = userAgent;

                // Dispatch blocks until the response arrives; its ContentString becomes the return
                // value.
                HttpsClientResponse httpsResponse = httpClient.Dispatch(httpRequest);

                content =    httpsResponse.ContentString; 
 
            }
            catch (HttpsException ex)
            {
                // Unlike GetRequest, a 404 here is still printed, to the console rather than the
                // debugger; other codes are printed with the code in front of the exception.
                if (404 != ex.Response?.Code)
                {
                    CrestronConsole.PrintLine("Exception: " + ex.Response?.Code + " " + ex);
                }
                else
                {
                    CrestronConsole.PrintLine("Exception: 404  " + ex);
                }
            }
            catch (Exception ex)
            {           
                myDebugger.PrintLine("Exception: " + ex);
            }

            return content;
        } 
    }
}
