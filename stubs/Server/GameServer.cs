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

    static string[] ExtraDataFields = { "imagenPerfil", "firstName", "lastName", "pais", "region", "ciudad",
        "diocesis", "parroquia", "numeroTelefono", "acercaDeMi", "lenguaje" };

    readonly Dictionary<string, int> _turns = new();
    readonly WebSocketServer _server;

    class Connection : WebSocketBehavior
    {
        public GameServer Server;

        protected override void OnMessage(MessageEventArgs e) => Server.OnFrame(ID, e.Data);

        protected override void OnClose(CloseEventArgs e) => Server.Leave(ID);
    }

    public GameServer(int port, string seedPath)
    {
        var seed = JObject.Parse(File.ReadAllText(seedPath));
        JArray Seed(string key) => (JArray)seed[key];
        (Version, UrlPlayStore) = ((string)seed["version"], (string)seed["urlPlayStore"]);
        (Players, Items, Questions) = (Seed("players"), Seed("items"), Seed("questions"));
        (MapItems, Messages, Invitations) = (Seed("mapItems"), Seed("messages"), Seed("invitations"));
        _server = new WebSocketServer("ws://127.0.0.1:" + port);
        _server.Log.Output = (data, file) => { };
        _server.AddWebSocketService<Connection>("/socket.io/", c => { c.Server = this; c.IgnoreExtensions = true; });
    }

    public void Start() => _server.Start();

    public void Stop() => _server.Stop();

    // "42" + optional ack id + ["event", {data}]; an ack id gets "43" + id + [reply] back.
    void OnFrame(string session, string frame)
    {
        if (!frame.StartsWith("42")) return;
        int ackEnd = 2;
        while (ackEnd < frame.Length && char.IsDigit(frame[ackEnd])) ackEnd++;
        JObject reply;
        lock (this)
        {
            try
            {
                var message = JArray.Parse(frame[ackEnd..]);
                var data = message.Count > 1 ? message[1] as JObject ?? new JObject() : new JObject();
                reply = Handle(session, (string)message[0], data);
            }
            catch (Exception e)
            {
                reply = Fail(e.Message);
            }
        }
        if (ackEnd > 2) Send(session, "43" + frame[2..ackEnd] + new JArray(reply).ToString(Formatting.None));
    }

    void Send(string session, string frame)
    {
        try { _server.WebSocketServices["/socket.io"].Sessions.SendTo(frame, session); } catch { }
    }

    void Push(string session, string eventName, JObject data) =>
        Send(session, "42" + new JArray(eventName, data).ToString(Formatting.None));

    void Leave(string session)
    {
        lock (this)
        {
            if (!Online.Remove(session, out var left)) return;
            foreach (var other in Online.Keys)
                Push(other, "disconnectPlayer", new JObject { ["data"] = new JObject { ["id"] = left["id"] } });
        }
    }

    static JObject Reply(bool success, params object[] pairs)
    {
        var reply = new JObject { ["success"] = success };
        for (int i = 0; i < pairs.Length; i += 2)
            reply[(string)pairs[i]] = pairs[i + 1] as JToken ?? new JValue(pairs[i + 1]);
        return reply;
    }

    static JObject Fail(string message) => Reply(false, "message", message);

    static double ToDouble(JToken token)
    {
        var text = token?.ToString(Formatting.None).Trim('"');
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0;
    }

    static int ToInt(JToken token) => (int)Math.Round(ToDouble(token));

    static bool ToBool(JToken token) => bool.TryParse(token?.ToString(), out var value) && value;

    static bool SameText(JToken actual, JToken wanted) =>
        (string)wanted is { Length: > 0 } text && text.Equals((string)actual, StringComparison.OrdinalIgnoreCase);

    static double HaversineKm(double lat1, double lng1, double lat2, double lng2)
    {
        double degree = Math.PI / 180;
        double sinLat = Math.Sin((lat2 - lat1) * degree / 2), sinLng = Math.Sin((lng2 - lng1) * degree / 2);
        double h = sinLat * sinLat + Math.Cos(lat1 * degree) * Math.Cos(lat2 * degree) * sinLng * sinLng;
        return 12742 * Math.Asin(Math.Sqrt(h));
    }

    JToken PlayerById(JToken id) => Players.FirstOrDefault(p => (int)p["id"] == ToInt(id));

    JToken PlayerBy(string field, JToken value) => Players.FirstOrDefault(p => SameText(p[field], value));

    static JObject WithoutPassword(JToken player) =>
        new JObject(((JObject)player).Properties().Where(p => p.Name != "password"));

    static JToken AsReceived(JToken message) =>
        (string)message["currentState"] == "Sent"
            ? new JObject(((JObject)message).Properties()) { ["currentState"] = "Received" } : message;

    string RegistrationConflict(JObject data) =>
        PlayerBy("nickname", data["nickname"]) != null ? "El nickname ya está en uso"
        : PlayerBy("email", data["email"]) != null ? "El email ya está registrado" : null;

    JObject Handle(string session, string eventName, JObject data)
    {
        var player = PlayerById(data["playerId"]);
        // Required sender; reads `player` at call time (updatePlayerStatus reassigns it).
        JToken Sender() => player ?? throw new Exception("Jugador no encontrado");
        var nick = (string)player?["nickname"];
        switch (eventName)
        {
            case "login":
                var account = PlayerBy("nickname", data["email"]) ?? PlayerBy("email", data["email"]);
                if (account == null) return Fail("Usuario no registrado");
                if (!ToBool(data["loggedInFacebook"]) && (string)account["password"] != (string)data["password"])
                    return Fail("Contraseña incorrecta");
                var reply = Reply(true, "message", "Bienvenido " + account["nickname"], "player", WithoutPassword(account));
                if (System.Version.TryParse((string)data["version"], out var clientVersion)
                    && clientVersion < System.Version.Parse(Version))
                    reply["urlPlayStore"] = UrlPlayStore;
                return reply;
            case "registerValidation":
                return RegistrationConflict(data) is string problem ? Fail(problem) : Reply(true);
            case "register":
                var guest = ToBool(data["guest"]);
                if (!guest && RegistrationConflict(data) is string conflict) return Fail(conflict);
                int id = Players.Select(p => (int)p["id"]).DefaultIfEmpty().Max() + 1;
                var newExtra = new JObject();
                foreach (var field in ExtraDataFields) newExtra[field] = data[field] ?? "";
                var newNick = guest && string.IsNullOrEmpty((string)data["nickname"]) ? "Invitado" + id : data["nickname"];
                var newPlayer = new JObject
                {
                    ["id"] = id, ["nickname"] = newNick, ["email"] = data["email"], ["password"] = data["password"],
                    ["tipo"] = data["tipo"], ["score"] = 0, ["monedas"] = 0, ["hidratacion"] = 100, ["energia"] = 100,
                    ["salud"] = 100, ["inventory"] = new JArray(), ["eteam"] = null, ["pais"] = data["pais"],
                    ["extraData"] = newExtra.ToString(Formatting.None)
                };
                Players.Add(newPlayer);
                return Reply(true, "message", "Usuario creado", "player", WithoutPassword(newPlayer));
            case "rememberPassword":
                var known = PlayerBy("email", data["email"]) != null;
                return Reply(known, "codigo", known ? 200 : 404);
            case "getUserInfo":
                return Reply(true, "player", WithoutPassword(Sender()));
            case "updateAccount":
            case "updateProfileImage":
                var extra = JObject.Parse((string)Sender()["extraData"] ?? "{}");
                foreach (var field in data.Properties().Where(f => f.Name != "playerId" && f.Name != "id"))
                {
                    bool isExtra = ExtraDataFields.Contains(field.Name);
                    if (isExtra) extra[field.Name] = field.Value;
                    if (!isExtra || player[field.Name] != null) player[field.Name] = field.Value;
                }
                player["extraData"] = extra.ToString(Formatting.None);
                return Reply(true);
            case "initPlayer":
            case "updatePlayerPosition":
                var record = PlayerById(data["id"]);
                var online = Online.TryGetValue(session, out var existing) ? existing : Online[session] = new JObject();
                online["id"] = (string)data["id"];
                foreach (var key in new[] { "nickname", "tipo", "latitud", "longitud" })
                    online[key] = key[0] == 'l' ? ToDouble(data[key]) : data[key] ?? online[key] ?? record?[key];
                foreach (var other in Online.Keys.Where(s => s != session))
                    Push(other, "updatePlayerPosition", new JObject { ["player"] = online });
                var others = Online.Where(o => o.Key != session).Select(o => o.Value);
                if (eventName == "initPlayer")
                    Push(session, "instantiatePlayers", new JObject { ["clients"] = new JArray(others) });
                return Reply(true);
            case "updatePlayerStatus":
                player = PlayerById(data["id"]);
                foreach (var key in new[] { "salud", "hidratacion", "energia", "monedas", "score" })
                    if (data[key] != null) Sender()[key] = ToInt(data[key]);
                return Reply(true);
            case "logout":
            case "disconnect":
                Leave(session);
                return Reply(true);
            case "getRanking":
                var groupKey = new[] { "nickname", "pais", "eteam" }[ToInt(data["type"])];
                var rows = Players.Where(p => p[groupKey]?.Type == JTokenType.String).GroupBy(p => (string)p[groupKey])
                    .Select(g => new JObject
                    {
                        ["nickname"] = g.Key, ["score"] = g.Sum(p => ToInt(p["score"])),
                        ["pais"] = groupKey == "eteam" ? null : g.First()["pais"]
                    })
                    .OrderByDescending(r => (int)r["score"]).ToList();
                int limit = data["limit"] == null ? rows.Count : ToInt(data["limit"]);
                var ownRow = rows.FindIndex(r => (string)r["nickname"] == (string)player?[groupKey]);
                return Reply(true, "ranking", new JArray(rows.Take(limit)), "posJugador", ownRow);
            case "getItems":
                return Reply(true, "items", Items);
            case "getMapItems":
                return Reply(true, "items", new JArray(MapItems.Where(i => HaversineKm(ToDouble(data["latitud"]),
                    ToDouble(data["longitud"]), (double)i["lat"], (double)i["lng"]) <= 1)));
            case "getQuestion":
                var questions = Questions.Where(q => (int)q["itemId"] == ToInt(data["itemId"])).ToList();
                if (questions.Count == 0) return Fail("Sin preguntas");
                var turn = ToInt(data["playerId"]) + ":" + ToInt(data["itemId"]);
                _turns[turn] = _turns.GetValueOrDefault(turn) + 1;
                return Reply(true, "question", questions[(_turns[turn] - 1) % questions.Count]);
            case "setAnswer":
                var question = Questions.First(q => (int)q["id"] == ToInt(data["questionId"]));
                Answers.Add(new JObject
                {
                    ["playerId"] = Sender()["id"], ["questionId"] = question["id"],
                    ["correct"] = ToBool(data["responseCorrect"])
                });
                return Reply(true);
            case "pickUpItem":
            case "discardItem":
                var mapItem = MapItems.FirstOrDefault(i => (int)i["id"] == ToInt(data["id"]));
                var pickUp = eventName == "pickUpItem";
                if (mapItem == null) return Fail("El item no está en el mapa");
                if (pickUp) ((JArray)Sender()["inventory"]).Add(mapItem["itemId"]);
                mapItem.Remove();
                return Reply(true, "message", pickUp ? "Item recogido" : "Item descartado");
            case "getMessages":
                // Sender() stays in the filter: no messages, no error for an unknown sender.
                var inbox = Messages.Where(m => (string)m["to"] == (string)Sender()["nickname"]);
                var outbox = Messages.Where(m => (string)m["from"] == nick);
                return Reply(true, "received", new JArray(inbox.Select(AsReceived)), "sent", new JArray(outbox));
            case "sendMessage":
                var to = PlayerBy("nickname", data["to"]) ?? throw new Exception("Destinatario no encontrado");
                var lastId = Messages.Concat(Invitations).Select(m => ToInt(m["id"])).DefaultIfEmpty().Max();
                var messageId = (lastId + 1).ToString();
                var sentAt = DateTime.UtcNow.ToString("u");
                var message = new JObject
                {
                    ["id"] = messageId, ["tempId"] = data["tempId"],
                    ["from"] = Sender()["nickname"], ["to"] = to["nickname"],
                    ["message"] = new JObject { ["date"] = sentAt, ["nickname"] = nick, ["text"] = data["text"] },
                    ["currentState"] = "Sent"
                };
                Messages.Add(message);
                foreach (var entry in Online.Where(o => (string)o.Value["id"] == (string)to["id"]))
                    Push(entry.Key, "newMessage", new JObject { ["message"] = AsReceived(message) });
                return Reply(true, "id", messageId, "tempId", data["tempId"]);
            case "readMessage":
                var toRead = Messages.FirstOrDefault(m =>
                    (string)m["id"] == (string)data["messageId"] && (string)m["to"] == nick);
                if (toRead == null) return Fail("Mensaje no encontrado");
                toRead["currentState"] = "Read";
                return Reply(true);
            case "getInvitations":
                var received = Invitations.Where(i => SameText(i["email"], Sender()["email"]));
                var sent = Invitations.Where(i => (string)i["from"] == nick);
                return Reply(true, "received", new JArray(received), "sent", new JArray(sent));
            case "answerInvitation":
                var invitation = Invitations.FirstOrDefault(i => (string)i["id"] == (string)data["invitationId"]
                    && SameText(i["email"], Sender()["email"]) && (string)i["currentState"] == "Pending");
                if (invitation == null) return Fail("Invitación no encontrada");
                var accept = ToBool(data["accept"]);
                invitation["currentState"] = accept ? "Acepted" : "Rejected";
                if (accept) player["eteam"] = PlayerBy("nickname", invitation["from"])?["eteam"];
                return Reply(true);
            case "getFriends":
                var team = (string)Sender()["eteam"];
                var talkedWith = Messages.Where(m => (string)m["from"] == nick || (string)m["to"] == nick)
                    .SelectMany(m => new[] { (string)m["from"], (string)m["to"] }).ToList();
                var friends = Players.Where(p => (string)p["nickname"] != nick
                    && ((team != null && (string)p["eteam"] == team) || talkedWith.Contains((string)p["nickname"])))
                    .Select(p => new JObject { ["id"] = p["id"], ["nickname"] = p["nickname"] });
                return Reply(true, "friends", new JArray(friends));
        }
        return Fail("Evento desconocido: " + eventName);
    }
}
