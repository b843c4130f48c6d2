/*
 * Keeps one game-wide object that loads the country list with flags, holds the current user and
 * relays scene load and unload events as menu or in-game actions. Any scene not named "InGame"
 * counts as a menu, and loading one clears the user. Country lookups are static, so callers need
 * no instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public Action onInGameLoaded;
    public Action onInGameUnloaded;
    public Action onMenuLoaded;
    public Action onMenuUnloaded;
    
    public static GameManager Instance { get; private set; }

    public Player User { get; set; }

    public bool GetServerItems = false;
    public bool guestPlayer = false;// para cuando juega como invitado
    public bool correctPromotionCode = false; // se puso un codigo de promo correcto 

    public static Dictionary<string,string> CountriesDatabase;

    public static List<CountriesData> countries;

    public Sprite[] countriesFlags;

    private void Awake()
    {
        // Runs before the duplicate check, so a duplicate still reloads the static countries list
        // before it destroys itself.
        GetCountriesData();
        
        if (Instance != null && Instance != this)
        {
            Debug.LogWarning("No se permiten dos intancias de <GAMEMANAGER> , eliminando esta");
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
    }
    
    private void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SceneManager.sceneLoaded += SceneLoaded; 
        SceneManager.sceneUnloaded += SceneUnloaded;
    }
    
    void SceneUnloaded(Scene arg0)
    {
        switch (arg0.name)
        {
            case "InGame":
                onInGameUnloaded?.Invoke();
                break;
            default:
                onMenuUnloaded?.Invoke();
                break;
        }
    }

    void SceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        switch (arg0.name)
        {
            case "InGame":
                onInGameLoaded?.Invoke();
                break;
            default:
                // Returning to any menu scene drops the logged-in user, so code reading User in
                // menus gets null until it is set again.
                User = null;
                onMenuLoaded?.Invoke();
                break;
        }
    }
    
    public void QuitFollowDORLATRA()
    {
        Application.Quit();
    }
    
    public void GetCountriesData()
    {
        string path = "countries";
        TextAsset textJsonFile = Resources.Load<TextAsset>(path);
        // Reads the "countries" text asset from Resources as JSON; if the asset is missing,
        // textJsonFile is null and this line throws.
        countries = JsonConvert.DeserializeObject<List<CountriesData>>(textJsonFile.text);
        foreach (var data in countries)
        {
            // A flag matches when the sprite's name equals the lowercased alpha2Code, so "AR"
            // finds a sprite named "ar"; countries without a match keep whatever flagSprite they
            // already had.
            Sprite flag = countriesFlags.FirstOrDefault(x => x.name == data.alpha2Code.ToLower());
            if (flag != null)
            {
                data.flagSprite = flag;
            }
        }
    }

    public static Sprite GetCountryFlag(string code)
    {
        if (!CountriesDatabase.ContainsKey(code)) return null;
        
        CountriesData data = countries.FirstOrDefault(x => x.alpha2Code == code);
        return data.flagSprite;
    }
    
    public static string GetCountryName(string code)
    {
        // An unknown code gives an empty string instead of throwing.
        if (!CountriesDatabase.ContainsKey(code)) return "";
        return CountriesDatabase[code];
    }
}
