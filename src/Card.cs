/*
 * Lets a map card start a trivia when clicked and report its pickup or discard to the server. Both
 * reports carry the player id and the map item id from temporalData. CardDB fills temporalData
 * when it spawns the card, so it must be set before either report.
 */
using System;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;

public class Card : MonoBehaviour
{
    public MapItem temporalData;

    public bool IsDirty { get; set; }

    private void OnMouseDown()
    {
        TriviaController.Instance.MostrarTrivia(this);
    }

    public void OnTriviaSucceeded()
    {
        Emit("pickUpItem", TriviaController.Instance.PickUpItem);
    }

    // Only a card answered wrong is discarded; a card won is picked up instead.
    public void DestroyCard()
    {
        if (IsDirty) Emit("discardItem", TriviaController.Instance.DiscardItem);
    }

    private void Emit(string ev, Action<JSONObject> callback)
    {
        var data = new JSONObject();
        data.AddField("playerId", GameManager.Instance.User.id);
        data.AddField("id", temporalData.id);
        FindObjectOfType<NetworkService>().EmitToServer(data, ev, callback);
    }
}
