/*
 * A player component and its data; setting Score notifies OnScoreUpdate with the new value.
 */
using System;

public class HumanPlayer : BaseCharacter
{
    public HumanPlayerData humanPlayerData;
}

public class HumanPlayerData
{
    public string ID;
    public string Name;
    public Action<uint> OnScoreUpdate;
    public Action<string> OnNameUpdated;
    private uint _score;

    public uint Score
    {
        get => _score;
        set
        {
            _score = value;
            OnScoreUpdate?.Invoke(value);
        }
    }

    public HumanPlayerData(string ID, string name, uint score)
    {
        this.ID = ID;
        Name = name;
        // Writes the field directly, so construction fires no score notification.
        _score = score;
    }
}
