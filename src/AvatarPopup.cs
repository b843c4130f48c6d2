/*
 * Shows a popup with another player's picture and nickname when an online avatar is clicked. Start
 * caches the NetworkService, subscribes to the static OnlineAvatar.OnClicked event and hides the
 * first child panel, and OnDestroy unsubscribes. A click sends a "getUserInfo" request with that
 * player's ID. The reply callback deserializes the player and its nested extra data, fills and
 * shows the panel, and hands the same Player to OnlineProfileController.
 */
using UnityEngine;
using NorviRen.FollowDORLATRA.Networking;
using Newtonsoft.Json;
using UnityEngine.UI;

public class AvatarPopup : MonoBehaviour
{
    public const string URI_SERVICE = "http://203.0.113.10:3007/api";
    [SerializeField]
    private Image typeImage;

    [SerializeField]
    private Text typeName;

    [SerializeField]
    private Button exitBtn;

    [SerializeField]
    private OnlineProfileController OnlineProfile;


    NetworkService _ns;
    

    // Start is called before the first frame update
    void Start()
    {
        _ns = FindObjectOfType<NetworkService>();
        // The event is static, so it outlives this object; OnDestroy removes the handler so a
        // destroyed popup no longer receives clicks.
        OnlineAvatar.OnClicked += OnClickedAvatar;
        exitBtn.onClick.AddListener(ExitPopup);
        // The first child is the visible panel; hiding it instead of this object keeps the
        // component active to receive later clicks.
        transform.GetChild(0).gameObject.SetActive(false);
    }
    void OnDestroy()
    {
        OnlineAvatar.OnClicked -= OnClickedAvatar;

    }

    void OnClickedAvatar (HumanPlayer humanPlayer)
    {
        GetProfileJugador(humanPlayer);
    }

    void ExitPopup()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }

    void GetProfileJugador(HumanPlayer humanPlayer)
    {
        JSONObject _postData = new JSONObject();
        _postData.AddField("playerId", humanPlayer.humanPlayerData.ID);
        _ns.EmitToServer(_postData, "getUserInfo", CallBackUserInfo);
    }


    private void CallBackUserInfo(JSONObject obj)
    {
        Debug.Log("Json other player = " + obj);
        // The reply is read as an array whose first element carries the result; bool.Parse throws
        // if the text is not a boolean literal.
        bool success = bool.Parse(obj[0]["success"].ToString());
        if (success)
        {
            string player = obj[0]["player"].ToString();
            Player playerDeserializado = JsonConvert.DeserializeObject<Player>(player);
            // extraData arrives as a JSON string inside the player, so it is deserialized on its
            // own and stored in extraData1 before SetPopupData reads imagenPerfil.
            ExtraData1 extraData = JsonConvert.DeserializeObject<ExtraData1>(playerDeserializado.extraData);
            playerDeserializado.extraData1 = extraData;
            SetPopupData(playerDeserializado);
            OnlineProfile.SetProfile(playerDeserializado);
        }
        else
        {
            Debug.LogWarning("Json other player ERROR=> " + obj);
        }
    }

    void SetPopupData(Player data)
    {
        Texture2D texture2D = StringTransformer.StringToTexture(data.extraData1.imagenPerfil);
        // When no texture is returned, the sprite from the previously shown player stays in place.
        if (texture2D != null)
        {
            typeImage.sprite = Sprite.Create(texture2D, new Rect(0.0f, 0.0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f), 100.0f);
        }
        typeName.text =  data.nickname;
        transform.GetChild(0).gameObject.SetActive(true);

    }


}
