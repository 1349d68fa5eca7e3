/*
 * Exercises the J_Networking HTTP classes against local test servers. NetworkTestServers.Start
 * brings up a plain or TLS server that answers each known path with "answer to " plus the path and
 * adds every request it gets to the given list. Each client test first makes its calls, then
 * checks the recorded requests in the order they were sent. The last test instead starts
 * J_HTTPServer on a free port and drives it with the framework's own HttpClient.
 */
using System.Collections.Generic;
using J_Networking;
using Xunit;

namespace Tests
{
    public class HttpTests
    {
        [Fact]
        public void HttpGetWithCredentialsAndPostWithHeadersReturnTheBody()
        {
            // Requests are recorded in sending order, so seen[0] is the GET and seen[1] the POST;
            // the header checks below depend on that order.
            List<SeenRequest> seen = new List<SeenRequest>();
            string server = NetworkTestServers.Start(false, seen);
            J_HTTPClient client = new J_HTTPClient();
            client.Initialise("alice", "secret");

            Assert.Equal("answer to /status", client.GetRequest(server + "/status", null));
            Assert.Equal("answer to /command", client.PostRequest(server + "/command", "power=on",
                new Dictionary<string, string> { { "X-Device", "matrix" } }));

            // The GET, seen[0], must carry a Basic Authorization header built from the pair given
            // to Initialise.
            Assert.Equal("Basic YWxpY2U6c2VjcmV0", seen[0].Headers["Authorization"]);
            Assert.Equal("POST", seen[1].Method);
            Assert.Equal("power=on", seen[1].Body);
            Assert.Equal("matrix", seen[1].Headers["X-Device"]);
        }

        [Fact]
        public void HttpGetSendsNoCredentialsUnlessBothAreSetAndA404GivesNull()
        {
            List<SeenRequest> seen = new List<SeenRequest>();
            string server = NetworkTestServers.Start(false, seen);
            J_HTTPClient client = new J_HTTPClient();
            // With the password null only one credential is set, so the GET must go out with no
            // Authorization header at all.
            client.Initialise("alice", null);

            Assert.Equal("answer to /open", client.GetRequest(server + "/open", null));
            // The server has no /missing path; its 404 must reach the caller as null from
            // GetRequest rather than as an exception.
            Assert.Null(client.GetRequest(server + "/missing", null));
            Assert.False(seen[0].Headers.ContainsKey("Authorization"));
        }

        [Fact]
        public void HttpsGetAndPostWithJsonAndUserAgentOverTls()
        {
            List<SeenRequest> seen = new List<SeenRequest>();
            string server = NetworkTestServers.Start(true, seen);
            J_HTTPSClient client = new J_HTTPSClient();
            client.Initialise("bob", "pw");

            Assert.Equal("answer to /secure", client.GetRequest(server + "/secure", null));
            // The fourth argument becomes the User-Agent header; the Content-Type is checked with
            // StartsWith because a charset may follow application/json.
            Assert.Equal("answer to /json", client.PostRequest(server + "/json", "{\"on\":true}", null, "Matrix/1.0"));
            Assert.Null(client.GetRequest(server + "/missing", null));

            Assert.Equal("Basic Ym9iOnB3", seen[0].Headers["Authorization"]);
            Assert.StartsWith("application/json", seen[1].Headers["Content-Type"]);
            Assert.Equal("Matrix/1.0", seen[1].Headers["User-Agent"]);
            Assert.Equal("{\"on\":true}", seen[1].Body);
        }

        [Fact]
        public void HttpServerPassesEachRequestToTheHandlerWhichAnswersIt()
        {
            int port = NetworkTestServers.FreeTcpPort();
            // The handler builds the reply from the request's path and body, so the returned text
            // proves both reached it.
            new J_HTTPServer().Initialise(port, (sender, args) =>
                args.Response.ContentString = "served " + args.Request.Path + " " + args.Request.ContentString);

            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            {
                System.Net.Http.HttpResponseMessage response = client.PostAsync("http://127.0.0.1:" + port + "/route",
                    new System.Net.Http.StringContent("1 2")).Result;
                Assert.Equal("served /route 1 2", response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
