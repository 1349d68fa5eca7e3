// Stand-in for Crestron's SIMPL# SDK HTTP classes (Crestron.SimplSharp.Net.Http), which no registry
// serves: the client does its work on .NET's System.Net.Http, the server on HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Crestron.SimplSharp.Net.Http
{
    public enum RequestType
    {
        Get,
        Post
    }

    public class UrlParser
    {
        public UrlParser(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    public class HttpHeaders
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void SetHeaderValue(string name, string value)
        {
            Values[name] = value;
        }
    }

    public class HttpClientRequest
    {
        public HttpClientRequest()
        {
            Header = new HttpHeaders();
        }

        public HttpHeaders Header { get; private set; }
        public RequestType RequestType { get; set; }
        public string ContentString { get; set; }
        public bool KeepAlive { get; set; }
        public UrlParser Url { get; set; }
    }

    public class HttpClientResponse
    {
        public int Code { get; set; }
        public string ContentString { get; set; }
    }

    public class HttpException : Exception
    {
        public HttpException(string message, HttpClientResponse response) : base(message)
        {
            Response = response;
        }

        public HttpClientResponse Response { get; private set; }
    }

    public class HttpClient
    {
        public string UserName { get; set; }
        public string Password { get; set; }

        public string Get(string url)
        {
            HttpClientRequest request = new HttpClientRequest();
            request.Url = new UrlParser(url);
            return Dispatch(request).ContentString;
        }

        /// <summary>An error status throws HttpException carrying that status.</summary>
        public HttpClientResponse Dispatch(HttpClientRequest request)
        {
            WebRequester.Answer answer = WebRequester.Send(false, request.RequestType == RequestType.Post, request.Url.Url,
                UserName, Password, request.Header.Values, null, null, request.ContentString, request.KeepAlive);
            HttpClientResponse response = new HttpClientResponse { Code = answer.Code, ContentString = answer.Body };
            if (answer.Code >= 400)
                throw new HttpException("HTTP " + answer.Code, response);
            return response;
        }
    }

    /// <summary>The one request path that the HTTP and HTTPS stand-ins share.</summary>
    internal static class WebRequester
    {
        internal struct Answer
        {
            public int Code;
            public string Body;
        }

        internal static Answer Send(bool acceptAnyCertificate, bool post, string url, string userName, string password,
            Dictionary<string, string> headers, string contentType, string userAgent, string body, bool keepAlive)
        {
            System.Net.Http.SocketsHttpHandler handler = new System.Net.Http.SocketsHttpHandler();
            if (acceptAnyCertificate)
                handler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler))
            using (System.Net.Http.HttpRequestMessage message = new System.Net.Http.HttpRequestMessage(
                post ? System.Net.Http.HttpMethod.Post : System.Net.Http.HttpMethod.Get, url))
            {
                if (post)
                    message.Content = new System.Net.Http.StringContent(body ?? "");
                if (null != userName)
                    message.Headers.TryAddWithoutValidation("Authorization",
                        "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
                if (!string.IsNullOrEmpty(userAgent))
                    message.Headers.TryAddWithoutValidation("User-Agent", userAgent);
                message.Headers.ConnectionClose = !keepAlive;
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && null != message.Content)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                if (null != contentType && null != message.Content)
                    message.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(contentType);

                using (System.Net.Http.HttpResponseMessage response = client.Send(message))
                {
                    using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                    {
                        return new Answer { Code = (int)response.StatusCode, Body = reader.ReadToEnd() };
                    }
                }
            }
        }
    }

    public class HttpServerRequest
    {
        public string Path { get; internal set; }
        public string ContentString { get; internal set; }
    }

    public class HttpServerResponse
    {
        public HttpServerResponse()
        {
            Code = 200;
        }

        public int Code { get; set; }
        public string ContentString { get; set; }
    }

    public class OnHttpRequestArgs : EventArgs
    {
        public HttpServerRequest Request { get; internal set; }
        public HttpServerResponse Response { get; internal set; }
    }

    public delegate void OnHttpRequestHandler(object sender, OnHttpRequestArgs args);

    /// <summary>Serves Port on every local address; each request goes to OnHttpRequest.</summary>
    public class HttpServer
    {
        private HttpListener _listener;

        public int Port { get; set; }

        public event OnHttpRequestHandler OnHttpRequest;

        public int Open()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://*:" + Port + "/");
            _listener.Start();
            _listener.BeginGetContext(Serve, null);
            return 0;
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                return;
            }
            OnHttpRequestArgs args = new OnHttpRequestArgs { Response = new HttpServerResponse() };
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
            {
                args.Request = new HttpServerRequest
                {
                    Path = context.Request.Url.AbsolutePath,
                    ContentString = reader.ReadToEnd()
                };
            }
            OnHttpRequestHandler handler = OnHttpRequest;
            if (null != handler)
                handler(this, args);
            byte[] body = Encoding.UTF8.GetBytes(args.Response.ContentString ?? "");
            context.Response.StatusCode = args.Response.Code;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
