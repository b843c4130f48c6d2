/*
 * Popup for writing a message to a friend chosen from a dropdown, which is filled from the
 * server's getFriends reply. Send passes the selected nickname and the text to MessagesManager.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;
using UnityEngine.UI;

public class PopupNewMessageUI : MonoBehaviour
{
    [SerializeField] private Dropdown friends = null;
    [SerializeField] private InputField text = null;
    [SerializeField] private Button send = null;
    /// <summary>
    /// A nickname requested possibly before the friends list has arrived; it is applied again once
    /// the list loads.
    /// </summary>
    private string _wanted;

    private void Start() => send.onClick.AddListener(Send);

    public void SetPopUpNewMessage()
    {
        text.text = "";
        _wanted = null;
    }

    public void SetFriendsList()
    {
        var d = new JSONObject();
        d.AddField("playerId", GameManager.Instance.User.id);
        FindObjectOfType<NetworkService>().EmitToServer(d, "getFriends", r =>
        {
            friends.ClearOptions();
            friends.AddOptions(JArray.Parse(r[0]["friends"].ToString())
                .Select(f => new Dropdown.OptionData { text = (string)f["nickname"] }).ToList());
            // The selection resets to the first friend, then the wanted one is picked again if
            // present; a null or unknown name keeps the first.
            friends.value = 0;
            SelectAFriend(_wanted);
        });
    }

    public void SelectAFriend(string nickname)
    {
        _wanted = nickname;
        var i = friends.options.FindIndex(o => o.text == nickname);
        if (i >= 0) friends.value = i;
    }

    private void Send()
    {
        // An empty list sends nothing and keeps the popup open.
        if (friends.options.Count == 0) return;
        FindObjectOfType<MessagesManager>().SendNewMessage(friends.options[friends.value].text, text.text);
        gameObject.SetActive(false);
    }
}
