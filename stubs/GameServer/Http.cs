// Stand-in of the game's server: the HTTP/1.1 transport, on a TcpListener bound to 127.0.0.1. Any Host
// header is accepted (the client names the game's host, which the player points at this port). One
// request per connection; the answer closes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public class HttpRequest
    {
        public string Method;
        public string Path;
        public string Query = string.Empty;
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = Array.Empty<byte>();

        public string Header(string name) => Headers.TryGetValue(name, out var v) ? v : null;
    }

    public class HttpResponse
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=UTF-8";
        public readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body = Array.Empty<byte>();
    }

    class HttpHost
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Func<HttpRequest, HttpResponse> handle;
        CancellationTokenSource stop;

        public HttpHost(Func<HttpRequest, HttpResponse> handle)
        {
            this.handle = handle;
        }

        /// <summary>
        /// Port 0 lets the system pick a free port, so this reads the bound port only after Start;
        /// before Start it gives 0.
        /// </summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            stop = new CancellationTokenSource();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            stop?.Cancel();
            listener.Stop();
        }

        async Task AcceptLoop()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(stop.Token);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var request = Read(stream);
                    if (request == null) return;
                    HttpResponse response;
                    try
                    {
                        response = handle(request);
                    }
                    catch (Exception e)
                    {
                        response = new HttpResponse { Status = 500, Body = Encoding.UTF8.GetBytes(e.ToString()), ContentType = "text/plain" };
                    }
                    Write(stream, response);
                }
                catch (IOException)
                {
                }
            }
        }

        static string ReadLine(Stream stream)
        {
            var line = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r') line.Add((byte)b);
            }
            return b < 0 && line.Count == 0 ? null : Encoding.ASCII.GetString(line.ToArray());
        }

        static HttpRequest Read(Stream stream)
        {
            var first = ReadLine(stream);
            if (string.IsNullOrEmpty(first)) return null;
            var parts = first.Split(' ');
            var request = new HttpRequest { Method = parts[0].ToUpperInvariant() };
            var target = parts.Length > 1 ? parts[1] : "/";
            if (target.StartsWith("http://") || target.StartsWith("https://")) target = new Uri(target).PathAndQuery;
            int q = target.IndexOf('?');
            request.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
            if (q >= 0) request.Query = target.Substring(q + 1);
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (string.Equals(request.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
            }
            if (string.Equals(request.Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                var body = new MemoryStream();
                int size;
                while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0)
                {
                    body.Write(ReadExactly(stream, size));
                    ReadLine(stream);
                }
                while (!string.IsNullOrEmpty(ReadLine(stream))) { }
                request.Body = body.ToArray();
            }
            else if (int.TryParse(request.Header("Content-Length"), out var length) && length > 0)
            {
                request.Body = ReadExactly(stream, length);
            }
            return request;
        }

        static byte[] ReadExactly(Stream stream, int length)
        {
            var buffer = new byte[length];
            stream.ReadExactly(buffer, 0, length);
            return buffer;
        }

        static void Write(Stream stream, HttpResponse response)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
            head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
            head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
            foreach (var h in response.Headers) head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            head.Append("Connection: close\r\n\r\n");
            var bytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(response.Body, 0, response.Body.Length);
            stream.Flush();
        }

        static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 402: return "Payment Required";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 409: return "Conflict";
                case 422: return "Unprocessable Entity";
                default: return status >= 500 ? "Internal Server Error" : "Status";
            }
        }
    }
}
