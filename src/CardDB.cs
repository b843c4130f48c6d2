/*
 * Holds the card catalog and places items on the map. Start asks the server for every item and
 * turns each into a Biblical or MarianAdvocation card that SearchByID serves; video items get no
 * card. When NetworkService announces the online player, it asks for the items around the current
 * location. It then spawns each item not yet placed, using the video or the card prefab according
 * to its tipo, and gives Card objects their MapItem.
 */
using System;
using System.Collections.Generic;
using GoShared;
using Newtonsoft.Json;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;

[Serializable]
public class ItemTypeData
{
    public ServerItem.Type type;
    public Sprite ItemSprite;
}

public class CardDB : MonoBehaviour
{
    public static CardDB Instance { get; private set; }

    [SerializeField] private ItemTypeData[] itemTypes;
    [SerializeField] private Sprite defaultArt;
    [SerializeField] private GameObject cardPrefab;
    [SerializeField] private GameObject videoPrefab;
    [SerializeField] private Transform mapParent;

    private List<ServerItem> _items = new List<ServerItem>();
    private readonly List<CardData> _cards = new List<CardData>();
    /// <summary>
    /// Ids of map items already spawned, so repeated map requests never place the same item twice.
    /// </summary>
    private readonly HashSet<int> _onMap = new HashSet<int>();
    private NetworkService _ns;

    private void Awake()
    {
        Instance = this;
        _ns = FindObjectOfType<NetworkService>();
        // Unsubscribed in OnDestroy, so the service stops calling a destroyed catalog.
        _ns.OnInitOnlinePlayer += RequestMapItems;
    }

    private void Start()
    {
        _ns.EmitToServer(new JSONObject(), "getItems", OnItems);
    }

    private void OnDestroy()
    {
        _ns.OnInitOnlinePlayer -= RequestMapItems;
    }

    /// <summary>
    /// Both lookups return null when no entry has the id.
    /// </summary>
    public ServerItem GetItem(int id) => _items.Find(i => i.id == id);

    public CardData SearchByID(int id) => _cards.Find(c => c.ID == id);

    public ItemTypeData GetItemTypeData(ServerItem.Type type) => Array.Find(itemTypes, t => t.type == type);

    private void OnItems(JSONObject res)
    {
        // The response's first element holds the items array, which Newtonsoft reads into server
        // items.
        _items = JsonConvert.DeserializeObject<List<ServerItem>>(res[0]["items"].ToString());
        foreach (var i in _items)
        {
            // Type values at or below NewTestament, that is OldTestament and NewTestament, become
            // biblical cards. The type's name is parsed into BiblicalType, so that name must exist
            // there or Enum.Parse throws.
            if (i.type <= ServerItem.Type.NewTestament)
            {
                var b = ScriptableObject.CreateInstance<Biblical>();
                b.Init(i.id, defaultArt, i.name, i.description, i.rarity, null, i.book, i.read, i.category,
                    Enum.Parse<Biblical.BiblicalType>(i.type.ToString()), i.alpha2code, i.question);
                _cards.Add(b);
            }
            else if (i.type != ServerItem.Type.Video)
            {
                var m = ScriptableObject.CreateInstance<MarianAdvocation>();
                // A missing country code becomes empty for the country lookups, while the raw
                // value, possibly null, is still passed as the card's code.
                var code = i.alpha2code ?? "";
                m.Init(i.id, defaultArt, i.name, i.description, i.rarity, null,
                    Enum.Parse<MarianAdvocation.AdvocationType>(i.type.ToString()), i.name, i.name, i.phrase, i.prayer,
                    null, i.commemoration, i.birthDate, null, null, GameManager.GetCountryName(code),
                    GameManager.GetCountryFlag(code), null, null, i.festivalDate, null, null, i.place, i.alpha2code, i.question);
                _cards.Add(m);
            }
        }
    }

    private void RequestMapItems()
    {
        var location = FindObjectOfType<LocationManager>().currentLocation;
        var data = new JSONObject();
        // Coordinates go as floats here, unlike the invariant-culture strings that
        // InitOnlinePlayer sends.
        data.AddField("latitud", (float)location.latitude);
        data.AddField("longitud", (float)location.longitude);
        _ns.EmitToServer(data, "getMapItems", OnMapItems);
    }

    private void OnMapItems(JSONObject res)
    {
        foreach (var item in JsonConvert.DeserializeObject<List<MapItem>>(res[0]["items"].ToString()))
        {
            // HashSet.Add returns false for an id already on the map, which skips it.
            if (!_onMap.Add(item.id)) continue;
            var obj = MapObjSpawner.Spawn(item.tipo == "video" ? videoPrefab : cardPrefab, item.lat, item.lng, mapParent);
            obj.name = item.tipo + item.id;
            item.SetGameObject(obj);
            var card = obj.GetComponent<Card>();
            // Only prefabs that have a Card component receive the item data.
            if (card) card.temporalData = item;
        }
    }
}
