/*
 * One ranking row: player and e-team rows show the nickname with no flag, while country rows show
 * the country's name and flag looked up from pais.
 */
using Ranking;
using UnityEngine;
using UnityEngine.UI;

public class RankedEntityView : MonoBehaviour
{
    [SerializeField] private Text place;
    [SerializeField] private Text nickname;
    [SerializeField] private Text score;
    [SerializeField] private Image flag;

    public void SetPlayerView(RankedEntity e) => Fill(e, e.nickname, null);

    public void SetCountryView(RankedEntity e) => Fill(e, GameManager.GetCountryName(e.pais), GameManager.GetCountryFlag(e.pais));

    public void SetEteamView(RankedEntity e) => Fill(e, e.nickname, null);

    private void Fill(RankedEntity e, string name, Sprite sprite)
    {
        place.text = e.place.ToString();
        nickname.text = name;
        score.text = e.score;
        // Rows without a flag image skip it.
        if (flag) flag.sprite = sprite;
    }
}
