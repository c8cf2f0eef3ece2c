using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using biscuit.Data.Crypt;
using LitJson;

namespace Tests.GameServer
{
    /// <summary>
    /// Talks to the server stand-in as biscuit.Network.APIClient does in GK mode: the GK content type,
    /// bodies encoded under its key, the last Set-Cookie sent back verbatim (the fixed cookie before any),
    /// an answer decoded only when it comes with the GK content type.
    /// </summary>
    sealed class ServerClient : IDisposable
    {
        readonly HttpClient http = new HttpClient(new HttpClientHandler { UseCookies = false });
        readonly global::GameServer.Server server;
        public GK Key = new GK();
        public string Cookie = string.Empty;
        public string LastContentType;

        public ServerClient(global::GameServer.Server server)
        {
            this.server = server;
        }

        public string Root => "http://127.0.0.1:" + server.Port;

        /// <summary>An absolute URL of the game's host name, pointed at the stand-in as the player does.</summary>
        public string Local(string url) => url.Replace(server.BaseUrl, Root);

        public (HttpStatusCode status, JsonData json) Call(string method, string path, object body = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), Root + "/api/v1" + path);
            request.Headers.TryAddWithoutValidation("Cookie", Cookie.Length > 0 ? Cookie : "game=JalsaLia;");
            request.Headers.Add("X-APP-VERSION", "1.0.0");
            var bytes = body == null ? Array.Empty<byte>() : Key.Encode(Encoding.UTF8.GetBytes(body as string ?? JsonMapper.ToJson(body)));
            request.Content = new ByteArrayContent(bytes);
            request.Content.Headers.TryAddWithoutValidation("Content-Type", global::GameServer.Server.GkContentType);
            var response = http.Send(request);
            if (response.Headers.TryGetValues("Set-Cookie", out var cookies)) Cookie = string.Join(",", cookies);
            var data = response.Content.ReadAsByteArrayAsync().Result;
            LastContentType = response.Content.Headers.ContentType?.ToString();
            if (LastContentType == global::GameServer.Server.GkContentType) data = Key.Decode(data);
            return (response.StatusCode, JsonMapper.ToObject(Encoding.UTF8.GetString(data)));
        }

        public JsonData Ok(string method, string path, object body = null)
        {
            var (status, json) = Call(method, path, body);
            if (status != HttpStatusCode.OK) throw new InvalidDataException(method + " " + path + " answered " + status + ": " + json.ToJson());
            return json;
        }

        public byte[] Download(string url) => http.GetByteArrayAsync(Local(url)).Result;

        /// <summary>Registers (when uuid is new) and logs in, taking the session key as StartSceneController does.</summary>
        public JsonData Login(string uuid, bool register)
        {
            Key = new GK();
            if (register) Ok("POST", "/registrations", new { uuid });
            var session = Ok("POST", "/sessions", new { uuid });
            Key = new GK();
            Key.SetKey((string)session["gk_key"]);
            return session;
        }

        /// <summary>The values of a JSON object (an entity's dictionary).</summary>
        public static System.Collections.Generic.IEnumerable<JsonData> Values(JsonData obj) => System.Linq.Enumerable.Select(obj.Keys, k => obj[k]);

        public void Dispose() => http.Dispose();
    }
}
