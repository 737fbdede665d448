/*
 * Checks BaseRoutine.send_to_sap against a local HttpListener. One test answers "OK" and inspects
 * the posted XML body, and the other points at a port with nothing listening and expects "KO".
 * send_to_sap runs on a pool thread because it blocks until it gets the answer, while the test
 * itself serves the request. Within5s bounds every await.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class SapPostTests
    {
        [Fact]
        public async Task SendToSapPostsTheWholeObservationAndReturnsTheAnswer()
        {
            int port = Loopback.FreePort();
            string url = "http://127.0.0.1:" + port + "/sap/autoid/";
            // The tag id holds two EPCs split by "||". The body must list each one as its own
            // pmlcore:Tag, the first with scheme EPC_1.30 and the second with EPC_1.27.
            ReaderUnitMsgTagRead msg = new ReaderUnitMsgTagRead("3034257BF7194E4000000001||E2003412", "Reader1", "Unit1", "QUAI-SÜD", "OBSERVE");
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                // GetContextAsync is started before send_to_sap runs, so the listener is already
                // waiting when the request arrives.
                Task<HttpListenerContext> request = server.GetContextAsync();

                Task<string> answer = Task.Run(() => BaseRoutine.send_to_sap(msg.TagID, msg, "ARCSTATION1", url, "POST"));

                HttpListenerContext context = await Within5s(request);
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] ok = Encoding.ASCII.GetBytes("OK");
                context.Response.OutputStream.Write(ok, 0, ok.Length);
                context.Response.Close();

                Assert.Equal("OK", await Within5s(answer));
                Assert.Equal("POST", context.Request.HttpMethod);
                Assert.Contains("<pmluid:ID>ARCSTATION1</pmluid:ID>", body);
                Assert.Contains("<pmlcore:Command>OBSERVE</pmlcore:Command>", body);
                Assert.Contains("<pmluid:ID schemeID=\"EPC_1.30\">3034257BF7194E4000000001</pmluid:ID>", body);
                Assert.Contains("<pmluid:ID schemeID=\"EPC_1.27\">E2003412</pmluid:ID>", body);
                Assert.Equal(2, body.Split(new[] { "<pmlcore:Tag>" }, StringSplitOptions.None).Length - 1);
                // A non-ASCII reader id is posted whole: the length sent is the UTF-8 byte count.
                Assert.EndsWith("<ReaderID>QUAI-SÜD</ReaderID> </pmlcore:XML> </pmlcore:Data>\r\n </pmlcore:Observation> </pmlcore:Sensor>", body);
            }
        }

        [Fact]
        public void SendToSapAnswersKOWhenTheEndpointRefuses()
        {
            ReaderUnitMsgTagRead msg = new ReaderUnitMsgTagRead("E2003412", "Reader1", "Unit1", "DOOR-07", "OBSERVE");
            // FreePort gives a port nothing listens on, so the connection is refused and
            // send_to_sap answers "KO".
            string url = "http://127.0.0.1:" + Loopback.FreePort() + "/sap/autoid/";

            Assert.Equal("KO", BaseRoutine.send_to_sap(msg.TagID, msg, "ARCSTATION1", url, "POST"));
        }

        /// <summary>
        /// WhenAny completes with whichever task finishes first. If that is the delay, the Same
        /// check fails; otherwise the task's result is awaited.
        /// </summary>
        private static async Task<T> Within5s<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(5000)));
            return await task;
        }

    }
}
