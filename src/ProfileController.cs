using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class ProfileController : MonoBehaviour
{
    [SerializeField] protected Text nickname, score, monedas, pais, region, ciudad;
    [SerializeField] protected Image picture;

    public void SetLocalPlayerProfile(Player player)
    {
        var extra = player.extraData1 ??= JsonConvert.DeserializeObject<ExtraData1>(player.extraData);
        nickname.text = player.nickname;
        score.text = player.score.ToString();
        monedas.text = player.monedas.ToString();
        pais.text = GameManager.GetCountryName(player.pais ?? "");
        region.text = extra.region;
        ciudad.text = extra.ciudad;
        var texture = StringTransformer.StringToTexture(extra.imagenPerfil);
        if (texture != null)
        {
            picture.sprite = StringTransformer.TextureToSprite(texture);
        }
    }
}
