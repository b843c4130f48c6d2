// Stand-in for the game's server: socket.io-style events over WebSocket, state in memory.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServerStandIn;

public class GameServer
{
    public string Version, UrlPlayStore;
    public JArray Players, Items, Questions, MapItems, Messages, Invitations, Answers = new();
    public Dictionary<string, JObject> Online = new();
    static string[] Extra = { "imagenPerfil", "firstName", "lastName", "pais", "region", "ciudad", "diocesis", "parroquia", "numeroTelefono", "acercaDeMi", "lenguaje" };
    readonly Dictionary<string, int> _turns = new();
    readonly WebSocketServer _ws;

    class Conn : WebSocketBehavior
    {
        public GameServer S;
        protected override void OnMessage(MessageEventArgs e) => S.OnFrame(ID, e.Data);
        protected override void OnClose(CloseEventArgs e) => S.Leave(ID);
    }

    public GameServer(int port, string seedPath)
    {
        var s = JObject.Parse(File.ReadAllText(seedPath));
        JArray A(string k) => (JArray)s[k];
        (Version, UrlPlayStore) = (S(s["version"]), S(s["urlPlayStore"]));
        (Players, Items, Questions, MapItems, Messages, Invitations) = (A("players"), A("items"), A("questions"), A("mapItems"), A("messages"), A("invitations"));
        _ws = new WebSocketServer("ws://127.0.0.1:" + port);
        _ws.Log.Output = (d, f) => { };
        _ws.AddWebSocketService<Conn>("/socket.io/", c => { c.S = this; c.IgnoreExtensions = true; });
    }

    public void Start() => _ws.Start();

    public void Stop() => _ws.Stop();

    void OnFrame(string sid, string f)
    {
        if (!f.StartsWith("42")) return;
        int i = 2;
        while (i < f.Length && char.IsDigit(f[i])) i++;
        JObject reply;
        lock (this)
        {
            try
            {
                var a = JArray.Parse(f[i..]);
                reply = Handle(sid, S(a[0]), a.Count > 1 ? a[1] as JObject ?? new JObject() : new JObject());
            }
            catch (Exception e)
            {
                reply = F(e.Message);
            }
        }
        if (i > 2) Send(sid, "43" + f[2..i] + new JArray(reply).ToString(Formatting.None));
    }

    void Send(string sid, string frame)
    {
        try { _ws.WebSocketServices["/socket.io"].Sessions.SendTo(frame, sid); } catch { }
    }

    void Push(string sid, string ev, JObject data) => Send(sid, "42" + new JArray(ev, data).ToString(Formatting.None));

    void Leave(string sid)
    {
        lock (this)
            if (Online.Remove(sid, out var m))
                foreach (var s in Online.Keys) Push(s, "disconnectPlayer", new JObject { ["data"] = new JObject { ["id"] = m["id"] } });
    }

    static JObject R(bool ok, params object[] kv)
    {
        var o = new JObject { ["success"] = ok };
        for (int i = 0; i < kv.Length; i += 2) o[(string)kv[i]] = kv[i + 1] as JToken ?? new JValue(kv[i + 1]);
        return o;
    }

    static JObject F(string m) => R(false, "message", m);

