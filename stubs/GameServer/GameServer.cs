// Stand-in for the game's backend server: a small HTTP server on 127.0.0.1 that answers the paths the game's
// GalnoRex.BackendService and CloudFrontService call. Content comes from the JSON files in content/ ("{base}" in them
// becomes BaseUrl), each player's state is kept in memory by auth token (Player.cs), and any path under uploads/ or
// video/ answers the blank placeholder in images/ of its kind (mp4 or png).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SeldeTra.Stubs.GameServer
{
    public sealed class GameServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
        readonly Dictionary<string, Func<Call, object>> _routes;
        readonly string _dir;
        TimeSpan _clockOffset;

        /// <summary>Port 0 picks a free port; contentDir defaults to the content folder beside the program.</summary>
        public GameServer(int port = 5080, string contentDir = null)
        {
            _dir = Path.GetFullPath(contentDir ?? Path.Combine(AppContext.BaseDirectory, "content"));
            Port = port != 0 ? port : FreePort();
            Content = Directory.GetFiles(_dir, "*.json").ToDictionary(Path.GetFileNameWithoutExtension,
                f => JToken.ReadFrom(new JsonTextReader(new StringReader(File.ReadAllText(f).Replace("{base}", BaseUrl)))
                    { DateParseHandling = DateParseHandling.None }, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore }));
            _routes = Routes.Build(this);
        }

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        /// <summary>The content files by name (config, country, start_state, app_translation and one per content type).</summary>
        public Dictionary<string, JToken> Content { get; }
        public JObject Config => (JObject)Content["config"];
        /// <summary>The server's clock; Advance moves it on (cooldowns and timed games run on it).</summary>
        public DateTime Now => DateTime.UtcNow + _clockOffset;

        public void Advance(TimeSpan by)
        {
            lock (_players) _clockOffset += by;
        }

        /// <summary>The player that a token stands for; a new token gets a fresh copy of content/start_state.json.</summary>
        public Player Player(string token)
        {
            lock (_players)
            {
                Player player;
                if (!_players.TryGetValue(token, out player))
                {
                    _players[token] = player = new Player(this, Content["start_state"].ToObject<Player.State>());
                }
                return player;
            }
        }

        /// <summary>
        /// A content type's items; app_translation is a one-table list in the language asked for, the first of the
        /// config's AppLanguages when none is asked for or the file has no table for it.
        /// </summary>
        public JToken ContentOf(string type, string language)
        {
            JToken content;
            if (!Content.TryGetValue(type, out content) || type == "config" || type == "country" || type == "start_state")
            {
                throw new Refusal(404, "error_not_found", "no content type " + type);
            }
            var fallback = (string)Config["AppLanguages"][0]["code"];
            return type == "app_translation" ? new JArray(content[language ?? ""] ?? content[fallback]) : content;
        }

        /// <summary>The content item of a type with an id, or a 404 refusal.</summary>
        public JObject Item(string type, uint id)
        {
            JToken list;
            var item = Content.TryGetValue(type, out list) ? list.OfType<JObject>().FirstOrDefault(i => (uint)i["id"] == id) : null;
            return item ?? throw new Refusal(404, "error_not_found", type + " " + id + " not found");
        }

        public void Start()
        {
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Loop);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var path = request.Url.AbsolutePath.Trim('/');
            try
            {
                if (path.StartsWith("uploads/") || path.StartsWith("video/"))
                {
                    var blank = Path.Combine(_dir, "..", "images", path.EndsWith(".mp4") ? "blank.mp4" : "blank.png");
                    Send(response, 200, path.EndsWith(".mp4") ? "video/mp4" : "image/png", File.ReadAllBytes(blank));
                    return;
                }
                var call = new Call(request, path);
                Func<Call, object> route;
                var key = request.HttpMethod + " " + path;
                if (!_routes.TryGetValue(key, out route) && !_routes.TryGetValue(key.Substring(0, key.LastIndexOf('/') + 1) + "*", out route))
                {
                    throw new Refusal(404, "error_not_found", "no " + request.HttpMethod + " " + path);
                }
                string answer;
                lock (_players) answer = JsonConvert.SerializeObject(route(call));
                Send(response, 200, "application/json", Encoding.UTF8.GetBytes(answer));
            }
            catch (Exception e)
            {
                var refusal = e as Refusal ?? new Refusal(500, "error_server", e.Message);
                var body = JsonConvert.SerializeObject(new { error = new { code = refusal.Key, message = refusal.Message } });
                Send(response, refusal.Status, "application/json", Encoding.UTF8.GetBytes(body));
            }
        }

        static void Send(HttpListenerResponse response, int status, string type, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }

    /// <summary>An answer the server refuses with: an HTTP status and a localisation key.</summary>
    public sealed class Refusal : Exception
    {
        public readonly int Status;
        public readonly string Key;

        public Refusal(int status, string key, string message) : base(message)
        {
            Status = status;
            Key = key;
        }
    }
}
