// Stand-in for Crestron's SIMPL# SDK HTTPS classes (Crestron.SimplSharp.Net.Https), which no registry
// serves, on .NET's System.Net.Http. It accepts whatever certificate the server shows, because the
// code that uses it sets no peer check.
using System;
using System.Collections.Generic;
using Crestron.SimplSharp.Net.Http;

namespace Crestron.SimplSharp.Net.Https
{
    public enum RequestType
    {
        Get,
        Post
    }

    public class HttpsHeader
    {
        public HttpsHeader(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public class HttpsHeaders
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string ContentType { get; set; }

        public void AddHeader(HttpsHeader header)
        {
            Values[header.Name] = header.Value;
        }
    }

    public class HttpsClientRequest
    {
        public HttpsClientRequest()
        {
            Header = new HttpsHeaders();
        }

        public HttpsHeaders Header { get; private set; }
        public RequestType RequestType { get; set; }
        public string ContentString { get; set; }
        public UrlParser Url { get; set; }
    }

    public class HttpsClientResponse
    {
        public int Code { get; set; }
        public string ContentString { get; set; }
    }

    public class HttpsException : Exception
    {
        public HttpsException(string message, HttpsClientResponse response) : base(message)
        {
            Response = response;
        }

        public HttpsClientResponse Response { get; private set; }
    }

    public class HttpsClient : IDisposable
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserAgent { get; set; }

        public string Get(string url)
        {
            HttpsClientRequest request = new HttpsClientRequest();
            request.Url = new UrlParser(url);
            return Dispatch(request).ContentString;
        }

        /// <summary>An error status throws HttpsException carrying that status.</summary>
        public HttpsClientResponse Dispatch(HttpsClientRequest request)
        {
            WebRequester.Answer answer = WebRequester.Send(true, request.RequestType == RequestType.Post, request.Url.Url,
                UserName, Password, request.Header.Values, request.Header.ContentType, UserAgent, request.ContentString, true);
            HttpsClientResponse response = new HttpsClientResponse { Code = answer.Code, ContentString = answer.Body };
            if (answer.Code >= 400)
                throw new HttpsException("HTTPS " + answer.Code, response);
            return response;
        }

        /// <summary>Each Dispatch closes its own connection when it ends, so nothing is left to release.</summary>
        public void Dispose()
        {
        }
    }
}
