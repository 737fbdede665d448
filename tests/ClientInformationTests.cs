/*
 * Tests ClientInformation's asynchronous REST request through ItemClient, which supplies the
 * request and records which callback ran and what it received. Both callbacks set one
 * ManualResetEvent for the test to wait on. One test serves a single request from a loopback
 * HttpListener that echoes the request; the other aims at a free port to reach the failure
 * callback.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EVTAVAN.ARC.Engine.Models;
using RestSharp;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class ClientInformationTests
    {
        /// <summary>The part a caller gives: the request to send and what to do with the answer.</summary>
        private class ItemClient : ClientInformation
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public string Body;
            public string Failure;

            /// <summary>
            /// The base constructor gets null for its first two arguments and the connection model
            /// as the third.
            /// </summary>
            public ItemClient(RestSharpConnectionModel model) : base(null, null, model) { }

            public override IRestRequest CreateClientRequestMessage(int parIntRequestSize)
            {
                // The request size goes into the query string, so the test can see it reach the
                // server.
                return new RestRequest("items?size=" + parIntRequestSize, Method.GET);
            }

            public override void AsyncReqSuccessCallback(IRestResponse restResponse)
            {
                Body = restResponse.Content;
                Done.Set();
            }

            public override void AsyncReqFailCallback(string failMessage)
            {
                Failure = failMessage;
                Done.Set();
            }
        }


        [Fact]
        public void SendClientRequestAsyncHandsTheBodyToTheSuccessCallback()
        {
            int port = Loopback.FreePort();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            try
            {
                // Answers one request with its path, query and Authorization header.
                server.BeginGetContext(ar =>
                {
                    try
                    {
                        HttpListenerContext ctx = server.EndGetContext(ar);
                        // The echoed body is the path with its query, a "|" separator, then the
                        // Authorization header.
                        byte[] body = Encoding.UTF8.GetBytes(ctx.Request.Url.PathAndQuery + "|" + ctx.Request.Headers["Authorization"]);
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                    catch (Exception)
                    {
                        // The listener was closed first.
                    }
                }, null);

                ItemClient client = new ItemClient(new RestSharpConnectionModel { Url = "http://127.0.0.1:" + port, UserID = "user", Password = "pw", Timeout = 5000 });
                client.SendClientRequestAsync(25);

                Assert.True(client.Done.WaitOne(10000), "no callback");
                Assert.Null(client.Failure);
                // Expects "Basic" plus the Base64 of "user:pw", showing UserID and Password are
                // sent as HTTP Basic credentials.
                Assert.Equal("/items?size=25|Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pw")), client.Body);
            }
            finally
            {
                // Closing the listener while the callback is still pending makes EndGetContext
                // throw, which the catch above absorbs.
                server.Close();
            }
        }

        [Fact]
        public void SendClientRequestAsyncToARefusedPortReachesTheFailCallback()
        {
            // Nothing listens on the free port, so the connection is expected to be refused; no
            // credentials are set.
            ItemClient client = new ItemClient(new RestSharpConnectionModel { Url = "http://127.0.0.1:" + Loopback.FreePort(), Timeout = 5000 });

            client.SendClientRequestAsync(1);

            Assert.True(client.Done.WaitOne(10000), "no callback");
            Assert.Null(client.Body);
            // A null Body together with a non-empty failure message shows that only the fail
            // callback ran.
            Assert.False(string.IsNullOrEmpty(client.Failure));
        }
    }
}
