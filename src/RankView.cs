/*
 * Shows three leaderboards (players, countries and eTeams), each with a three-slot podium and a
 * list of pooled row objects. Start wires three buttons so that exactly one of the three view
 * roots is active. Each Set*Ranking method drops null entries and scores of zero or below. It
 * numbers the rest in input order from 1, puts the first three on the podium and spawns list rows
 * for the others. Input order is taken as rank order, with no sorting. Spawned rows are tracked so
 * UnsetRanking can return them to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Boo.Lang;
using Ranking;


public class RankView : MonoBehaviour
{




    /// <summary>
    /// Collects every list row spawned for any of the three views; podium views are never added, so
    /// UnsetRanking leaves them alone.
    /// </summary>
    [SerializeField]
    private List<RankedEntityView> rankedListed;
    #region Players View
    [Header("Ranking Players")]
    [SerializeField]
    private RankedEntityView[] podiumPlayers;
    [SerializeField]
    private GameObject _viewPlayers;
    [SerializeField]
    private Transform _listPlayersParent;
    [SerializeField]
    private GameObject _listPlayersPrefab;


    /// <summary>
    /// Used only for the current user's own row in the players list.
    /// </summary>
    [SerializeField]
    private GameObject _myListPrefab;

    [SerializeField]
    public Button btnGetPlayers;
    #endregion






    #region Countries View
    [Header("Ranking Countries")]
    [Space(10f)]
    [SerializeField]
    private RankedEntityView[] podiumCountries;
    [SerializeField]
    private GameObject _viewCountries;
    [SerializeField]
    private Transform _listCountriesParent;
    [SerializeField]
    private GameObject _listCountriesPrefab;
    [SerializeField]
    public Button btnGetCountries;
    #endregion



    #region Eteams View
    [Header("Ranking eTeam")]
    [Space(10f)]
    [SerializeField]
    private RankedEntityView[] podiumEteams;
    [SerializeField]
    private GameObject _viewEteams;
    [SerializeField]
    private Transform _listEteamsParent;
    [SerializeField]
    private GameObject _listEteamsPrefab;

    [SerializeField]
    public Button btnGetEteams;
    #endregion





    private void Start()
    {
        // Any serialized value is replaced by a fresh empty list.
        rankedListed = new List<RankedEntityView>();
        // Each button activates its own view root and deactivates the other two.
        btnGetPlayers.onClick.AddListener(() =>
        {

            _viewPlayers.SetActive(true);
            _viewCountries.SetActive(false);
            _viewEteams.SetActive(false);
        });
        
        btnGetCountries.onClick.AddListener(() =>
        {
            _viewPlayers.SetActive(false);
            _viewCountries.SetActive(true);
            _viewEteams.SetActive(false);
        });
        btnGetEteams.onClick.AddListener(() =>
        {
            _viewPlayers.SetActive(false);
            _viewCountries.SetActive(false);
            _viewEteams.SetActive(true);

        });
    }


    #region Players Methods


    #region Creation Methods
    public void SetPlayersRanking(RankedEntity[] entities)
    {
        if (entities == null) return;
        // Scores are strings read with int.Parse, so a non-numeric score throws and stops the
        // whole call. For example, scores "50", "0", "30" keep two entries, placed 1 and 2.
        var validRanked = entities.Where(m => m != null && int.Parse(m.score) > 0).ToArray(); 
        for (int i = 0; i < validRanked.Length; i++)
        {
            validRanked[i].place = i + 1;
            // The first three valid entries fill podium slots 0 to 2 and show their first two
            // children, so the podium array needs three elements. If fewer than three are valid,
            // the unused slots keep whatever they showed before.
            if (i < 3)
            {
                podiumPlayers[i].transform.GetChild(0).gameObject.SetActive(true);
                podiumPlayers[i].transform.GetChild(1).gameObject.SetActive(true);
                podiumPlayers[i].SetPlayerView(validRanked[i]);
            }
            else
            {
                // Below the podium, the current user is matched by nickname and gets the separate
                // prefab; a user on the podium gets no extra row.
                if (validRanked[i].nickname == GameManager.Instance.User.nickname)
                {
                    SetMyPlace(validRanked[i]);
                }
                else
                {
                    GameObject newElement = ObjectPool.Spawn(_listPlayersPrefab, _listPlayersParent);
                    RankedEntityView r = newElement.GetComponent<RankedEntityView>();
                    rankedListed.Add(r);
                    r.SetPlayerView(validRanked[i]);
                }
            }
        }


    }
    void SetMyPlace(RankedEntity entity)
    {
        
        // Overwrites the i + 1 place set by the caller. If the user is the 7th valid entry but
        // RankManager.myPos is 12, the row shows 12.
        entity.place = RankManager.myPos;
        GameObject newElement = ObjectPool.Spawn(_myListPrefab, _listPlayersParent);
        RankedEntityView r = newElement.GetComponent<RankedEntityView>();
        rankedListed.Add(r);
        r.SetPlayerView(entity);
    }
    #endregion
    #endregion

    #region Countries Methods
    public void SetCountriesRanking(RankedEntity[] entities)
    {
        if (entities == null) return;
        // Same filtering and numbering as for players, but with no special row for the current
        // user.
        var validRanked = entities.Where(m => m != null && int.Parse(m.score) > 0).ToArray();
        for (int i = 0; i < validRanked.Length; i++)
        {
            validRanked[i].place = i + 1;
            if (i < 3)
            {
                podiumCountries[i].transform.GetChild(0).gameObject.SetActive(true);
                podiumCountries[i].transform.GetChild(1).gameObject.SetActive(true);
                podiumCountries[i].SetCountryView(validRanked[i]);
            }
            else
            {
                GameObject newElement = ObjectPool.Spawn(_listCountriesPrefab, _listCountriesParent);
                RankedEntityView r = newElement.GetComponent<RankedEntityView>();
                rankedListed.Add(r);
                r.SetCountryView(validRanked[i]);
            }
        }
    }




    #endregion



    #region eTeams Methods
    public void SetEteamsRanking(RankedEntity[] entities)
    {
        if (entities == null) return;
        // Same filtering and numbering as for countries, using the eTeam podium, prefab and view
        // setter.
        var validRanked = entities.Where(m => m != null && int.Parse(m.score) > 0).ToArray();
        for (int i = 0; i < validRanked.Length; i++)
        {
            validRanked[i].place = i + 1;
            if (i < 3)
            {
                podiumEteams[i].transform.GetChild(0).gameObject.SetActive(true);
                podiumEteams[i].transform.GetChild(1).gameObject.SetActive(true);
                podiumEteams[i].SetEteamView(validRanked[i]);
            }
            else
            {
                GameObject newElement = ObjectPool.Spawn(_listEteamsPrefab, _listEteamsParent);
                RankedEntityView r = newElement.GetComponent<RankedEntityView>();
                rankedListed.Add(r);
                r.SetEteamView(validRanked[i]);
            }
        }
    }




    #endregion




    /// <summary>
    /// Recycles only the pooled list rows. The Set methods never clear, so without this call a
    /// second ranking appends its rows after the old ones under the same parents.
    /// </summary>
    public void UnsetRanking()
    {

        foreach (var r in rankedListed)
        {
            r.gameObject.Recycle();
        }
        rankedListed.Clear();
    }




}
