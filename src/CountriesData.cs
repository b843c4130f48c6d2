/*
 * Country record read from JSON, with the name in several languages; the flag sprite is excluded
 * from serialization.
 */
using Newtonsoft.Json;
using UnityEngine;

public class CountriesData
{
    public string alpha2Code, name;
    public Translations translations;
    [JsonIgnore]
    public Sprite flagSprite;
}

public class Translations
{
    public string es, pt, fr, it;
}
