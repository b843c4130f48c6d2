/*
 * Fills profile labels from a Player. For the local player, it also keeps score and coins live
 * through the data objects' change events.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class ProfileController : MonoBehaviour
{
    [SerializeField] protected Text nickname, score, monedas, pais, region, ciudad;
    [SerializeField] protected Image picture;
    private bool _following;

    // The local player's profile shows the score and coins of its first opening and follows them from then on.
    private void OnEnable()
    {
        // The flag makes the subscription happen once, however often the panel is enabled; online
        // profiles never subscribe.
        if (_following || this is OnlineProfileController) return;
        _following = true;
        var local = FindObjectOfType<PlayersManager>().GetLocalPlayer();
        local.humanPlayerData.OnScoreUpdate += ShowScore;
        local.localPlayerData.OnCoinsUpdate += ShowCoins;
        // The events fire only on change, so the current values are shown right away.
        ShowScore(local.humanPlayerData.Score);
        ShowCoins(local.localPlayerData.Coins);
    }

    private void ShowScore(uint value) => score.text = value.ToString();

    private void ShowCoins(uint value) => monedas.text = value.ToString();

    public void SetLocalPlayerProfile(Player player)
    {
        // extraData is parsed only when extraData1 is null, and the result is cached on the
        // player.
        var extra = player.extraData1 ??= JsonConvert.DeserializeObject<ExtraData1>(player.extraData);
        nickname.text = player.nickname;
        score.text = player.score.ToString();
        monedas.text = player.monedas.ToString();
        pais.text = GameManager.GetCountryName(player.pais ?? "");
        region.text = extra.region;
        ciudad.text = extra.ciudad;
        var texture = StringTransformer.StringToTexture(extra.imagenPerfil);
        // A picture that does not decode keeps the previous sprite.
        if (texture != null)
        {
            picture.sprite = StringTransformer.TextureToSprite(texture);
        }
    }
}
