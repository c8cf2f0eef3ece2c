/*
 * Checks that APIClient encrypts request bodies with GK, first under the built-in key and then
 * under the session key handed out at login, against an in-process HTTP server that makes the same
 * switch. The server decodes each body with its own GK, records the content type and plaintext,
 * and answers encoded. It changes its key to "session-1" just after encoding the /sessions reply,
 * so client and server move to the new key at the same point. Post runs the engine until the
 * response callback fires, and Engine.Reset gives each test a fresh engine.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using biscuit.Data.Crypt;
using biscuit.Network;
using UnityEngine;
using Xunit;

namespace Tests.Network
{
    public class GkApiTests
    {
        public GkApiTests() { Engine.Reset(); }

        // A server that reads each body under the key it holds, answers under it, and takes the
        // session key it hands out on /sessions.
        sealed class Server : System.IDisposable
        {
            public readonly List<string> Received = new List<string>();
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Created without SetKey, so the first request decodes only if the client's built-in
            /// API key matches what a fresh GK holds.
            /// </summary>
            readonly GK key = new GK();
            public readonly string Url;

            public Server()
            {
                // Binding to port 0 lets the OS choose a free port, which is released again so
                // HttpListener can take it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // Serve loops in the background until Dispose closes the listener, which makes
                // GetContextAsync throw and ends the loop.
                Task.Run(Serve);
            }

            public void Dispose() => listener.Close();

            async Task Serve()
            {
                while (true)
                {
                    var ctx = await listener.GetContextAsync();
                    var body = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(body);
                    string json;
                    // A body that does not decode under the server's current key is recorded as
                    // "undecodable" instead of stopping the server, so a key mismatch shows up in
                    // Received.
                    try { json = Encoding.UTF8.GetString(key.Decode(body.ToArray())); }
                    catch (InvalidDataException) { json = "undecodable"; }
                    // Serve runs on a different thread from the test, hence the lock.
                    lock (Received) Received.Add(ctx.Request.ContentType + " " + json);
                    var session = ctx.Request.Url.AbsolutePath.EndsWith("/sessions");
                    // The reply is encoded before the key changes, so the /sessions answer still
                    // uses the old key and only later requests use "session-1".
                    var answer = key.Encode(Encoding.UTF8.GetBytes(session ? "{\"gk_key\":\"session-1\"}" : "{\"ok\":true}"));
                    if (session) key.SetKey("session-1");
                    ctx.Response.ContentType = "application/x-gk-json";
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
            }
        }

        static string Post(string action, string body)
        {
            string answer = null;
            // Success stores the response text and failure stores "failed " plus the response
            // code, so a failed call still ends the wait.
            APIClient.Instance.Post(action, body, s => answer = s, e => answer = "failed " + e.responseCode);
            // RunUntil ticks the engine until the answer is set, with 10 as its limit; a false
            // result fails the test.
            Assert.True(Engine.RunUntil(() => answer != null, 10));
            return answer;
        }

        [Fact]
        public void ApiBodiesGoUnderTheBuiltInKeyThenTheSessionKey()
        {
            using var server = new Server();
            // The order matters: initialize Y3GK, give APIClient its API crypter, choose GK
            // encryption, then point it at the server's "api" path.
            Y3GK.Instance.Initialize();
            var api = APIClient.Instance;
            api.SetGk(Y3GK.Instance.GetApiCrypter());
            api.CryptType = CRYPT_TYPE.GK;
            api.EndPoint = server.Url + "api";

            var login = Post("/sessions", "{\"uuid\":\"u1\"}");
            Assert.Equal("{\"gk_key\":\"session-1\"}", login);
            // Handing over the session key switches the client to match the server, which switched
            // when it sent the reply.
            Y3GK.Instance.SetKey(LitJson.JsonMapper.ToObject(login)["gk_key"].ToString(), true);
            Assert.Equal("{\"ok\":true}", Post("/my/profile", "{\"n\":2}"));

            // Back on the built-in key, neither side reads the other.
            Y3GK.Instance.ResetKey();
            // After ResetKey the client is back on the built-in key while the server stays on
            // "session-1". The server cannot decode this body, and its reply does not decode on
            // the client, so the result contains "A029" instead of JSON.
            Assert.Contains("\"A029\"", Post("/my/profile", "{\"n\":3}"));
            // Received lists bodies in arrival order, and the third one shows the server could not
            // read the reset client's body.
            Assert.Equal(new[] { "application/x-gk-json {\"uuid\":\"u1\"}", "application/x-gk-json {\"n\":2}", "application/x-gk-json undecodable" },
                         server.Received);

            // The binary crypter keeps the bundle key whatever the API key does.
            var lhb = new GK();
            lhb.SetKey(LHBParam.YUYUYU.key, LHBParam.YUYUYU.iv);
            var manifest = Encoding.UTF8.GetBytes("{\"bundles\":[]}");
            // Whatever the API key does, bytes from the binary crypter still decode with a GK set
            // to the LHB bundle key and IV.
            Assert.Equal(manifest, lhb.Decode(Y3GK.Instance.GetBinaryCrypter().Encode(manifest)));
        }
    }
}
