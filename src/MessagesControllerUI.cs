/*
 * Builds the message screen's rows. Received and sent messages and invitations are spawned from
 * the object pool under their parent transforms and tracked in two lists, which later state
 * updates search by id, temporary id or email. Unread and pending counts live as numbers in Text
 * labels, raised and lowered by two helpers, while LocalPlayerUI gets the matching change to the
 * player's unread count. MessagesManager, found in Start, handles refreshes and read
 * confirmations; the popups for new, received and invitation messages are filled here and then
 * shown.
 */
using System.Collections.Generic;
using NorviRen.FollowDORLATRA.Mensajeria;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class MessagesControllerUI : MonoBehaviour
{
    #region Variables
    [SerializeField] private Transform receivedParent = null;
    [SerializeField] private Transform sentParent = null;

    /// <summary>
    /// Searched with SingleOrDefault by several keys, so a key matching two rows would throw;
    /// SetSentPrefab skips a message whose tempId is already listed.
    /// </summary>
    [HideInInspector] public List<SentMessageUI> SentMessageUi = new List<SentMessageUI>();
    [HideInInspector] public List<ReceiveMessageUI> RecieveMessageUis = new List<ReceiveMessageUI>();

    [SerializeField] public GameObject dontSentMessages = null;
    [SerializeField] public GameObject dontReceivedMessages = null;
    [SerializeField] private GameObject receivedPrefab = null;
    [SerializeField] private GameObject sentPrefab = null;
    [SerializeField] private GameObject recieveInvitationPrefab = null;
    [SerializeField] private GameObject sentInvitationPrefab = null;

    [SerializeField] private GameObject popupNewMessage = null;
    [SerializeField] private GameObject popupReceived = null;
    [SerializeField] private GameObject popupInvitation = null;

    [SerializeField] private Text cantMessagesReceived = null;
    [SerializeField] private Text cantMessagesPend = null;

    [SerializeField] private Button btnNewMessage = null;
    [SerializeField] private Button _refreshMessages = null;

    [SerializeField] private Animation _refreshAnimation;

    private LocalPlayerUI _localPlayerUI;
    private MessagesManager _messagesManager;

    #endregion

    #region Methods

    private void Start()
    {
        _localPlayerUI = FindObjectOfType<LocalPlayerUI>();

        btnNewMessage?.onClick.AddListener(() => SetPopupNewMessage());

        _refreshMessages?.onClick.AddListener(() => RefreshMessages());
        
        _messagesManager = FindObjectOfType<MessagesManager>();
    }

    private void RefreshMessages()
    {
        _refreshAnimation.Play();
        // Plays the refresh animation and asks MessagesManager to reload messages and invitations,
        // passing an empty completion callback.
        _messagesManager.RefreshMessagesAndInvitations(() => {  });
    }

    public void SetReceivePrefab(Message message)
    {
        var instancedMsgUi = ObjectPool.Spawn(receivedPrefab, receivedParent).GetComponent<ReceiveMessageUI>();
        // SetAsFirstSibling puts the newest row at the top of the list.
        instancedMsgUi.gameObject.transform.SetAsFirstSibling();
      
        instancedMsgUi.SetMessageBox(message);
        RecieveMessageUis.Add(instancedMsgUi);

        // An unread message raises the received counter and the player's unread count by one, and
        // also runs UpdateMessageState for its id.
        if (message.currentState != Message.MessageState.Read)
        {
            UpdateMessageState(message.id, Message.MessageState.Read);
            AddMsgCantView(cantMessagesReceived);
            _localPlayerUI.SetCantMessages(1);
        }
    }

    public void SetSentPrefab(Message message)
    {
        // A row with the same temporary id means this message is already shown, so it is not
        // spawned twice.
        var instancedMsgUi = SentMessageUi.SingleOrDefault(x => x.tempId == message.tempId);
        if(instancedMsgUi != null) return;

        instancedMsgUi = ObjectPool.Spawn(sentPrefab, sentParent).GetComponent<SentMessageUI>();
        instancedMsgUi.gameObject.transform.SetAsFirstSibling();
        instancedMsgUi.SetMessageBox(message);

        SentMessageUi.Add(instancedMsgUi);
       
        if(message.currentState == Message.MessageState.Pending)
        {
            AddMsgCantView(cantMessagesPend);
        }
    }

  

    /// <summary>
    /// The label's text must parse as an integer or int.Parse throws; for example, "3" becomes "4"
    /// and the badge holding the label is shown.
    /// </summary>
    private void AddMsgCantView(Text label)
    {
        int msgCant = int.Parse(label.text);
        ++msgCant;
        label.text = msgCant.ToString();
        label.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clamped at zero: "1" becomes "0" and hides the badge, and "0" stays "0" rather than going
    /// negative.
    /// </summary>
    private void SubstractMsgView(Text label)
    {
        int msgCant = int.Parse(label.text);
        --msgCant;
        msgCant = msgCant < 0 ? 0 : msgCant;
        label.transform.parent.gameObject.SetActive(msgCant > 0);
        label.text = msgCant.ToString();
    }

    public void UpdateSentPrefab(string messageId, Message.MessageState state)
    {
        var instancedMsgUi = SentMessageUi.SingleOrDefault(m => m.messageId == messageId);

        instancedMsgUi?.SetMessageState(state);
    }

    /// <summary>
    /// The pending counter is lowered even when no sent row has this email.
    /// </summary>
    public void UpdateSentInvitationState(string email, Invitation.InvitationState state)
    {
        var instancedMsgUi = SentMessageUi.SingleOrDefault(m => m.email == email);

        if (instancedMsgUi != null) instancedMsgUi.SetInvitationState(state);

        SubstractMsgView(cantMessagesPend);
    }

    /// <summary>
    /// Matched by message id among received rows; like the sent-side update, it lowers the pending
    /// counter whether or not a row was found.
    /// </summary>
    public void UpdateRecieveInvitationState(string id, Invitation.InvitationState state)
    {
        var instancedMsgUi = RecieveMessageUis.SingleOrDefault(m => m.messageId == id);

        if (instancedMsgUi != null) instancedMsgUi.SetInvitationStateUi(state);

        SubstractMsgView(cantMessagesPend);

    }

    public void SetInvitationsPrefab(Invitation invitation)
    {
        var instancedMsgUi = ObjectPool.Spawn(recieveInvitationPrefab, receivedParent).GetComponent<ReceiveMessageUI>();

        // Any message carried by the invitation is replaced by this fixed text.
        invitation.message = "Te ha invitado a unirte a su eTeam";
        instancedMsgUi.SetMessageInvitation(invitation);

        RecieveMessageUis.Add(instancedMsgUi);

        // Looked up again here in case this runs before Start has set it.
        if (_localPlayerUI == null) _localPlayerUI = FindObjectOfType<LocalPlayerUI>();

        if (invitation.currentState == Invitation.InvitationState.Pending) _localPlayerUI.SetCantMessages(1);
    }

    public void ResetUnreadMessagesCount()
    {
        _localPlayerUI.ResetCantMessages();
    }

    public void SetSentInvitationPrefab(Invitation invitation)
    {
        var instancedMsgUi = ObjectPool.Spawn(sentInvitationPrefab, sentParent).GetComponent<SentMessageUI>();
        const string _invitation = "Le has invitado a unirse a tu eTeam";
        // The row is always drawn as pending, while the player's count rises only when the
        // invitation itself is pending.
        instancedMsgUi.SetInvitationBox(invitation, _invitation,Invitation.InvitationState.Pending);
        if (invitation.currentState == Invitation.InvitationState.Pending) _localPlayerUI.SetCantMessages(1);
        SentMessageUi.Add(instancedMsgUi);
    }

    public void SetPopupNewMessage()
    {
        var instancedMsg = popupNewMessage.GetComponent<PopupNewMessageUI>();
        instancedMsg.SetPopUpNewMessage();
        instancedMsg.SetFriendsList();
        popupNewMessage.SetActive(true);
    }

    public void SetPopupNewMessageToFriend(string friendNickname)
    {
        var instancedMsg = popupNewMessage.GetComponent<PopupNewMessageUI>();
        instancedMsg.SetPopUpNewMessage();
        instancedMsg.SetFriendsList();
        instancedMsg.SelectAFriend(friendNickname);
        popupNewMessage.SetActive(true);
    }

    public void SetPopupReceived(Message message)
    {
        var content = message.message;
        var instancedPopup = popupReceived.GetComponent<PopupReceivedUI>();
        instancedPopup.SetPopupValues(message.from, content.nickname, content.text);
        popupReceived.SetActive(true);

        // Marking the message read before confirming means reopening it sends no second
        // confirmation and lowers the counts only once.
        if (message.currentState != Message.MessageState.Read)
        {
            message.currentState = Message.MessageState.Read;
            _messagesManager.SendReadConfirmation(message);
            _localPlayerUI.SetCantMessages(-1);
            SubstractMsgView(cantMessagesReceived);
        }
    }

    public void SetPopupInvitation(string invitationId, string emisorName, string emisorMessage)
    {
        var instancedPopup = popupInvitation.GetComponent<PopupInvitationUI>();
        instancedPopup.SetPopupValues(invitationId, emisorName, emisorMessage);
        popupInvitation.SetActive(true);
    }

    public void UpdateMessageState(string id, Message.MessageState state)
    {
        // FirstOrDefault, unlike the other lookups, tolerates duplicate ids; the pending counter
        // drops whether or not a row was found.
        var instancedMsgUi = SentMessageUi.FirstOrDefault(x => x.messageId == id);

        if (instancedMsgUi != null) instancedMsgUi.SetMessageState(state);
        SubstractMsgView(cantMessagesPend);
    }

    public void CheckIfHaveReceivedMessages(int cantMsgReceived)
    {
        // Shows the empty-list placeholder only when the count is zero.
        if (cantMsgReceived == 0)
        {
            dontReceivedMessages.SetActive(true);
        }
        else dontReceivedMessages.SetActive(false);
    }

    public void CheckIfHaveSentMessages(int cantMsgSent)
    {
        if (cantMsgSent == 0)
        {
            dontSentMessages.SetActive(true);
        }
        else dontSentMessages.SetActive(false);
    }

    #endregion
}
