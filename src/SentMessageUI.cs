using NorviRen.FollowDORLATRA.Mensajeria;
using UnityEngine;
using UnityEngine.UI;

public class SentMessageUI : MonoBehaviour
{
    public string tempId, messageId, email;
    [SerializeField] private Text addressee = null;
    [SerializeField] private Text text = null;
    [SerializeField] private Text state = null;

    public void SetMessageBox(Message message)
    {
        tempId = message.tempId;
        messageId = message.id;
        addressee.text = message.to;
        text.text = message.message.text;
        SetMessageState(message.currentState);
    }

    public void SetMessageState(Message.MessageState newState) => state.text = newState.ToString();

    public void SetInvitationBox(Invitation invitation, string text, Invitation.InvitationState state)
    {
        messageId = invitation.id;
        email = invitation.email;
        addressee.text = email;
        this.text.text = text;
        SetInvitationState(invitation.currentState);
    }

    public void SetInvitationState(Invitation.InvitationState newState) => state.text = newState.ToString();
}
