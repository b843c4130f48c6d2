/*
 * Sets up the local player's avatar and stats, and tracks the remote players shown on the map.
 * Start creates the collections, subscribes to skin edits and calls SetupLocalPlayer. That method
 * picks a female or male model and material from the user's tipo string, copies the server stats
 * into the local player, and re-initialises it while keeping its existing score and name
 * listeners. Remote players enter through NewPlayerConnected (pooled or instantiated) or
 * SpawnNetworkPlayer (map spawner) and are tracked by ID in _playersInMap. On removal they are
 * hidden and pushed onto a stack for reuse, which is created in Start, so pooling calls need Start
 * to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;

public class PlayersManager : MonoBehaviour
{
    [SerializeField]
    private GameObject networkPlayerPrefab = null;

    /// <summary>
    /// Every tracked remote player, searched by humanPlayerData.ID; both NewPlayerConnected and
    /// SpawnNetworkPlayer add to it.
    /// </summary>
    private List<HumanPlayer> _playersInMap = new List<HumanPlayer>();

    private List<HumanPlayer> onlinePlayers;
    /// <summary>
    /// Hidden player instances; NewNetworkPlayer pops one here before it instantiates a new prefab.
    /// </summary>
    private Stack<HumanPlayer> pooledPlayers;

    [Header("Controlador de mi jugador")] [SerializeField]
    private LocalPlayer _localPlayer;

    [Header("Prefabs hombre/mujer")] [SerializeField]
    private GameObject chibiMalePrefab;

    [SerializeField] private GameObject chibiFemalePrefab;

    [Header("Prefab Default")] [SerializeField]
    private GameObject chibiDefault;

    [Header("Materiales (skin) hombre/mujer")]
    public Material[] _chibiMaleMaterials;

    public Material[] _chibiFemaleMaterials;
    public Action<LocalPlayer> OnPlayerSpawned;

    [SerializeField] private ProfileController _profileController;
    [SerializeField] private GoMapsMoveAvatar _avatar;
    [SerializeField] private Transform _chibisProfile;

    private EditAccountController _editAccount;

    /// <summary>
    /// Renderer of the last model passed to SetGoMapsAvatar; OnSkinUpdated writes skin changes into
    /// it.
    /// </summary>
    private SkinnedMeshRenderer _playerSkin;

    public void NewPlayerConnected(string ID, string name, uint score, Vector3 position)
    {
        // A reused pooled instance keeps its old state, so the data and position are overwritten
        // here.
        var newPlayer = NewNetworkPlayer();
        newPlayer.humanPlayerData = new HumanPlayerData(ID, name, score);
        newPlayer.transform.position = position;
        _playersInMap.Add(newPlayer);
    }

    public void PlayerDisconnected(string ID)
    {
        var playerFound = FindNetworkPlayer(ID);
        // Unknown IDs are ignored, so a repeated disconnect does nothing.
        if (null == playerFound) return;

        _playersInMap.Remove(playerFound);
        PoolPlayer(playerFound);
    }

    private void Start()
    {
        onlinePlayers = new List<HumanPlayer>();
        pooledPlayers = new Stack<HumanPlayer>();

        // Must be assigned before SetupLocalPlayer, because SetAvatarSkin calls SetEditSkins on
        // it.
        _editAccount = FindObjectOfType<EditAccountController>();
        _editAccount.onSkinUpdated += OnSkinUpdated;

        SetupLocalPlayer();

        if (null == networkPlayerPrefab)
        {
            Debug.LogWarning("Can't instantiate players that join through the network without a prefab.");
        }
    }

    private void SetupLocalPlayer()
    {
        // The default model gets a fixed female material first, so the map still shows an avatar
        // when tipo has neither marker; a matching branch below hides it again through
        // SetGoMapsAvatar.
        SetGoMapsAvatar(chibiDefault, _chibiFemaleMaterials, "cz_f_02");
        SetAvatarSkin(_chibisProfile.GetChild(2).gameObject, _chibiFemaleMaterials, "cz_f_02");
        _chibisProfile.GetChild(2).gameObject.SetActive(true);

        var player = GameManager.Instance.User;
        // For example, tipo "cz_f_02" takes this branch, and its material is the one whose name
        // equals "cz_f_02" exactly.
        if (player.tipo.Contains("_f_"))
        {
            SetGoMapsAvatar(chibiFemalePrefab, _chibiFemaleMaterials, player.tipo);
            SetAvatarSkin(_chibisProfile.GetChild(0).gameObject, _chibiFemaleMaterials, player.tipo);
            _chibisProfile.GetChild(0).gameObject.SetActive(true);
        }
        else if (player.tipo.Contains("_m_"))
        {
            SetGoMapsAvatar(chibiMalePrefab, _chibiMaleMaterials, player.tipo);
            SetAvatarSkin(_chibisProfile.GetChild(1).gameObject, _chibiMaleMaterials, player.tipo);
            _chibisProfile.GetChild(1).gameObject.SetActive(true);
        }

        // The default profile model is hidden whichever branch ran.
        _chibisProfile.GetChild(2).gameObject.SetActive(false);
        _profileController.SetLocalPlayerProfile(player);
        // Server stats on a 0–100 scale become fractions, e.g. hidratacion 75 gives thirst 0.75.
        _localPlayer.localPlayerData.thirst = player.hidratacion / 100f;
        _localPlayer.localPlayerData.hunger = player.energia / 100f;
        _localPlayer.localPlayerData.spirituality = player.salud / 100f;
        _localPlayer.localPlayerData.Coins = (uint) player.monedas;

        InitLocalPlayer(player);

        // _localPlayer here is the LocalPlayer that SetGoMapsAvatar took from the chosen model's
        // parent, not necessarily the serialized one.
        var cardAlbum = _localPlayer.gameObject.GetComponent<CardAlbum>();
        cardAlbum.AddCards(player.inventory.ToArray());
    }

    private void InitLocalPlayer(Player player)
    {
        //SAVE listener scores
        var previousScore = _localPlayer.humanPlayerData?.OnScoreUpdate?.GetInvocationList();
        // Captures the current subscribers before Init resets them; the null-conditional access
        // covers the case where humanPlayerData is not yet set.
        var previousName = _localPlayer.humanPlayerData?.OnNameUpdated?.GetInvocationList();

        //RESET listeners
        _localPlayer.Init(player.id.ToString(), player.nickname, (uint) player.score);

        //Re-apply
        if (previousScore != null)
        {
            foreach (var action in previousScore)
            {
                // GetInvocationList yields Delegate[], so each subscriber is cast back and
                // re-added one at a time.
                _localPlayer.humanPlayerData.OnScoreUpdate += (Action<uint>) action;
            }
        }

        if (previousName != null)
        {
            foreach (var action in previousName)
            {
                _localPlayer.humanPlayerData.OnNameUpdated += (Action<string>) action;
            }
        }

        // Each call adds another location listener.
        CheckDistancesTraveled();
    }

    private void CheckDistancesTraveled()
    {
        var locationManager = _avatar.goMap.locationManager;
        // The lambda captures pos, so it keeps the last rewarded position between callbacks; a
        // first update more than 20 units from the origin also scores.
        var pos = Vector3.zero;

        locationManager.onLocationChanged.AddListener((coords) =>
        {
            var vec3 = coords.convertCoordinateToVector();
            // Example: pos (0,0,0) and new (15,0,16) give about 21.9, so 3 points are added and
            // pos moves; shorter steps add nothing until the distance from the last rewarded point
            // exceeds 20.
            if ((pos - vec3).magnitude > 20f)
            {
                _localPlayer.AddScore(3);
                pos = vec3;
            }
        });
    }


    /// <summary>
    /// Hides the default model, activates the chosen one, wires its animator, and replaces the
    /// avatar's animation listeners so that only this model reacts.
    /// </summary>
    private void SetGoMapsAvatar(GameObject prefab, IEnumerable<Material> materials, string tipo)
    {
        chibiDefault.SetActive(false);
        prefab.SetActive(true);
        var animation = prefab.GetComponent<AnimatedCharacter>();
        animation.animator = prefab.GetComponent<Animator>();
        // Overwrites the serialized reference with the LocalPlayer on the model's parent.
        _localPlayer = prefab.transform.parent.GetComponent<LocalPlayer>();
        _avatar.avatarFigure = prefab;

        _avatar.OnAnimationStateChanged.RemoveAllListeners();
        _avatar.OnAnimationStateChanged.AddListener(animation.OnAnimationStateChange);

        // Child 1 is expected to hold the skinned mesh, the same rule SetAvatarSkin uses.
        _playerSkin = prefab.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>();

        SetAvatarSkin(prefab, materials, tipo);
    }

    private void SetAvatarSkin(GameObject prefab, IEnumerable<Material> materials, string tipo)
    {
        // When no material name equals tipo, this yields null and the renderer is given a null
        // material.
        var material = materials.FirstOrDefault(x => x.name.Equals(tipo));

        var skinMesh = prefab.transform.GetChild(1);
        var renderer = skinMesh.GetComponent<SkinnedMeshRenderer>();
        renderer.material = material;

        // Each call re-registers the renderer with the account editor, so the last call in
        // SetupLocalPlayer decides which renderer it edits.
        _editAccount.SetEditSkins(renderer, materials);
    }

    private HumanPlayer FindNetworkPlayer(string id)
    {
        // Linear search; if IDs are duplicated, the first match wins.
        return _playersInMap.FirstOrDefault(p => p.humanPlayerData.ID == id);
    }

    private void PoolPlayer(HumanPlayer toBePooledPlayer)
    {
        // HumanPlayer sits on child 0 of the prefab root, so the root is hidden through its
        // parent.
        toBePooledPlayer.transform.parent.gameObject.SetActive(false);
        pooledPlayers.Push(toBePooledPlayer);
    }

    private HumanPlayer NewNetworkPlayer()
    {
        // New instances are parented under this manager's transform.
        HumanPlayer newPlayer = pooledPlayers.Count > 0
            ? pooledPlayers.Pop()
            : Instantiate(networkPlayerPrefab, transform).transform.GetChild(0).GetComponent<HumanPlayer>();
        newPlayer.transform.parent.gameObject.SetActive(true);

        return newPlayer;
    }

    public void SpawnNetworkPlayer(MapPlayer player)
    {
        var humanD = new HumanPlayerData(player.id, player.nickname, 21231312);
        // Spawned at latitude and longitude by the map spawner, without taking from or adding to
        // the pool.
        var obj = MapObjSpawner.Spawn(networkPlayerPrefab, player.latitud, player.longitud, null);
        var humanP = obj.transform.GetChild(0).GetComponent<HumanPlayer>();
        var onlineAvatar = obj.GetComponent<OnlineAvatar>();
        _playersInMap.Add(humanP);
        humanP.humanPlayerData = humanD;
        if (player.tipo.Contains("_f_"))
        {
            // On a network prefab the female model is child 0 of the HumanPlayer object and the
            // male model is child 2.
            var avatarPrefab = obj.transform.GetChild(0).GetChild(0).gameObject;
            var mat = _chibiFemaleMaterials.FirstOrDefault(x => x.name.Equals(player.tipo));
            var skinMesh = avatarPrefab.transform.GetChild(1);
            var renderer = skinMesh.GetComponent<SkinnedMeshRenderer>();
            renderer.material = mat;
            var animation = avatarPrefab.GetComponent<AnimatedCharacter>();
            onlineAvatar.avatarFigure = avatarPrefab;
            onlineAvatar.OnAnimationStateChanged.RemoveAllListeners();
            // Listeners are cleared first so that only the chosen model receives animation state
            // changes.
            onlineAvatar.OnAnimationStateChanged.AddListener(animation.OnAnimationStateChange);
            avatarPrefab.SetActive(true);
        }
        else if (player.tipo.Contains("_m_"))
        {
            var avatarPrefab = obj.transform.GetChild(0).GetChild(2).gameObject;
            var mat = _chibiMaleMaterials.FirstOrDefault(x => x.name.Equals(player.tipo));
            var skinMesh = avatarPrefab.transform.GetChild(1);
            var renderer = skinMesh.GetComponent<SkinnedMeshRenderer>();
            renderer.material = mat;
            var animation = avatarPrefab.GetComponent<AnimatedCharacter>();

            onlineAvatar.avatarFigure = avatarPrefab;
            onlineAvatar.OnAnimationStateChanged.RemoveAllListeners();
            onlineAvatar.OnAnimationStateChanged.AddListener(animation.OnAnimationStateChange);
            avatarPrefab.SetActive(true);
        }
    }


    /// <summary>
    /// Same path as PlayerDisconnected; pooled instances come back only through NewPlayerConnected.
    /// </summary>
    public void RemovePlayer(string id)
    {
        var player = FindNetworkPlayer(id);
        if (null == player) return;

        _playersInMap.Remove(player);
        PoolPlayer(player);
    }


    public GoShared.GOLocationEvent OnLocalLocationChange()
    {
        return _avatar.goMap.locationManager.onLocationChanged;
    }

    public LocalPlayer GetLocalPlayer()
    {
        return _localPlayer;
    }

    public void MovePlayer(MapPlayer player)
    {
        GoShared.Coordinates newPosition = new GoShared.Coordinates(player.latitud, player.longitud);
        // Unknown IDs are ignored; the new coordinates go to the OnlineAvatar on the player's
        // parent object.
        var networkPlayer = _playersInMap.FirstOrDefault(p => p.humanPlayerData.ID == player.id);
        if (null == networkPlayer) return;
        var onlineAvatar = networkPlayer.gameObject.transform.parent.GetComponent<OnlineAvatar>();
        onlineAvatar.OnLocationChanged(newPosition);
    }

    public LocalPlayer GetPlayerData()
    {
        return _localPlayer;
    }

    private void OnDestroy()
    {
        // Clears the delegates so that subscribers are not called after this manager is destroyed.
        _localPlayer.humanPlayerData.OnScoreUpdate = null;
        _localPlayer.localPlayerData.OnCoinsUpdate = null;
    }

    private void OnSkinUpdated(Material mat)
    {
        // Applies to whichever model SetGoMapsAvatar configured last.
        _playerSkin.material = mat;
    }
}
