/*
 * Shows a received message and lets the player close it or reply.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupReceivedUI : MonoBehaviour
{
    [SerializeField] private Text from = null;
    [SerializeField] private Text nickname = null;
    [SerializeField] private Text text = null;
    [SerializeField] private Button close = null;
    [SerializeField] private Button reply = null;

    private void Start()
    {
        close.onClick.AddListener(() => gameObject.SetActive(false));
        reply.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            // The sender text shown in the popup becomes the recipient of the new message.
            FindObjectOfType<MessagesControllerUI>().SetPopupNewMessageToFriend(from.text);
        });
    }

    public void SetPopupValues(string from, string nickname, string text)
    {
        this.from.text = from;
        this.nickname.text = nickname;
        this.text.text = text;
    }
}
