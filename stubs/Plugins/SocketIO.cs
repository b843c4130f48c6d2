// Stand-in for the SocketIO client plug-in, over WebSocketSharp.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WebSocketSharp;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url;
        WebSocket _ws;
        int _ackId;
        readonly ConcurrentQueue<string> _inbox = new ConcurrentQueue<string>();
        readonly Dictionary<int, Action<JSONObject>> _acks = new Dictionary<int, Action<JSONObject>>();
        readonly Dictionary<string, List<Action<SocketIOEvent>>> _handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

        public bool IsConnected => _ws != null && _ws.ReadyState == WebSocketState.Open;

        /// <summary>
        /// Opens the WebSocket synchronously and starts sending at once, with no engine.io
        /// handshake or ping timer, both of which socket.io clients run.
        /// </summary>
        public void Connect()
        {
            _ws = new WebSocket(url);
            _ws.Log.Output = (d, f) => { };
            _ws.OnMessage += (s, e) => _inbox.Enqueue(e.Data);
            _ws.Connect();
            if (!IsConnected)
                Debug.LogError("SocketIO: cannot connect to " + url);
        }

        // Says goodbye with an acknowledged frame and waits for its reply, so that the server has handled every frame sent before.
        public void Close()
        {
            if (IsConnected)
            {
                Emit("disconnect", new JSONObject(), _ => { });
                for (int i = 0; i < 200 && !_inbox.ToArray().Any(m => m.StartsWith("43" + _ackId + "[")); i++)
                    System.Threading.Thread.Sleep(10);
            }
            _ws?.Close();
        }

        public void On(string ev, Action<SocketIOEvent> handler)
        {
            if (!_handlers.TryGetValue(ev, out var l))
                _handlers[ev] = l = new List<Action<SocketIOEvent>>();
            l.Add(handler);
        }

        public void Off(string ev, Action<SocketIOEvent> handler)
        {
            if (_handlers.TryGetValue(ev, out var l))
                l.Remove(handler);
        }

        public void Emit(string ev, JSONObject data, Action<JSONObject> ack = null)
        {
            string id = "";
            if (ack != null)
            {
                _acks[++_ackId] = ack;
                id = _ackId.ToString();
            }
            if (IsConnected)
                _ws.Send("42" + id + "[\"" + ev + "\"," + data + "]");
            else
                Debug.LogError("SocketIO: not connected, " + ev + " not sent");
        }

        public void Update()
        {
            while (_inbox.TryDequeue(out var s))
            {
                // Only event and ack frames are read; engine.io pings and other packets are
                // dropped unanswered, unlike a socket.io client, which replies to pings.
                if (s.Length < 3 || s[0] != '4' || (s[1] != '2' && s[1] != '3'))
                    continue;
                int i = 2;
                while (char.IsDigit(s[i]))
                    i++;
                var args = new JSONObject(s.Substring(i));
                if (s[1] == '3')
                {
                    if (_acks.Remove(int.Parse(s.Substring(2, i - 2)), out var ack))
                        ack(args);
                }
                else if (_handlers.TryGetValue(args[0].str, out var l))
                {
                    foreach (var h in l.ToArray())
                        h(new SocketIOEvent { name = args[0].str, data = args.Count > 1 ? args[1] : null });
                }
            }
        }

        void OnDestroy() => Close();
        void OnApplicationQuit() => Close();
    }
}
