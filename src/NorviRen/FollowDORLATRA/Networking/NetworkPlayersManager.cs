/*
 * Keeps the local player in sync with the server over Socket.IO and mirrors other players on the
 * map. On Start it finds its PlayersManager and NetworkService, registers three socket listeners
 * and waits for the loading screen to close. After that it sends the player's status every 15
 * seconds and the position whenever the player has moved more than 50 units since the last send.
 * Incoming events spawn, move or remove remote players, and _playersOnline records which ids are
 * already spawned. Pausing, losing focus or quitting also send a status, and a menu load clears
 * the tracked players and disposes the listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using AlmostEngine.AlmostGeocoder;
using GoShared;
using SocketIO;
using NorviRen.FollowDORLATRA.Enums;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Networking.Interfaces;

namespace NorviRen.FollowDORLATRA.Networking
{
    public class NetworkPlayersManager : MonoBehaviour, IUpdate, ICleanable, Injectable
    {
        [SerializeField]
        private NetworkService _ns;
        /// <summary>
        /// Players already spawned, used to decide whether an incoming player is spawned or only
        /// moved.
        /// </summary>
        private List<MapPlayer> _playersOnline;
        private PlayersManager _pm;

        private bool gameStarted;
        private SocketListener[] _listeners;
        /// <summary>
        /// World position at the last position send, the baseline for the 50-unit threshold.
        /// </summary>
        private Vector3 oldPosition;

        private void Start()
        {
            // Must come before the next line, because it fills _ns when no service was assigned in
            // the Inspector.
            InitComponents();
            _ns.SuscribeToSocket(InitSocket());
            GameManager.Instance.onMenuLoaded += OnSceneChange;
        }

        private void InitComponents()
        {
            _pm = GetComponent<PlayersManager>();
            // Falls back to a scene search when PlayersManager is not on this object; the next
            // lines then expect a local player to exist.
            if (!_pm)
            {
                _pm = FindObjectOfType<PlayersManager>();
            }

            // Seeding from the starting position means the first send happens only after moving 50
            // units from where the player began.
            oldPosition = _pm.GetLocalPlayer().transform.position;
            LoadingScreen.Instance.ScreenStatusChanged += OnGameStarted;
            _playersOnline = new List<MapPlayer>();
            if (null == _ns) _ns = FindObjectOfType<NetworkService>();
        }
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, which fills the
        /// serialized service field.
        /// </summary>
        private void Reset()
        {
            _ns = FindObjectOfType<NetworkService>();
        }

        #region Updates mapa - Envio de mi state a otros
        private void OnGameStarted(bool state)
        {
            // Acts only when the screen reports false, and only once, so the status loop and the
            // location listener are never added twice.
            if (gameStarted || state) return; // Valida que la corutina y el inject state no se repita

            gameStarted = true;
            StartCoroutine(PeriodicallyUpdateStatus());
            _pm.OnLocalLocationChange().AddListener((Coordinates c) =>
            {   
                
                Vector3 newPosition = _pm.GetLocalPlayer().transform.position;
                // Example: moving from (0,0,0) to (30,0,40) gives 50, which does not send; moving
                // to (30,0,41) gives about 50.8, which sends and becomes the new baseline.
                float distance = (newPosition - oldPosition).magnitude;
                if(distance > 50)
                {
                    Debug.LogWarning("ENVIANDO POSICION AL SERVIDOR");
                    oldPosition = newPosition;
                    // The server gets the geographic coordinates passed by the event, not the
                    // world position used for the threshold.
                    SendPosition(GameManager.Instance.User.id, c, DataSource.SocketIO);
                }
                
            });
        }

        private IEnumerator PeriodicallyUpdateStatus()
        {
            var localPlayer = _pm.GetLocalPlayer();
            // The player reference is read once, so the loop runs for as long as that captured
            // reference is not null.
            while (localPlayer != null)
            {
                SendLocalPlayerStatus(localPlayer);
                yield return new WaitForSeconds(15f);
            }
        }
        #endregion

        #region Apagar el juego

        private void OnApplicationPause(bool pause)
        {
            Debug.Log("-----------PAUSED-----------");
            SendLocalPlayerStatus(_pm.GetLocalPlayer());
        }

        private void OnApplicationQuit()
        {
            SendLocalPlayerStatus(_pm.GetLocalPlayer());
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                SendLocalPlayerStatus(_pm.GetLocalPlayer());
            }
        }
        #endregion

        #region SocketIO

        // Socket events
        public void DisposeSockets()
        {
        }

        /// <summary>
        /// The array is kept in _listeners so that OnSceneChange disposes the same listeners that
        /// were registered.
        /// </summary>
        public SocketListener[] InitSocket() => _listeners = new SocketListener[3] {
            new SocketListener("instantiatePlayers", AddEntities, "Game"),
            new SocketListener("updatePlayerPosition", UpdateEntity, "Game"),
            new SocketListener("disconnectPlayer", DeleteEntity, "Game")
        };

        public void SendStatus<T>(T _data, DataSource source)
        {
        }

        private void SendPosition(int id, Coordinates c, DataSource service)
        {
            JSONObject json = new JSONObject();
            // Values are sent as strings, with a dot as the decimal separator on every device.
            json.AddField("id", id.ToString());
            json.AddField("latitud", c.latitude.ToString(CultureInfo.InvariantCulture));
            json.AddField("longitud", c.longitude.ToString(CultureInfo.InvariantCulture));

            // Only SocketIO emits anything; every other source leaves the built JSON unsent.
            switch (service)
            {
                case DataSource.SocketIO:
                    _ns.EmitToServer(json, "updatePlayerPosition");
                    break;
                case DataSource.REST:
                    break;
                case DataSource.Local:
                    break;
                case DataSource.Unet:
                    break;
                case DataSource.Other:
                    break;
                default:
                    break;
            }
        }

        public void SendLocalPlayerStatus(LocalPlayer player, DataSource service = DataSource.SocketIO)
        {

            // A missing player is logged and skipped, so the lifecycle callbacks below can call
            // this without checking.
            if (null == player)
            {
                Debug.LogWarning("*Intentando emitir status del jugador pero la referencia es nula (NetworkPlayersManager)");
                return;
            }

            JSONObject json = new JSONObject();
            json.AddField("id", player.humanPlayerData.ID.ToString());
            // Each stat is multiplied by 100 before sending, so a value of 0.75 goes out as 75;
            // spirituality is sent as salud, thirst as hidratacion and hunger as energia.
            json.AddField("salud", player.localPlayerData.spirituality * 100);
            json.AddField("hidratacion", player.localPlayerData.thirst * 100);
            json.AddField("energia", player.localPlayerData.hunger * 100);
            json.AddField("monedas", (float)player.localPlayerData.Coins);
            json.AddField("score", (float)player.humanPlayerData.Score);
            switch (service)
            {
                case DataSource.SocketIO:
                    _ns.EmitToServer(json, "updatePlayerStatus");
                    break;
                case DataSource.REST:
                    break;
                case DataSource.Local:
                    break;
                case DataSource.Unet:
                    break;
                case DataSource.Other:
                    break;
                default:
                    break;
            }
        }

        public void SendScore(int ID, int Score, DataSource service)
        {
        }

        /// <summary>
        /// Metodo ejecutado cuando recibo desde socket un evento de que un jugador se conecto.
        /// </summary>
        /// <param name="e">Objeto que tiene la data</param>
        public void playerConnected(SocketIOEvent e)
        {
            Debug.Log(e.data[0].ToString() + "has connected");
        }
        public void IniciarPlayerSocket(float compass)
        {
        }
        public void EnviarPosicionSocket(float latitud, float longitud, float compass, float comida, float agua, float saludEspiritual)
        {
        }
        /// <summary>
        /// Metodo que es llamado cuando cerramos el juego.
        /// </summary>
        public void Disconnect()
        {
            Debug.Log("<<<Desconectandome del juego y avisando a socket>>>");
        }

        /// <summary>
        /// Metodo que detecta un cambio de posicion de algun jugador en el mapa, y actualiza la posicion en todos los mapas de los usuarios
        /// </summary>
        /// <param name="e">Objeto que tiene la data con la orientacion y la posicion del jugador</param>
        public void UpdateEntity(SocketIOEvent e)
        {
            // The payload must hold a player object under the key player, which Newtonsoft turns
            // into a MapPlayer.
            string jsonString = e.data["player"].ToString();
            MapPlayer player = JsonConvert.DeserializeObject<MapPlayer>(jsonString);

            // A player that has never been seen is spawned at the reported data, even on a
            // movement event; a known one is only moved.
            if (_playersOnline.All(p => p.id != player.id))
            {
                _playersOnline.Add(player);
                AddEntity(player);
            } else
            {
                _pm.MovePlayer(player);
            }
        }

        public void UpdateEntities(SocketIOEvent e)
        {
        }

        public void AddEntity(SocketIOEvent e)
        {
            string jsonString = e.data["player"].ToString();
            MapPlayer player = JsonConvert.DeserializeObject<MapPlayer>(jsonString);
            _pm.SpawnNetworkPlayer(player);
        }

        /// <summary>
        /// Only spawns; callers such as UpdateEntity record the player in _playersOnline
        /// themselves.
        /// </summary>
        public void AddEntity(MapPlayer player)
        {
            _pm.SpawnNetworkPlayer(player);
        }

        public void AddEntities(SocketIOEvent e)
        {
            // Expects an array under the key clients.
            string jsonString = e.data["clients"].ToString();
            MapPlayer[] players = JsonConvert.DeserializeObject<MapPlayer[]>(jsonString);
            foreach (MapPlayer p in players)
            {
                // The list is updated inside the loop, so an id that appears twice in one batch
                // spawns once, and ids already tracked are skipped.
                if (_playersOnline.All(x => x.id != p.id))
                {
                    _playersOnline.Add(p);
                    _pm.SpawnNetworkPlayer(p);
                }
            }
        }

        /// <summary>
        /// Metodo ejecutado cuando se recibe desde socket un evento de que un jugador abandono el juego.
        /// debo buscar el jugador en la lista, destruirlo y sacarlo del mapa
        /// </summary>
        /// <param name="e">Objeto que viene con la data</param>
        private void DeleteEntity(SocketIOEvent e)
        {
            Debug.LogWarning("Jugador Desconectado id -> " + e.data["data"]["id"].ToString().Replace("\"", ""));
            // The double quotes around the JSON string are removed so the id can be compared with
            // MapPlayer.id.
            string playerId = e.data["data"]["id"].ToString().Replace("\"", "");
            try
            {
                // An untracked id yields null, and removing null from the list changes nothing, so
                // PlayerDisconnected is still called with the id.
                MapPlayer otroJugador = _playersOnline.FirstOrDefault(x => x.id == playerId);
                _playersOnline.Remove(otroJugador);
                _pm.PlayerDisconnected(playerId);
            }
            catch (Exception e2)
            {
                Debug.LogWarning("error LINQ desde disconnect al buscar jugador en mapa  " + e2.Message);
            }
        }

        #endregion

        /// <summary>
        /// cleaning
        /// </summary>
        public void OnSceneChange()
        {
            // The list exists only once InitComponents has run, so the loading-screen handler is
            // removed only in that case.
            if(null != _playersOnline)
            {
                _playersOnline.Clear();
                LoadingScreen.Instance.ScreenStatusChanged -= OnGameStarted;
            }
            // Disposes the listeners built in InitSocket, whether or not the list was present.
            _ns.DisposeSocket(_listeners);
        }

        /// <summary>
        /// Replaces the network service that the emits and listener disposal use.
        /// </summary>
        public void Inject(NetworkService networkService)
        {
            _ns = networkService;
        }
    }

}
