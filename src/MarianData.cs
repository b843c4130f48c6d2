/*
 * Defines a ScriptableObject card for a Marian advocation, saint or blessed, plus plain data
 * classes that Newtonsoft.Json fills from JSON. Init copies the shared fields through
 * CardData.Init, then the type-specific text and the three quiz phrases taken from a QuestionData,
 * and finally picks the icon. The type field drives GetInitials, GetCardSubType and SetIcon, so
 * all three follow the card's advocation type.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "MarianAdvocation", menuName = "Interactables/MarianAdvocation")]
[Serializable]
public class MarianAdvocation : CardData
{
    public AdvocationType type;
    public string phrase;
    public string prayer;
    public string commemoration;
    public string century;
    public string place; 
    public string country;
    public Sprite countryFlag;
    public string festivalDay;
    public string festivalDate;
    public string festivalMonth;
    public string placeVeneration;
    //Preguntas

    public string wrongPhrase1;
    public string correctPhrase;
    public string wrongPhrase2;

    /// <summary>
    /// question must not be null: its three phrases are read directly, so a null argument throws
    /// NullReferenceException before the icon is set.
    /// </summary>
    public void Init(int iD, Sprite art, string name, string description, Rarity rarity, string onPickUpPlay,
        AdvocationType type, string commonName, string completeName, string phrase, string prayer,
        string extraInfo, string commemoration, string birthDate, string deathDate, string advocationDate, string country, 
        Sprite countryFlag, string deathPlace, string festivalDay, string festivalDate, string festivalMonth, string placeVeneration, 
        string place, string alpha2code, QuestionData question)
    {
        base.Init(iD, art, name, description, rarity, onPickUpPlay, alpha2code);
        this.type = type;
        this.phrase = phrase;
        this.prayer = prayer;
        this.commemoration = commemoration;
        century = birthDate;
        this.country = country;
        this.countryFlag = countryFlag;
        this.festivalDay = festivalDay;
        this.festivalDate = festivalDate;
        this.festivalMonth = festivalMonth;
        this.placeVeneration = placeVeneration;
        this.place = place;
        this.alpha2code = alpha2code?.ToLower();
        this.wrongPhrase1 = question.wrongPhrase1;
        this.wrongPhrase2 = question.wrongPhrase2;
        this.correctPhrase = question.correctPhrase;
        // SetIcon runs last so it sees the type assigned above, and it needs CardDB.Instance to be
        // available at this point.
        SetIcon();
    }

    public override string GetInitials()
    {
        // Blessed gives "B" and Saint gives "S"; MarianAdvocation, or any value outside the enum,
        // falls to the default "M".
        switch (type)
        {
            case AdvocationType.Blessed:
                return "B";
            case AdvocationType.Saint:
                return "S";
            default:
                return "M";
        }
    }

    public override Type GetCardClassType()
    {
        return typeof(MarianAdvocation);
    }

    public override string GetCardSubType()
    {
        // Returns the Spanish label for the subtype; as in GetInitials, unlisted values get the
        // Marian label.
        switch (type)
        {
            case AdvocationType.Blessed:
                return "Beato";
            case AdvocationType.Saint:
                return "Santo";
            default:
                return "Advocación Mariana";
        }
    }

    public override string GetOneLinerInfo()
    {
        return " ";
    }

    public override void SetIcon()
    {
        // Only MarianAdvocation gets its own sprite; Blessed and Saint both use the Saint item
        // type's sprite.
        if (type == AdvocationType.MarianAdvocation) icon = CardDB.Instance.GetItemTypeData(ServerItem.Type.MarianAdvocation).ItemSprite;
        else icon = CardDB.Instance.GetItemTypeData(ServerItem.Type.Saint).ItemSprite;

    }
    /// <summary>
    /// Values are explicit because Unity stores enum fields as integers in assets, so renumbering
    /// would change the type of existing cards.
    /// </summary>
    public enum AdvocationType
    {
        Blessed = 0,
        Saint = 1,
        MarianAdvocation = 2
    }



}

[System.Serializable]
public class SaintAndBlessedDescription
{
    public string who { get; set; }
    public string place { get; set; }
    public string phrase { get; set; }
    public string prayer { get; set; }
    public string country { get; set; }
    /// <summary>
    /// abstract is a C# keyword, so the JSON key "abstract" is mapped onto abstractText.
    /// </summary>
    [JsonProperty(PropertyName = "abstract")]
    public string abstractText { get; set; }
    public string birthdate { get; set; }
    public string deathdate { get; set; }
    public string deathplace { get; set; }
    public string nationality { get; set; }
    public string canonization { get; set; }
    public string completeName { get; set; } 
    public string deathcountry { get; set; }
    public string beatification { get; set; }
    public string commemoration { get; set; }
}

[System.Serializable]
public class QuestionData
{
    public string wrongPhrase1 { get; set; }
    public string wrongPhrase2 { get; set; }
    public string correctPhrase { get; set; }
}

/// <summary>
/// Wrapper for JSON whose top-level "question" object holds the three phrases that Init copies.
/// </summary>
[System.Serializable]
public class QuestionObject
{
    public QuestionData question { get; set; }
}
