/*
 * Shows a received invitation and sends the player's accept or reject answer through
 * MessagesManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupInvitationUI : MonoBehaviour
{
    [SerializeField] private Text emisorName = null;
    [SerializeField] private Text emisorMessage = null;
    [SerializeField] private Button accept = null;
    [SerializeField] private Button reject = null;
    private string _invitationId;

    private void Start()
    {
        accept.onClick.AddListener(() => Answer(true));
        reject.onClick.AddListener(() => Answer(false));
    }

    public void SetPopupValues(string invitationId, string emisorName, string emisorMessage)
    {
        // Answer sends this stored id, so the values must be set before a button is pressed.
        _invitationId = invitationId;
        this.emisorName.text = emisorName;
        this.emisorMessage.text = emisorMessage;
    }

    private void Answer(bool ok)
    {
        FindObjectOfType<MessagesManager>().AnswerInvitation(_invitationId, ok);
        // The popup hides at once, without waiting for the server's answer.
        gameObject.SetActive(false);
    }
}
