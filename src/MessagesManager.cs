/*
 * Keeps the in-game messages and invitations in step with the server and the MessagesControllerUI.
 * Each enable rebuilds the lists from the server. Start subscribes to pushed new messages, and
 * OnDestroy removes that same listener array. Sent messages appear at once as Pending and are
 * matched to the server's reply by a client tempId.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NorviRen.FollowDORLATRA.Mensajeria;
using NorviRen.FollowDORLATRA.Networking;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;

public class MessagesManager : MonoBehaviour
{
    [SerializeField] private Text[] counters = null;
    private Conversation _conversation = new Conversation();
    private MessagesControllerUI _ui;
    private SocketListener[] _listeners;

    private void OnEnable()
    {
        // The UI must be found before the refresh, which uses it. OnEnable runs before Start, so
        // the first refresh happens before the socket subscription.
        if (!_ui) _ui = FindObjectOfType<MessagesControllerUI>();
        RefreshMessagesAndInvitations(() => { });
    }

    private void Start()
    {
        _listeners = new[] { new SocketListener("newMessage", OnNewMessage, "InGame") };
        Ns.SuscribeToSocket(_listeners);
    }

    private void OnDestroy()
    {
        if (_listeners != null && Ns) Ns.DisposeSocket(_listeners);
    }

    /// <summary>
    /// Searched again on every use and never cached.
    /// </summary>
    private static NetworkService Ns => FindObjectOfType<NetworkService>();

    /// <summary>
    /// Returns a fresh object on each call, so callers can add fields without touching other
    /// requests.
    /// </summary>
    private static JSONObject Data()
    {
        var d = new JSONObject();
        d.AddField("playerId", GameManager.Instance.User.id);
        return d;
    }

    /// <summary>
    /// Reads the key from the response's first element and deserializes it as an array.
    /// </summary>
    private static T[] Get<T>(JSONObject r, string key) => JsonConvert.DeserializeObject<T[]>(r[0][key].ToString());

    private static bool Ok(JSONObject r) => r[0]["success"].ToString() == "true";

    private void Check()
    {
        _ui.CheckIfHaveReceivedMessages(_ui.RecieveMessageUis.Count);
        _ui.CheckIfHaveSentMessages(_ui.SentMessageUi.Count);
    }

    public void RefreshMessagesAndInvitations(Action done)
    {
        // Old rows and the conversation are discarded first, so nothing is listed twice after the
        // reload.
        _ui.SentMessageUi.ForEach(r => r.Recycle());
        _ui.RecieveMessageUis.ForEach(r => r.Recycle());
        _ui.SentMessageUi.Clear();
        _ui.RecieveMessageUis.Clear();
        foreach (var t in counters)
        {
            t.text = "0";
            t.transform.parent.gameObject.SetActive(false);
        }
        _conversation = new Conversation();
        // Invitations are requested only after the messages succeed, and done runs only when both
        // requests succeed.
        Ns.EmitToServer(Data(), "getMessages", r =>
        {
            if (!Ok(r)) return;
            _ui.ResetUnreadMessagesCount();
            var received = Get<Message>(r, "received");
            _conversation.AddReceivedMessages(received);
            foreach (var m in received) _ui.SetReceivePrefab(m);
            foreach (var m in Get<Message>(r, "sent"))
            {
                // Sent messages loaded from the server without a tempId use their id instead, so
                // their rows can still be matched by tempId.
                m.tempId ??= m.id;
                _conversation.SendMessage(m);
                _ui.SetSentPrefab(m);
            }
            Ns.EmitToServer(Data(), "getInvitations", i =>
            {
                if (!Ok(i)) return;
                foreach (var inv in Get<Invitation>(i, "received")) _ui.SetInvitationsPrefab(inv);
                foreach (var inv in Get<Invitation>(i, "sent")) _ui.SetSentInvitationPrefab(inv);
                Check();
                done();
            });
        });
    }

    private void OnNewMessage(SocketIOEvent e)
    {
        var m = JsonConvert.DeserializeObject<Message>(e.data["message"].ToString());
        _conversation.ReceiveMessage(m);
        _ui.SetReceivePrefab(m);
        Check();
    }

    public void SendReadConfirmation(Message message)
    {
        var d = Data();
        d.AddField("messageId", message.id);
        // There is no callback: the message is marked Read locally without waiting for the server.
        Ns.EmitToServer(d, "readMessage");
        _conversation.UpdateReceived(message.id, Message.MessageState.Read);
    }

    public void SendNewMessage(string to, string text)
    {
        var me = GameManager.Instance.User.nickname;
        // The tempId is a random GUID written as 32 hex digits; the date uses the device culture's
        // short date and time format.
        var m = new Message
        {
            tempId = Guid.NewGuid().ToString("N"), from = me, to = to, currentState = Message.MessageState.Pending,
            message = new Content { nickname = me, text = text, date = DateTime.Now.ToString("g") }
        };
        _conversation.SendMessage(m);
        _ui.SetSentPrefab(m);
        Check();
        var d = Data();
        d.AddField("to", to);
        d.AddField("tempId", m.tempId);
        d.AddField("text", text);
        Ns.EmitToServer(d, "sendMessage", r =>
        {
            // On failure the message stays Pending; on success it takes the server id and becomes
            // Sent.
            if (!Ok(r)) return;
            m.id = r[0]["id"].str;
            m.currentState = Message.MessageState.Sent;
            // A refresh may have replaced the rows: it shows the message from the server.
            var row = _ui.SentMessageUi.Find(x => x.tempId == m.tempId);
            if (row == null) return;
            row.messageId = m.id;
            _ui.UpdateMessageState(m.id, Message.MessageState.Sent);
        });
    }

    public void AnswerInvitation(string invitationId, bool accept)
    {
        var d = Data();
        d.AddField("invitationId", invitationId);
        d.AddField("accept", accept);
        Ns.EmitToServer(d, "answerInvitation", r =>
        {
            if (!Ok(r)) return;
            _ui.UpdateRecieveInvitationState(invitationId, accept ? Invitation.InvitationState.Acepted : Invitation.InvitationState.Rejected);
            // Removes one badge count for each answered invitation.
            FindObjectOfType<LocalPlayerUI>().SetCantMessages(-1);
        });
    }
}
