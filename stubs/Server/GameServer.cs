// Stand-in for the game's server: socket.io-style events over WebSocket, state in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServerStandIn
{
    public class GameServer
    {
        public string Version, UrlPlayStore;
        public JArray Players, Items, Questions, MapItems, Messages, Invitations, Answers = new JArray();
        public Dictionary<string, JObject> Online = new Dictionary<string, JObject>();
        static readonly string[] Extra = { "imagenPerfil", "firstName", "lastName", "pais", "region", "ciudad", "diocesis", "parroquia", "numeroTelefono", "acercaDeMi", "lenguaje" };
        readonly Dictionary<string, int> _turns = new Dictionary<string, int>();
        readonly object _lock = new object();
        readonly WebSocketServer _ws;
        WebSocketSessionManager _sessions;

        class Conn : WebSocketBehavior
        {
            public GameServer Server;
            protected override void OnMessage(MessageEventArgs e) => Server.OnFrame(ID, e.Data);
            protected override void OnClose(CloseEventArgs e) => Server.Leave(ID);
        }

        public GameServer(int port, string seedPath)
        {
            var s = JObject.Parse(File.ReadAllText(seedPath));
            Version = (string)s["version"];
            UrlPlayStore = (string)s["urlPlayStore"];
            Players = (JArray)s["players"];
            Items = (JArray)s["items"];
            Questions = (JArray)s["questions"];
            MapItems = (JArray)s["mapItems"];
            Messages = (JArray)s["messages"];
            Invitations = (JArray)s["invitations"];
            _ws = new WebSocketServer("ws://127.0.0.1:" + port);
            _ws.Log.Output = (d, f) => { };
            _ws.AddWebSocketService<Conn>("/socket.io/", c => c.Server = this);
        }

        public void Start()
        {
            _ws.Start();
            _sessions = _ws.WebSocketServices["/socket.io"].Sessions;
        }

        public void Stop() => _ws.Stop();

        void OnFrame(string sid, string f)
        {
            if (f == null || !f.StartsWith("42")) return;
            int i = 2;
            while (i < f.Length && char.IsDigit(f[i])) i++;
            JObject reply;
            lock (_lock)
            {
                try
                {
                    var a = JArray.Parse(f.Substring(i));
                    reply = Handle(sid, (string)a[0], a.Count > 1 ? a[1] as JObject ?? new JObject() : new JObject());
                }
                catch (Exception e)
                {
                    reply = R(false, "message", e.Message);
                }
            }
            if (i > 2) Send(sid, "43" + f.Substring(2, i - 2) + new JArray(reply).ToString(Formatting.None));
        }

        void Send(string sid, string frame)
        {
            try { _sessions.SendTo(frame, sid); } catch { }
        }

        void Push(string sid, string ev, JObject data) => Send(sid, "42" + new JArray(ev, data).ToString(Formatting.None));

        void Leave(string sid)
        {
            lock (_lock)
            {
                if (Online.Remove(sid, out var m))
                    foreach (var s in Online.Keys) Push(s, "disconnectPlayer", new JObject { ["data"] = new JObject { ["id"] = m["id"] } });
            }
        }

        static JObject R(bool ok, params object[] kv)
        {
            var o = new JObject { ["success"] = ok };
            for (int i = 0; i < kv.Length; i += 2) o[(string)kv[i]] = kv[i + 1] as JToken ?? new JValue(kv[i + 1]);
            return o;
        }

        static double D(JToken t) => t == null || t.Type == JTokenType.Null ? 0 : t.Type == JTokenType.Integer || t.Type == JTokenType.Float ? (double)t
            : double.Parse(((string)t).Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".").Replace(',', '.'), CultureInfo.InvariantCulture);

        static int I(JToken t) => (int)Math.Round(D(t));

        static bool B(JToken t) => t != null && bool.TryParse(t.ToString(), out var b) && b;

        static bool Eq(JToken a, string b) => !string.IsNullOrEmpty(b) && string.Equals((string)a, b, StringComparison.OrdinalIgnoreCase);

        static double Km(double a, double b, double c, double d)
        {
            double r = Math.PI / 180, x = Math.Sin((c - a) * r / 2), y = Math.Sin((d - b) * r / 2);
            return 12742 * Math.Asin(Math.Sqrt(x * x + Math.Cos(a * r) * Math.Cos(c * r) * y * y));
        }

        JObject P(JToken id) => Players.Children<JObject>().FirstOrDefault(p => (int)p["id"] == I(id));

        static JObject Out(JObject p)
        {
            var o = (JObject)p.DeepClone();
            o.Remove("password");
            return o;
        }

        static JToken Received(JToken m)
        {
            var c = m.DeepClone();
            if ((string)c["currentState"] == "Sent") c["currentState"] = "Received";
            return c;
        }

        string Taken(JObject r) => Players.Any(x => Eq(x["nickname"], (string)r["nickname"])) ? "El nickname ya está en uso"
            : Players.Any(x => Eq(x["email"], (string)r["email"])) ? "El email ya está registrado" : null;

        JObject Handle(string sid, string ev, JObject r)
        {
            var me = P(r["playerId"]);
            var nick = (string)me?["nickname"];
            switch (ev)
            {
                case "login":
                {
                    string e = (string)r["email"];
                    var p = Players.Children<JObject>().FirstOrDefault(x => Eq(x["nickname"], e) || Eq(x["email"], e));
                    if (p == null) return R(false, "message", "Usuario no registrado");
                    if (!B(r["loggedInFacebook"]) && (string)p["password"] != (string)r["password"]) return R(false, "message", "Contraseña incorrecta");
                    var o = R(true, "message", "Bienvenido " + p["nickname"], "player", Out(p));
                    if (System.Version.TryParse((string)r["version"], out var v) && v < System.Version.Parse(Version)) o["urlPlayStore"] = UrlPlayStore;
                    return o;
                }
                case "registerValidation":
                    return Taken(r) is string t ? R(false, "message", t) : R(true, "message", "OK");
                case "register":
                {
                    bool guest = B(r["guest"]);
                    if (!guest && Taken(r) is string t2) return R(false, "message", t2);
                    int id = Players.Select(x => (int)x["id"]).DefaultIfEmpty().Max() + 1;
                    var x = new JObject();
                    foreach (var k in Extra) x[k] = r[k] ?? "";
                    var n = (string)r["nickname"];
                    var p = new JObject
                    {
                        ["id"] = id, ["nickname"] = guest && string.IsNullOrEmpty(n) ? "Invitado" + id : n, ["email"] = r["email"],
                        ["password"] = r["password"], ["tipo"] = r["tipo"], ["score"] = 0, ["monedas"] = 0, ["hidratacion"] = 100,
                        ["energia"] = 100, ["salud"] = 100, ["inventory"] = new JArray(), ["eteam"] = null, ["pais"] = r["pais"],
                        ["extraData"] = x.ToString(Formatting.None)
                    };
                    Players.Add(p);
                    return R(true, "message", "Usuario creado", "player", Out(p));
                }
                case "rememberPassword":
                {
                    bool ok = Players.Any(x => Eq(x["email"], (string)r["email"]));
                    return R(ok, "codigo", ok ? 200 : 404);
                }
                case "logout":
                    return R(true);
                case "getUserInfo":
                    return me == null ? R(false, "message", "Jugador no encontrado") : R(true, "player", Out(me));
                case "updateAccount":
                case "updateProfileImage":
                {
                    if (me == null) return R(false, "message", "Jugador no encontrado");
                    var x = JObject.Parse((string)me["extraData"] ?? "{}");
                    foreach (var f in r.Properties().Where(f => f.Name != "playerId" && f.Name != "id"))
                    {
                        bool extra = Extra.Contains(f.Name);
                        if (extra) x[f.Name] = f.Value;
                        if (!extra || me.ContainsKey(f.Name)) me[f.Name] = f.Value;
                    }
                    me["extraData"] = x.ToString(Formatting.None);
                    return R(true);
                }
                case "initPlayer":
                case "updatePlayerPosition":
                {
                    var p = P(r["id"]);
                    var m = Online.TryGetValue(sid, out var o) ? o : Online[sid] = new JObject();
                    m["id"] = (string)r["id"];
                    m["nickname"] = r["nickname"] ?? m["nickname"] ?? p?["nickname"];
                    m["tipo"] = r["tipo"] ?? m["tipo"] ?? p?["tipo"];
                    m["latitud"] = D(r["latitud"]);
                    m["longitud"] = D(r["longitud"]);
                    foreach (var s in Online.Keys.Where(s => s != sid)) Push(s, "updatePlayerPosition", new JObject { ["player"] = m.DeepClone() });
                    if (ev == "initPlayer") Push(sid, "instantiatePlayers", new JObject { ["clients"] = new JArray(Online.Where(k => k.Key != sid).Select(k => k.Value.DeepClone())) });
                    return R(true);
                }
                case "updatePlayerStatus":
                {
                    var p = P(r["id"]);
                    if (p == null) return R(false, "message", "Jugador no encontrado");
                    foreach (var k in new[] { "salud", "hidratacion", "energia", "monedas", "score" })
                        if (r[k] != null) p[k] = I(r[k]);
                    return R(true);
                }
                case "disconnect":
                    Leave(sid);
                    return R(true);
                case "getRanking":
                {
                    int type = I(r["type"]);
                    string key = type == 1 ? "pais" : type == 2 ? "eteam" : "nickname";
                    var rows = Players.Where(p => (string)p[key] != null).GroupBy(p => (string)p[key])
                        .Select(g => new JObject { ["nickname"] = g.Key, ["score"] = g.Sum(p => (int)p["score"]), ["pais"] = type == 2 ? null : g.First()["pais"] })
                        .OrderByDescending(o => (int)o["score"]).ToList();
                    int pos = me == null ? -1 : rows.FindIndex(o => (string)o["nickname"] == (string)me[key]);
                    return R(true, "ranking", new JArray(rows.Take(r["limit"] == null ? rows.Count : I(r["limit"]))), "posJugador", pos);
                }
                case "getItems":
                    return R(true, "items", Items);
                case "getMapItems":
                {
                    double la = D(r["latitud"]), lo = D(r["longitud"]);
                    return R(true, "items", new JArray(MapItems.Where(m => Km(la, lo, (double)m["lat"], (double)m["lng"]) <= 1)));
                }
                case "getQuestion":
                {
                    var qs = Questions.Where(q => (int)q["itemId"] == I(r["itemId"])).ToList();
                    if (qs.Count == 0) return R(false, "message", "El item no tiene preguntas");
                    string k = I(r["playerId"]) + ":" + I(r["itemId"]);
                    _turns.TryGetValue(k, out int n);
                    _turns[k] = n + 1;
                    return R(true, "question", qs[n % qs.Count]);
                }
                case "setAnswer":
                {
                    var q = Questions.FirstOrDefault(x => (int)x["id"] == I(r["questionId"]));
                    if (q == null || me == null) return R(false, "message", "Pregunta o jugador no encontrado");
                    Answers.Add(new JObject { ["playerId"] = me["id"], ["questionId"] = q["id"], ["correct"] = B(r["responseCorrect"]) });
                    return R(true);
                }
                case "pickUpItem":
                case "discardItem":
                {
                    var m = MapItems.FirstOrDefault(x => (int)x["id"] == I(r["id"]));
                    bool pick = ev == "pickUpItem";
                    if (m == null || pick && me == null) return R(false, "message", "El item no está en el mapa");
                    m.Remove();
                    if (pick) ((JArray)me["inventory"]).Add(m["itemId"]);
                    return R(true, "message", pick ? "Item recogido" : "Item descartado");
                }
                case "getMessages":
                    return me == null ? R(false, "message", "Jugador no encontrado")
                        : R(true, "received", new JArray(Messages.Where(m => (string)m["to"] == nick).Select(Received)), "sent", new JArray(Messages.Where(m => (string)m["from"] == nick)));
                case "sendMessage":
                {
                    var to = Players.FirstOrDefault(p => Eq(p["nickname"], (string)r["to"]));
                    if (me == null || to == null) return R(false, "message", "Destinatario no encontrado");
                    string id = (Messages.Select(m => I(m["id"])).DefaultIfEmpty().Max() + 1).ToString();
                    var msg = new JObject
                    {
                        ["id"] = id, ["tempId"] = r["tempId"], ["from"] = nick, ["to"] = to["nickname"],
                        ["message"] = new JObject { ["date"] = DateTime.UtcNow.ToString("s") + "Z", ["nickname"] = nick, ["text"] = r["text"] },
                        ["currentState"] = "Sent"
                    };
                    Messages.Add(msg);
                    foreach (var s in Online.Where(o => (string)o.Value["id"] == (string)to["id"]).Select(o => o.Key))
                        Push(s, "newMessage", new JObject { ["message"] = Received(msg) });
                    return R(true, "id", id, "tempId", r["tempId"]);
                }
                case "readMessage":
                {
                    var m = Messages.FirstOrDefault(x => (string)x["id"] == (string)r["messageId"] && (string)x["to"] == nick);
                    if (m == null) return R(false, "message", "Mensaje no encontrado");
                    m["currentState"] = "Read";
                    return R(true);
                }
                case "getInvitations":
                    return me == null ? R(false, "message", "Jugador no encontrado")
                        : R(true, "received", new JArray(Invitations.Where(x => Eq(x["email"], (string)me["email"]))), "sent", new JArray(Invitations.Where(x => (string)x["from"] == nick)));
                case "answerInvitation":
                {
                    var inv = Invitations.FirstOrDefault(x => (string)x["id"] == (string)r["invitationId"] && me != null && Eq(x["email"], (string)me["email"]) && (string)x["currentState"] == "Pending");
                    if (inv == null) return R(false, "message", "Invitación no encontrada");
                    bool ok = B(r["accept"]);
                    inv["currentState"] = ok ? "Acepted" : "Rejected";
                    if (ok) me["eteam"] = Players.FirstOrDefault(p => (string)p["nickname"] == (string)inv["from"])?["eteam"];
                    return R(true);
                }
                case "getFriends":
                {
                    if (me == null) return R(false, "message", "Jugador no encontrado");
                    var team = (string)me["eteam"];
                    var talked = Messages.Where(m => (string)m["from"] == nick || (string)m["to"] == nick).SelectMany(m => new[] { (string)m["from"], (string)m["to"] }).ToList();
                    var friends = Players.Where(p => (string)p["nickname"] != nick && (team != null && (string)p["eteam"] == team || talked.Contains((string)p["nickname"])));
                    return R(true, "friends", new JArray(friends.Select(p => new JObject { ["id"] = p["id"], ["nickname"] = p["nickname"] })));
                }
            }
            return R(false, "message", "Evento desconocido: " + ev);
        }
    }
}
