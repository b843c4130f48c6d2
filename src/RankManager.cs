/*
 * Requests three rankings (categories 0, 1 and 2, each capped at `limit` entries for the current
 * user) from a ranking service and shows each one in a RankView. Awake creates the service and
 * Start sends the three requests. Each callback reads the first element of the response,
 * deserializes its "ranking" JSON into RankedEntity arrays, stores the array and passes it to the
 * view. A per-category flag is set only after a successful load, which blocks later requests for
 * that category.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class RankManager : MonoBehaviour
{
   
   [SerializeField] private RankView _view;
   private Ranking.IRankData _rankData;
   private Ranking.RankedEntity[] _rankedPlayersEntities;
   private Ranking.RankedEntity[] _rankedCountriesEntities;
   private Ranking.RankedEntity[] _rankedEteamEntities;
   private int limit =20;
   private bool hasPlayers=false;
   private bool hasCountries=false;
   private bool hasEteams=false;
    /// <summary>
    /// Static, so other code can read the user's position without a reference to this component.
    /// </summary>
    public static int myPos;
   private void Awake()
   {
       // _rankData is still null when Awake runs, so the ?? in ReturnRankService creates a new
       // RankingService here.
       _rankData = ReturnRankService();
   }

   private void Start()
   {
       // Start runs after Awake, so _rankData is already set. Each callback writes only its own
       // field and view section, so the three requests do not depend on each other.
       CallRankPlayersData();
       CallRankCountriesData();
       CallRankEteamsData();
   }

   private Ranking.IRankData ReturnRankService()
   {
       return _rankData ?? new Ranking.RankingService();
   }
   
   private void CallRankPlayersData()
   {
       // hasPlayers turns true only after a successful response, so a failed load leaves this
       // category open to another request.
       if (!hasPlayers) 
       _rankData?.GetRankData(OnGetRankPlayersData, 0, GameManager.Instance.User.id,limit);
   }

   private void CallRankCountriesData()
   {
       if (!hasCountries)
       _rankData?.GetRankData(OnGetRankCountriesData, 1, GameManager.Instance.User.id,limit);
   }
   
   private void CallRankEteamsData()
   {
       if (!hasEteams)
       _rankData?.GetRankData(OnGetRankEteamsData, 2, GameManager.Instance.User.id,limit);
   }

   private void OnGetRankPlayersData(JSONObject obj)
   {
       Debug.Log("res->>" + obj);
       
       // The response is indexed as an array whose first element carries "success". Boolean.Parse
       // throws on any text other than true or false.
       string success = obj[0]["success"].ToString();
       
       if(Boolean.Parse(success))
       {
           
           string rankData = obj[0]["ranking"].ToString();
           // Adds one to the server's "posJugador", so a value of 4 is stored as position 5.
           myPos = int.Parse(obj[0]["posJugador"].ToString())+1;
           Ranking.RankedEntity[] entities =
               JsonConvert.DeserializeObject<Ranking.RankedEntity[]>(rankData); 
           
           UpdatePlayersEntities(entities);
           hasPlayers = true;
       }
       else
       {
       }
   }

   private void OnGetRankCountriesData(JSONObject obj)
   {
       Debug.Log("res->>" + obj);
       
       string success = obj[0]["success"].ToString();
       
       if(Boolean.Parse(success))
       {
           
           string rankData = obj[0]["ranking"].ToString();


           Ranking.RankedEntity[] entities = JsonConvert.DeserializeObject<Ranking.RankedEntity[]>(rankData);


           UpdateCountriesEntities(entities);
           hasCountries = true;
       }
       else
       {
       }
   }
   
   private void OnGetRankEteamsData(JSONObject obj)
   {
       Debug.Log("res->>" + obj);
       
       string success = obj[0]["success"].ToString();
       
       if(Boolean.Parse(success))
       {
           
           string rankData = obj[0]["ranking"].ToString();


           Ranking.RankedEntity[] entities = JsonConvert.DeserializeObject<Ranking.RankedEntity[]>(rankData);


           UpdateEteamsEntities(entities);
           hasEteams = true;
       }
       else
       {
       }
   }

   private void UpdatePlayersEntities(Ranking.RankedEntity[] rankedEntities)

   {
       _rankedPlayersEntities = rankedEntities;
       // The view gets the same array reference that is stored in the field.
       _view.SetPlayersRanking(_rankedPlayersEntities);
       
    }
   
   private void UpdateCountriesEntities(Ranking.RankedEntity[] rankedEntities)
   {
       _rankedCountriesEntities = rankedEntities;
       _view.SetCountriesRanking(_rankedCountriesEntities);
   }
   
   private void UpdateEteamsEntities(Ranking.RankedEntity[] rankedEntities)
   {
       _rankedEteamEntities = rankedEntities;
       _view.SetEteamsRanking(_rankedEteamEntities);
   }
}
