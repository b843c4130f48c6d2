/*
 * Renders one row in a message list, either a chat message or an invitation, and forwards clicks
 * to a shared MessagesControllerUI. SetMessageBox or SetMessageInvitation must be called first,
 * since each stores the item that its click handler later reads. For invitations, the state
 * decides which of three status markers is visible and whether a click opens a popup.
 */
using NorviRen.FollowDORLATRA.Mensajeria;
using UnityEngine;
using UnityEngine.UI;

public class ReceiveMessageUI : MonoBehaviour
{
    [SerializeField] private Text emisorName = null;
    [SerializeField] private Text message = null;
    [SerializeField] private Text messageTime = null;
    [SerializeField] private GameObject newMessagesCant = null;
    [SerializeField] private Button btnFriendBox =null;
    [SerializeField] private Image photo = null;
    private string _emisorId;
    public string messageId;

    private Invitation.InvitationState InvitationState;
    private Invitation _currentInvitation;
    private Message _currentMessage;
    
    [Space(20)]
    [Header("Invitaciones UI")]
    [SerializeField] private GameObject _pendingUi = null;
    [SerializeField] private GameObject _acceptedUi = null;
    [SerializeField] private GameObject _rejectedUi = null;
    
    /// <summary>
    /// Static, so every row shares the one controller found by the first row whose Start runs.
    /// </summary>
    private static MessagesControllerUI UI = null;

   private void Start()
    {
        if(UI == null) UI = FindObjectOfType<MessagesControllerUI>();
    }

    public void SetMessageBox(Message message)
    {
        Content msgToShow = message.message;
        this.photo.sprite = msgToShow.image;
        this.messageId = message.id;
        this.emisorName.text = msgToShow.nickname;
        this.message.text = msgToShow.text;
        // Shows the current local time at the moment the row is filled, not a time taken from the
        // message.
        this.messageTime.text = System.DateTime.Now.ToShortTimeString();

        this._currentMessage = message;
        btnFriendBox.onClick.AddListener(OnMessageClicked);
        
        // The unread marker is hidden only for Read messages; other states leave it as it was.
        if(message.currentState == Message.MessageState.Read)
        {
            this.newMessagesCant.SetActive(false);
        }

    }

    public void SetMessageInvitation(Invitation invitation)
    {
        _currentInvitation = invitation;
        
        messageId = invitation.id;
        this.emisorName.text = invitation.from;
        this.message.text = invitation.message;
        btnFriendBox.onClick.AddListener(OnInvitationClicked);

        SetInvitationStateUi(invitation.currentState);
    }

    /// <summary>
    /// Needs _currentInvitation set by SetMessageInvitation. The state is written back into the
    /// invitation, all markers are hidden and at most one is shown again; InOtherEteam and
    /// NotIngame leave none visible, and any other value throws.
    /// </summary>
    public void SetInvitationStateUi(Invitation.InvitationState state)
    {
        _currentInvitation.currentState = state;
        
        
        _pendingUi.SetActive(false);
        _acceptedUi.SetActive(false);
        _rejectedUi.SetActive(false);
        
        switch (state)
        {
            case Invitation.InvitationState.Pending:
                _pendingUi.SetActive(true);
                break;
            case Invitation.InvitationState.Acepted:
                _acceptedUi.SetActive(true);
                break;
            case Invitation.InvitationState.Rejected:
                _rejectedUi.SetActive(true);
                break;
            case Invitation.InvitationState.InOtherEteam:
                break;
            case Invitation.InvitationState.NotIngame:
                break;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }

    void OnMessageClicked()
    {
        this.newMessagesCant.SetActive(false);
        UI.SetPopupReceived(_currentMessage);
    }

    void OnInvitationClicked()
    {
        if (_currentInvitation == null) return;
        
        // Only pending invitations open the popup, which receives the texts currently shown in
        // this row.
        if (_currentInvitation.currentState != Invitation.InvitationState.Pending) return;
        
        newMessagesCant.SetActive(false);
        UI.SetPopupInvitation(_currentInvitation.id,emisorName.text,message.text);
    }
    
}
