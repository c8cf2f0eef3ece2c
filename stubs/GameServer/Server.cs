// Stand-in of the game's server: HTTP on
// 127.0.0.1, the paths of Y3/Entities/BaseEntity.cs under /api/v1, bodies GK-encoded both ways
// (Content-Type application/x-gk-json), a session cookie, and answers computed from
// the user's state and the master data. Calls before login go under the client's built-in key (new GK());
// after POST /sessions, under the session's gk_key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using biscuit.Data.Crypt;
using LitJson;

namespace GameServer
{
    /// <summary>An error answer: {"error":{"code","message","status"}} with the HTTP status.</summary>
    public class ApiError : Exception
    {
        public readonly int Status;
        public readonly string Code;

        public ApiError(int status, string code, string message) : base(message)
        {
            Status = status;
            Code = code;
        }
    }

    /// <summary>One API call as a handler sees it.</summary>
    public class Call
    {
        public HttpRequest Request;
        public Match Match;
        public JsonData Body;
        public User User;
        /// <summary>A Set-Cookie header for the answer (POST /sessions).</summary>
        public string SetCookie;

        /// <summary>The number in the path at group i ({0}, {1}... of the client's config paths).</summary>
        public long Id(int i = 1) => long.Parse(Match.Groups[i].Value);
        public string Segment(int i = 1) => Match.Groups[i].Value;
    }

    public partial class Server : IDisposable
    {
        public const string GkContentType = "application/x-gk-json";
        public const string SessionCookie = "_y3_session";

        /// <summary>The host name the client is built with (ApplicationInitialize: http://app.gameserver.example/api/v1).</summary>
        public string HostName = "app.gameserver.example";
        /// <summary>The clock of the game days, stamina and checkins; a test may set it.</summary>
        public Func<DateTimeOffset> Clock = () => DateTimeOffset.Now;

        public readonly string StateFolder;
        public readonly MasterData Master;
        public State State;
        readonly HttpHost host;
        readonly object gate = new object();
        readonly List<(string method, Regex path, Func<Call, JsonData> handler, bool preLogin)> routes =
            new List<(string, Regex, Func<Call, JsonData>, bool)>();
        /// <summary>Live sessions: cookie value → user id. Sessions end with the process; the client logs in again on 401.</summary>
        readonly Dictionary<string, long> sessions = new Dictionary<string, long>();

        public Server(string stateFolder)
        {
            StateFolder = stateFolder;
            Master = new MasterData();
            State = State.Load(stateFolder);
            host = new HttpHost(Handle);
            RouteBoot();
            RouteHome();
            RouteResources();
            RouteFeatures();
        }

        public int Port => host.Port;

        public void Start() => host.Start();

        public void Stop() => host.Stop();

        public void Dispose()
        {
            Stop();
            Master.Dispose();
        }

        public string BaseUrl => "http://" + HostName;

        void Route(string method, string pattern, Func<Call, JsonData> handler, bool preLogin = false)
        {
            routes.Add((method, new Regex("^/api/v1" + pattern + "/?$"), handler, preLogin));
        }

        HttpResponse Handle(HttpRequest request)
        {
            lock (gate)
            {
                var file = ServeFile(request);
                if (file != null) return file;
                GK key = null;
                try
                {
                    var maintenance = Setting("maintenance");
                    if (maintenance.Length > 0) throw new ApiError(503, "S2000", maintenance);
                    foreach (var (method, path, handler, preLogin) in routes)
                    {
                        var match = path.Match(request.Path);
                        if (!match.Success || method != request.Method) continue;
                        var call = new Call { Request = request, Match = match };
                        var sessionUser = SessionUser(request, out var sessionKey);
                        key = sessionKey ?? new GK();
                        call.Body = ReadBody(request, sessionKey, ref key);
                        call.User = sessionUser;
                        if (!preLogin && call.User == null) throw new ApiError(401, "E0401", "session expired");
                        var result = handler(call);
                        State.Save(StateFolder);
                        var response = Answer(request, 200, result.ToJson(), key);
                        if (call.SetCookie != null) response.Headers.Add(new KeyValuePair<string, string>("Set-Cookie", call.SetCookie));
                        return response;
                    }
                    throw new ApiError(404, "E0404", "no such api: " + request.Method + " " + request.Path);
                }
                catch (ApiError e)
                {
                    var error = Obj("error", Obj("code", e.Code, "message", e.Message, "status", e.Status));
                    return Answer(request, e.Status, error.ToJson(), null);
                }
            }
        }

