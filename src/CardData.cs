/*
 * Abstract ScriptableObject base for cards. It holds the shared ID, art, text and rarity fields,
 * and declares hooks that subclasses fill in for initials, class type, subtype, summary and icon.
 */
using System;
using UnityEngine;

[System.Serializable]
public abstract class CardData : ScriptableObject
{

    public int ID;
    public Sprite art;
    public Sprite icon;
    public string name;
    public string description;
    public Rarity rarity;
    public string alpha2code;


    public abstract string GetInitials();

    public abstract Type GetCardClassType();

    public abstract string GetCardSubType();

    public abstract string GetOneLinerInfo();

    /// <summary>
    /// Subclass Init methods call this first. It stores alpha2code lower-cased, and a null code
    /// stays null.
    /// </summary>
    protected void Init(int iD, Sprite art, string name, string description, Rarity rarity, string onPickUpPlay, string alpha2code)
    {
        ID = iD;
        this.art = art;
        this.name = name;
        this.description = description;
        this.rarity = rarity;
        this.alpha2code = alpha2code?.ToLower();
    }

    public abstract void SetIcon();
}