    static double D(JToken t) => double.TryParse(t?.ToString(Formatting.None).Trim('"').Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

    static int I(JToken t) => (int)Math.Round(D(t));

    static bool B(JToken t) => bool.TryParse(t?.ToString(), out var b) && b;

    static string S(JToken t) => (string)t;

    static bool Eq(JToken a, JToken b) => S(b) is { Length: > 0 } v && v.Equals(S(a), StringComparison.OrdinalIgnoreCase);

    static double Km(double a, double b, double c, double d)
    {
        double r = Math.PI / 180, x = Math.Sin((c - a) * r / 2), y = Math.Sin((d - b) * r / 2);
        return 12742 * Math.Asin(Math.Sqrt(x * x + Math.Cos(a * r) * Math.Cos(c * r) * y * y));
    }

    JToken P(JToken id) => Players.FirstOrDefault(p => (int)p["id"] == I(id));

    JToken By(string k, JToken v) => Players.FirstOrDefault(p => Eq(p[k], v));

    static JObject Out(JToken p) => new JObject(((JObject)p).Properties().Where(x => x.Name != "password"));

    static JToken Received(JToken m) => S(m["currentState"]) == "Sent" ? new JObject(((JObject)m).Properties()) { ["currentState"] = "Received" } : m;

    string Taken(JObject r) => By("nickname", r["nickname"]) != null ? "El nickname ya está en uso" : By("email", r["email"]) != null ? "El email ya está registrado" : null;

    JObject Handle(string sid, string ev, JObject r)
    {
        var who = P(r["playerId"]);
        JToken Me() => who ?? throw new Exception("Jugador no encontrado");
        var nick = S(who?["nickname"]);
        switch (ev)
        {
            case "login":
                var p = By("nickname", r["email"]) ?? By("email", r["email"]);
                if (p == null) return F("Usuario no registrado");
                if (!B(r["loggedInFacebook"]) && S(p["password"]) != S(r["password"])) return F("Contraseña incorrecta");
                var o = R(true, "message", "Bienvenido " + p["nickname"], "player", Out(p));
                if (System.Version.TryParse(S(r["version"]), out var v) && v < System.Version.Parse(Version)) o["urlPlayStore"] = UrlPlayStore;
                return o;
            case "registerValidation":
                return Taken(r) is string t ? F(t) : R(true);
            case "register":
                var guest = B(r["guest"]);
                if (!guest && Taken(r) is string t2) return F(t2);
                int id = Players.Select(x => (int)x["id"]).DefaultIfEmpty().Max() + 1;
                var x = new JObject();
                foreach (var k in Extra) x[k] = r[k] ?? "";
                p = new JObject
                {
                    ["id"] = id, ["nickname"] = guest && string.IsNullOrEmpty(S(r["nickname"])) ? "Invitado" + id : r["nickname"], ["email"] = r["email"],
                    ["password"] = r["password"], ["tipo"] = r["tipo"], ["score"] = 0, ["monedas"] = 0, ["hidratacion"] = 100, ["energia"] = 100,
                    ["salud"] = 100, ["inventory"] = new JArray(), ["eteam"] = null, ["pais"] = r["pais"], ["extraData"] = x.ToString(Formatting.None)
                };
                Players.Add(p);
                return R(true, "message", "Usuario creado", "player", Out(p));
            case "rememberPassword":
                var ok = By("email", r["email"]) != null;
                return R(ok, "codigo", ok ? 200 : 404);
            case "getUserInfo":
                return R(true, "player", Out(Me()));
            case "updateAccount":
            case "updateProfileImage":
                x = JObject.Parse(S(Me()["extraData"]) ?? "{}");
                foreach (var f in r.Properties().Where(f => f.Name != "playerId" && f.Name != "id"))
                {
                    if (Extra.Contains(f.Name)) x[f.Name] = f.Value;
                    if (!Extra.Contains(f.Name) || who[f.Name] != null) who[f.Name] = f.Value;
                }
                who["extraData"] = x.ToString(Formatting.None);
                return R(true);
            case "initPlayer":
            case "updatePlayerPosition":
                p = P(r["id"]);
                var m = Online.TryGetValue(sid, out o) ? o : Online[sid] = new JObject();
                m["id"] = S(r["id"]);
                foreach (var k in new[] { "nickname", "tipo", "latitud", "longitud" }) m[k] = k[0] == 'l' ? D(r[k]) : r[k] ?? m[k] ?? p?[k];
                foreach (var s in Online.Keys.Where(s => s != sid)) Push(s, "updatePlayerPosition", new JObject { ["player"] = m });
                if (ev == "initPlayer") Push(sid, "instantiatePlayers", new JObject { ["clients"] = new JArray(Online.Where(k => k.Key != sid).Select(k => k.Value)) });
                return R(true);
            case "updatePlayerStatus":
                who = P(r["id"]);
                foreach (var k in new[] { "salud", "hidratacion", "energia", "monedas", "score" })
                    if (r[k] != null) Me()[k] = I(r[k]);
                return R(true);
            case "logout":
            case "disconnect":
                Leave(sid);
                return R(true);
            case "getRanking":
                var key = new[] { "nickname", "pais", "eteam" }[I(r["type"])];
                var rows = Players.Where(p => p[key]?.Type == JTokenType.String).GroupBy(p => S(p[key]))
                    .Select(g => new JObject { ["nickname"] = g.Key, ["score"] = g.Sum(p => I(p["score"])), ["pais"] = key == "eteam" ? null : g.First()["pais"] })
                    .OrderByDescending(o => (int)o["score"]).ToList();
                return R(true, "ranking", new JArray(rows.Take(r["limit"] == null ? rows.Count : I(r["limit"]))),
                    "posJugador", rows.FindIndex(o => S(o["nickname"]) == S(who?[key])));
            case "getItems":
                return R(true, "items", Items);
            case "getMapItems":
                return R(true, "items", new JArray(MapItems.Where(m => Km(D(r["latitud"]), D(r["longitud"]), (double)m["lat"], (double)m["lng"]) <= 1)));
            case "getQuestion":
                var qs = Questions.Where(q => (int)q["itemId"] == I(r["itemId"])).ToList();
                if (qs.Count == 0) return F("Sin preguntas");
                var turn = I(r["playerId"]) + ":" + I(r["itemId"]);
                _turns[turn] = _turns.GetValueOrDefault(turn) + 1;
                return R(true, "question", qs[(_turns[turn] - 1) % qs.Count]);
            case "setAnswer":
                var qa = Questions.First(q => (int)q["id"] == I(r["questionId"]));
                Answers.Add(new JObject { ["playerId"] = Me()["id"], ["questionId"] = qa["id"], ["correct"] = B(r["responseCorrect"]) });
                return R(true);
            case "pickUpItem":
            case "discardItem":
                var mi = MapItems.FirstOrDefault(x => (int)x["id"] == I(r["id"]));
                var pick = ev == "pickUpItem";
                if (mi == null) return F("El item no está en el mapa");
                if (pick) ((JArray)Me()["inventory"]).Add(mi["itemId"]);
                mi.Remove();
                return R(true, "message", pick ? "Item recogido" : "Item descartado");
            case "getMessages":
                return R(true, "received", new JArray(Messages.Where(m => S(m["to"]) == S(Me()["nickname"])).Select(Received)), "sent", new JArray(Messages.Where(m => S(m["from"]) == nick)));
            case "sendMessage":
                var to = By("nickname", r["to"]) ?? throw new Exception("Destinatario no encontrado");
                var mid = (Messages.Concat(Invitations).Select(m => I(m["id"])).DefaultIfEmpty().Max() + 1).ToString();
                var msg = new JObject
                {
                    ["id"] = mid, ["tempId"] = r["tempId"], ["from"] = Me()["nickname"], ["to"] = to["nickname"],
                    ["message"] = new JObject { ["date"] = DateTime.UtcNow.ToString("u"), ["nickname"] = nick, ["text"] = r["text"] }, ["currentState"] = "Sent"
                };
                Messages.Add(msg);
                foreach (var s in Online.Where(o => S(o.Value["id"]) == S(to["id"])).Select(o => o.Key))
                    Push(s, "newMessage", new JObject { ["message"] = Received(msg) });
                return R(true, "id", mid, "tempId", r["tempId"]);
            case "readMessage":
                mi = Messages.FirstOrDefault(x => S(x["id"]) == S(r["messageId"]) && S(x["to"]) == nick);
                if (mi == null) return F("Mensaje no encontrado");
                mi["currentState"] = "Read";
                return R(true);
            case "getInvitations":
                return R(true, "received", new JArray(Invitations.Where(x => Eq(x["email"], Me()["email"]))), "sent", new JArray(Invitations.Where(x => S(x["from"]) == nick)));
            case "answerInvitation":
                mi = Invitations.FirstOrDefault(x => S(x["id"]) == S(r["invitationId"]) && Eq(x["email"], Me()["email"]) && S(x["currentState"]) == "Pending");
                if (mi == null) return F("Invitación no encontrada");
                ok = B(r["accept"]);
                mi["currentState"] = ok ? "Acepted" : "Rejected";
                if (ok) who["eteam"] = By("nickname", mi["from"])?["eteam"];
                return R(true);
            case "getFriends":
                var team = S(Me()["eteam"]);
                var talked = Messages.Where(m => S(m["from"]) == nick || S(m["to"]) == nick).SelectMany(m => new[] { S(m["from"]), S(m["to"]) }).ToList();
                return R(true, "friends", new JArray(Players.Where(p => S(p["nickname"]) != nick && (team != null && S(p["eteam"]) == team || talked.Contains(S(p["nickname"]))))
                    .Select(p => new JObject { ["id"] = p["id"], ["nickname"] = p["nickname"] })));
        }
        return F("Evento desconocido: " + ev);
    }
}
