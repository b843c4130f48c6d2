/*
 * Wraps the scene's socket connection: every request, every subscription and the online-player
 * announcement go through one SocketIOComponent on this object.
 */
using System;
using System.Globalization;
using GoShared;
using SocketIO;
using UnityEngine;

namespace NorviRen.FollowDORLATRA.Networking
{
    public class NetworkService : MonoBehaviour
    {
        [SerializeField]
        private string serverUrl;
        private SocketIOComponent _socket;
        public Action OnInitOnlinePlayer;

        private void Awake()
        {
            // Reuses a socket already on the object or adds one, and sets the url before
            // connecting. Calls made before this Awake find no socket.
            _socket = GetComponent<SocketIOComponent>();
            if (_socket == null)
            {
                _socket = gameObject.AddComponent<SocketIOComponent>();
            }
            _socket.url = serverUrl;
            _socket.Connect();
        }

        public void EmitToServer(JSONObject data, string ev, Action<JSONObject> callback = null)
        {
            _socket.Emit(ev, data, callback);
        }

        public void SuscribeToSocket(SocketListener[] listeners)
        {
            foreach (var l in listeners)
            {
                _socket.On(l.eventName, l.handler);
            }
        }

        /// <summary>
        /// Removal uses the listeners' stored handlers, so callers must pass the same objects they
        /// subscribed with, as MessagesManager does by keeping its array.
        /// </summary>
        public void DisposeSocket(SocketListener[] listeners)
        {
            foreach (var l in listeners)
            {
                _socket.Off(l.eventName, l.handler);
            }
        }

        public void InitOnlinePlayer()
        {
            var user = GameManager.Instance.User;
            var location = FindObjectOfType<LocationManager>().currentLocation;
            var data = new JSONObject();
            data.AddField("id", user.id.ToString());
            data.AddField("nickname", user.nickname);
            data.AddField("tipo", user.tipo);
            // Invariant culture keeps a dot as the decimal separator, so -34.6 stays -34.6 even on
            // a device whose locale writes -34,6.
            data.AddField("latitud", location.latitude.ToString(CultureInfo.InvariantCulture));
            data.AddField("longitud", location.longitude.ToString(CultureInfo.InvariantCulture));
            EmitToServer(data, "initPlayer");
            // Fires right after sending, without waiting for a reply; CardDB requests map items
            // from this event.
            OnInitOnlinePlayer?.Invoke();
        }
    }

    public class SocketListener
    {
        public string eventName, scene;
        public Action<SocketIOEvent> handler;

        public SocketListener(string eventName, Action<SocketIOEvent> handler, string scene)
        {
            this.eventName = eventName;
            this.handler = handler;
            this.scene = scene;
        }
    }
}
