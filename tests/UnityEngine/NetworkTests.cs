/*
 * Checks that web requests reach a local server and that downloaded zip bundles load as asset
 * bundles. Loopback listens on a free loopback port, answers each connection with what its
 * delegate returns and records the last request. While it lives, UNITY_HOSTS points the game's API
 * and CDN host names at that port, and Dispose clears it. Requester is a component whose coroutine
 * sends a JSON POST, so the tests can wait for it through the engine. Bundle builds an in-memory
 * zip from name and text pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using biscuit.Network;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests.UnityEngineStandIn
{
    // A loopback HTTP server (one request per connection) that answers with what the test hands it, and
    // the UNITY_HOSTS setting pointing the game's host names at it.
    sealed class Loopback : IDisposable
    {
        /// <summary>
        /// Headers are looked up case-insensitively, so Host and Content-Length are found however
        /// the client spells them.
        /// </summary>
        public sealed class Request { public string Method, Target, Body; public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); }
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back after Start.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Set by the server task for each request. The tests read it after their own request has
        /// finished.
        /// </summary>
        public Request Last;

        // answer: request -> (status, extra header lines, body)
        public Loopback(Func<Request, (int status, string headers, byte[] body)> answer)
        {
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Connections are handled one at a time. After Stop, the pending accept throws and the
            // loop returns.
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = await listener.AcceptTcpClientAsync(); } catch { return; }
                    using (c)
                    {
                        var s = c.GetStream();
                        var r = new Request();
                        // The request line holds method, target and version separated by spaces.
                        // Header lines follow until an empty line.
                        var line = ReadLine(s).Split(' ');
                        (r.Method, r.Target) = (line[0], line[1]);
                        // Splitting at the first colon only keeps colons inside a value, such as a
                        // port in Host.
                        for (var h = ReadLine(s); h.Length > 0; h = ReadLine(s)) { var kv = h.Split(':', 2); r.Headers[kv[0]] = kv[1].Trim(); }
                        // The body is read to exactly Content-Length bytes, or none if the header
                        // is absent. Read may return fewer bytes than asked for, hence the loop.
                        var body = new byte[r.Headers.TryGetValue("Content-Length", out var n) ? int.Parse(n) : 0];
                        for (int got = 0; got < body.Length;) got += s.Read(body, got, body.Length - got);
                        r.Body = Encoding.UTF8.GetString(body);
                        Last = r;
                        var (status, headers, data) = answer(r);
                        // Content-Length is always set from the body. Together with Connection:
                        // close and the using block closing the socket after the write, it marks
                        // where each response ends. The reason phrase is a fixed X.
                        var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\n{headers}Content-Length: {data.Length}\r\nConnection: close\r\n\r\n");
                        s.Write(head, 0, head.Length);
                        s.Write(data, 0, data.Length);
                    }
                }
            });
            // Both host names map to the same port, so API calls and downloads reach this one
            // server.
            Environment.SetEnvironmentVariable("UNITY_HOSTS", $"api.game.test=127.0.0.1:{port},cdn.game.test=127.0.0.1:{port}");
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            // Reads byte by byte up to LF and drops CR, so both CRLF and a bare LF end a line. At
            // the end of the stream it returns what it has. Each byte becomes one char, which fits
            // an ASCII request head.
            for (int b = s.ReadByte(); b >= 0 && b != '\n'; b = s.ReadByte()) if (b != '\r') sb.Append((char)b);
            return sb.ToString();
        }

        public void Dispose()
        {
            listener.Stop();
            // Removes the host mapping together with the server.
            Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
        }
    }

    public class Requester : MonoBehaviour
    {
        public UnityWebRequest request;
        public IEnumerator Post(string url, string body)
        {
            // The POST carries a JSON content type, a cookie header and the body as raw UTF-8.
            // Yielding Send's operation ends the coroutine once the request is done.
            request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
            request.SetRequestHeader("Content-Type", "application/json; charset=UTF-8");
            request.SetRequestHeader("Cookie", "game=JalsaLia;");
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
            request.downloadHandler = new DownloadHandlerBuffer();
            yield return request.Send();
        }
    }

    public class NetworkTests
    {
        public NetworkTests() { Engine.Reset(); }

        [Fact]
        public void AWebRequestToAListedHostReachesTheLoopbackServerAndReadsItsAnswer()
        {
            // Every target except /missing gets a 200 with a JSON body and two headers, which the
            // checks below read back.
            using var server = new Loopback(req => (req.Target == "/missing" ? 404 : 200,
                "Content-Type: application/x-gk-json\r\nSet-Cookie: session=42; Path=/\r\n", Encoding.UTF8.GetBytes("{\"ok\":true}")));
            var r = new GameObject("api").AddComponent<Requester>();
            r.StartCoroutine(r.Post("http://api.game.test/api/v1/sessions?x=1", "{\"uuid\":\"u\"}"));
            Assert.True(Engine.RunUntil(() => r.request.isDone, 10));
            Assert.False(r.request.isError);
            Assert.Equal(200, r.request.responseCode);
            Assert.Equal("{\"ok\":true}", r.request.downloadHandler.text);
            // Response headers are found whatever their case: SET-COOKIE finds Set-Cookie.
            Assert.Equal("session=42; Path=/", r.request.GetResponseHeader("SET-COOKIE"));
            Assert.Equal("application/x-gk-json", r.request.GetResponseHeader("Content-Type"));
            // The server sees the original host name in Host although the connection went to the
            // loopback port, and the query string stays in the target.
            Assert.Equal(("POST", "/api/v1/sessions?x=1", "api.game.test"), (server.Last.Method, server.Last.Target, server.Last.Headers["Host"]));
            Assert.Equal("game=JalsaLia;", server.Last.Headers["Cookie"]);
            Assert.Equal("application/json; charset=UTF-8", server.Last.Headers["Content-Type"]);
            Assert.Equal("{\"uuid\":\"u\"}", server.Last.Body);

            var www = new WWW("http://cdn.game.test/missing");
            // WWW completes without the frame loop running, so this busy wait ends. The 404 status
            // leads its error text.
            while (!www.isDone) { }
            Assert.StartsWith("404", www.error);

            // Mapping the host to port 1 makes the connection fail. The request ends with an error
            // and response code 0, and a second Send of the same request throws.
            Environment.SetEnvironmentVariable("UNITY_HOSTS", "api.game.test=127.0.0.1:1");
            var refused = new UnityWebRequest("http://api.game.test/x") { downloadHandler = new DownloadHandlerBuffer() };
            var op = refused.Send();
            Assert.True(Engine.RunUntil(() => op.isDone, 10));
            Assert.True(refused.isError);
            Assert.Equal(0, refused.responseCode);
            Assert.Throws<InvalidOperationException>(() => refused.Send());
        }

        static byte[] Bundle(params (string name, string text)[] files)
        {
            var m = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the archive is disposed. Disposing is
            // what writes out the finished zip, so ToArray must come after the using block.
            using (var zip = new ZipArchive(m, ZipArchiveMode.Create, true))
                foreach (var (name, text) in files)
                    using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(text);
            return m.ToArray();
        }

        [Fact]
        public void TheCodesDownloaderFetchesABundleWhoseTextAssetsLoadByName()
        {
            var zip = Bundle(("scenario/ep01.txt", "#title first"), ("scenario/ep02.bytes", "second"));
            // The server answers every request with the same zip.
            using var server = new Loopback(req => (200, "", zip));
            var agent = new GameObject("dl").AddComponent<DownloadAgent>();
            var queue = new DownloadQueue("http://cdn.game.test/bundles/scenario", "bundles/scenario");
            string got = null;
            bool complete = false;
            // The file callback receives the last part of the queue's path, "scenario". rowData
            // keeps the downloaded bytes.
            agent.AddQueue(queue, (q, file) => got = file);
            agent.SetCompleteCallback(() => complete = true);
            agent.StartDownload(null, null);
            Assert.True(Engine.RunUntil(() => complete, 10));
            Assert.Equal("scenario", got);
            Assert.True(queue.downloadComplete);

            var bundle = AssetBundle.LoadFromMemory(queue.rowData);
            // Asset names are the full entry paths. Contains and LoadAsset also accept the bare
            // name without folder or extension.
            Assert.Equal(new[] { "scenario/ep01.txt", "scenario/ep02.bytes" }, bundle.GetAllAssetNames());
            Assert.True(bundle.Contains("ep01"));
            Assert.Equal("#title first", bundle.LoadAsset<TextAsset>("ep01").text);
            var req = bundle.LoadAssetAsync<TextAsset>("scenario/ep02.bytes");
            Assert.True(req.isDone);
            Assert.Equal("second", ((TextAsset)req.asset).text);
            // An unknown name gives null, while a Sprite asked for under a text entry's name still
            // returns an object.
            Assert.Null(bundle.LoadAsset<TextAsset>("ep03"));
            Assert.NotNull(bundle.LoadAsset<Sprite>("ep01"));
            var text = bundle.LoadAsset<TextAsset>("ep01");
            // Unload(true) destroys assets already loaded, so the earlier TextAsset compares equal
            // to null. Bytes that aren't a zip give no bundle.
            bundle.Unload(true);
            Assert.True(text == null);
            Assert.Null(AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes("not a zip")));
        }
    }
}
