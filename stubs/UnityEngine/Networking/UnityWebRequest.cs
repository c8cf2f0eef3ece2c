// Stand-in for UnityEngine.Networking (Unity 5.x API): UnityWebRequest with its download and upload
// handlers. Requests go out over HttpClient in the background; the AsyncOperation that Send returns is
// done when the answer is in. The UNITY_HOSTS environment variable ("host=address:port,...") points a
// host name at another address (plain HTTP there, the Host header keeping the name); every other URL
// goes where it names. file:// URLs and rooted paths are read from disk, as Unity reads local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // What a finished request brought back.
    internal sealed class HttpResult
    {
        public long code;
        public byte[] body = Array.Empty<byte>();
        public string error;
        public readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    internal static class Http
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false, UseProxy = false })
        { Timeout = Timeout.InfiniteTimeSpan };

        // UNITY_HOSTS as host -> "address:port".
        static Dictionary<string, string> Hosts() =>
            (Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2)).Where(p => p.Length == 2)
                .GroupBy(p => p[0].Trim().ToLowerInvariant()).ToDictionary(g => g.Key, g => g.Last()[1].Trim());

        // Runs on the thread pool, so a caller may even wait for it by polling on the main thread.
        public static Task<HttpResult> Start(string method, string url, List<KeyValuePair<string, string>> headers, byte[] body,
                                             string bodyType, CancellationToken cancel) =>
            Task.Run(() => Send(method, url, headers, body, bodyType, cancel)).ContinueWith(
                t => t.IsCompletedSuccessfully ? t.Result : new HttpResult { error = t.Exception?.InnerException?.Message ?? "Request aborted" },
                TaskScheduler.Default);

        static async Task<HttpResult> Send(string method, string url, List<KeyValuePair<string, string>> headers, byte[] body,
                                                  string bodyType, CancellationToken cancel)
        {
            var r = new HttpResult();
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(url))
                {
                    var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(new Uri(url).LocalPath) : url;
                    if (!File.Exists(path)) { r.error = "Cannot connect to destination host"; return r; }
                    r.body = await File.ReadAllBytesAsync(path, cancel).ConfigureAwait(false);
                    r.code = 200;
                    return r;
                }
                var uri = new Uri(url);
                var msg = new HttpRequestMessage(new HttpMethod(method), uri);
                if (Hosts().TryGetValue(uri.Host.ToLowerInvariant(), out var target))
                {
                    msg.RequestUri = new Uri("http://" + target + uri.PathAndQuery);
                    msg.Headers.Host = uri.IsDefaultPort ? uri.Host : uri.Authority;
                }
                if (body != null) msg.Content = new ByteArrayContent(body);
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { bodyType = h.Value; continue; }
                    msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (msg.Content != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", bodyType ?? "application/octet-stream");
                using var res = await client.SendAsync(msg, cancel).ConfigureAwait(false);
                r.code = (long)res.StatusCode;
                foreach (var h in res.Headers.NonValidated.Concat(res.Content.Headers.NonValidated))
                    r.headers[h.Key] = string.Join(", ", h.Value);
                r.body = await res.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { r.error = "Request aborted"; r.code = 0; }
            catch (HttpRequestException e)
            {
                r.code = 0;
                r.error = e.InnerException is System.Net.Sockets.SocketException s && s.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (Exception e) when (e is UriFormatException || e is IOException || e is UnauthorizedAccessException) { r.error = e.Message; r.code = 0; }
            return r;
        }
    }

    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

        sealed class Operation : AsyncOperation
        {
            internal UnityWebRequest owner;
            /// <summary>
            /// Progress jumps straight from 0 to 1 when the answer arrives. Unity's operation
            /// reports intermediate progress while data is transferred.
            /// </summary>
            public override float progress => owner.isDone ? 1f : 0f;
        }

        readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Operation operation;
        volatile HttpResult result;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone => result != null;
        public bool isError => result?.error != null;
        public string error => result?.error;
        public long responseCode => result?.code ?? -1;

        public void SetRequestHeader(string name, string value)
        {
            // The name is not checked here. Unity's SetRequestHeader throws ArgumentException for
            // a null or empty name, while this stub stores it.
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            requestHeaders.RemoveAll(h => h.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
            requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        // Header names match without regard to case; a header sent more than once gives its values
        // joined by ", ".
        public string GetResponseHeader(string name) => result != null && result.headers.TryGetValue(name, out var v) ? v : null;

        public AsyncOperation Send()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            operation = new Operation { owner = this };
            Http.Start(method, url ?? "", requestHeaders.ToList(), uploadHandler?.bytes, uploadHandler?.contentType, cancel.Token).ContinueWith(t =>
            {
                var r = t.Result;
                if (downloadHandler != null) downloadHandler.bytes = r.body;
                result = r;
                operation.isDoneValue = true;
            }, TaskScheduler.Default);
            return operation;
        }

        public void Abort() => cancel.Cancel();
        public void Dispose() => cancel.Cancel();
    }
}