        /// <summary>
        /// GK-encoded under the key the call came under, as the client (in GK mode for every API call,
        /// ApplicationInitialize's use_gk) reads it; plain when the call declares another content type (the
        /// client without GK). A bodiless GET carries no content type. Errors go as plain JSON, so that a
        /// client holding another key still reads them.
        /// </summary>
        static HttpResponse Answer(HttpRequest request, int status, string json, GK key)
        {
            var response = new HttpResponse { Status = status, Body = Encoding.UTF8.GetBytes(json) };
            var type = request.Header("Content-Type");
            if (key != null && (type == null || type == GkContentType))
            {
                response.ContentType = GkContentType;
                response.Body = key.Encode(response.Body);
            }
            return response;
        }

        /// <summary>
        /// The body as JSON. A GK body is tried under the session's key first, then under the built-in key
        /// (the client resets to it before logging in again); key becomes the one that fits.
        /// </summary>
        static JsonData ReadBody(HttpRequest request, GK sessionKey, ref GK key)
        {
            var bytes = request.Body;
            if (bytes.Length > 0 && request.Header("Content-Type") == GkContentType)
            {
                bytes = null;
                foreach (var candidate in new[] { sessionKey, new GK() })
                {
                    if (candidate == null) continue;
                    try
                    {
                        bytes = candidate.Decode(request.Body);
                        key = candidate;
                        break;
                    }
                    catch (System.IO.InvalidDataException)
                    {
                    }
                }
                if (bytes == null) throw new ApiError(400, "E0400", "body not readable under the session's key");
            }
            var text = Encoding.UTF8.GetString(bytes).Trim();
            if (text.Length == 0) return Obj();
            try
            {
                return JsonMapper.ToObject(text);
            }
            catch (JsonException)
            {
                throw new ApiError(400, "E0400", "body is not JSON");
            }
        }

        User SessionUser(HttpRequest request, out GK key)
        {
            key = null;
            var cookie = request.Header("Cookie") ?? string.Empty;
            foreach (var part in cookie.Split(';'))
            {
                var pair = part.Split('=', 2);
                if (pair.Length == 2 && pair[0].Trim() == SessionCookie && sessions.TryGetValue(pair[1].Trim(), out var id))
                {
                    var user = State.ById(id);
                    if (user == null) return null;
                    key = new GK();
                    key.SetKey(user.SessionKey);
                    return user;
                }
            }
            return null;
        }

        /// <summary>Opens a session for user: a new gk_key and the cookie the client will send back.</summary>
        string OpenSession(User user, Call call, out string sessionId)
        {
            foreach (var old in sessions.Where(s => s.Value == user.Id).Select(s => s.Key).ToList()) sessions.Remove(old);
            sessionId = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            user.SessionKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            sessions[sessionId] = user.Id;
            call.SetCookie = SessionCookie + "=" + sessionId + "; path=/";
            return user.SessionKey;
        }

        public long Now => Clock().ToUnixTimeSeconds();

        /// <summary>The game day: days change at 04:00 local time, as HomeSceneRootController.CheckUpdateDate counts them.</summary>
        public string GameDay(DateTimeOffset? at = null) => (at ?? Clock()).ToLocalTime().AddHours(-4).ToString("yyyy-MM-dd");

        // JSON building ----------------------------------------------------------------------------

        /// <summary>An object from name, value pairs.</summary>
        public static JsonData Obj(params object[] pairs)
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Object);
            for (int i = 0; i + 1 < pairs.Length; i += 2) data[(string)pairs[i]] = J(pairs[i + 1]);
            return data;
        }

        public static JsonData Arr(System.Collections.IEnumerable items)
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Array);
            foreach (var item in items) data.Add(J(item));
            return data;
        }

        /// <summary>A dictionary keyed by id strings, as the entities' Dictionary&lt;string, T&gt; fields read it.</summary>
        public static JsonData Dict<T>(IEnumerable<T> items, Func<T, long> key, Func<T, JsonData> value)
        {
            var data = Obj();
            foreach (var item in items) data[key(item).ToString()] = value(item);
            return data;
        }

        public static JsonData J(object value)
        {
            switch (value)
            {
                case null: return null;
                case JsonData d: return d;
                case string s: return new JsonData(s);
                case bool b: return new JsonData(b);
                case int n: return new JsonData(n);
                case long n: return new JsonData(n);
                case float f: return new JsonData((double)f);
                case double f: return new JsonData(f);
                case System.Collections.IEnumerable e: return Arr(e);
                default: throw new ArgumentException("no JSON for " + value.GetType());
            }
        }
    }
}
