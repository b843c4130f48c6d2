/*
 * The local player component: it sets up player data, adds score through the notifying setter and
 * shows sprites in a video panel. LocalPlayerData holds survival stats and coins that notify on
 * change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LocalPlayer : HumanPlayer
{
    public LocalPlayerData localPlayerData = new LocalPlayerData();
    [SerializeField] private GameObject videoPanel;

    public void Init(string id, string name, uint score)
    {
        // A new data object replaces the old one, so handlers attached to the previous
        // OnScoreUpdate stop receiving updates.
        humanPlayerData = new HumanPlayerData(id, name, score);
    }

    public void AddScore(uint n)
    {
        humanPlayerData.Score += n;
    }

    public void OpenVideo(Sprite sprite)
    {
        // The panel is activated first because GetComponentInChildren skips inactive children by
        // default.
        videoPanel.SetActive(true);
        videoPanel.GetComponentInChildren<Image>().sprite = sprite;
    }
}

public class LocalPlayerData
{
    public float thirst, hunger, spirituality;
    public Action<uint> OnCoinsUpdate;
    private uint _coins;

    public uint Coins
    {
        get => _coins;
        set
        {
            _coins = value;
            OnCoinsUpdate?.Invoke(value);
        }
    }
}
