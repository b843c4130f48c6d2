/*
 * Ranking request and row shape: RankingService sends the type, player id and row limit as
 * getRanking and hands the raw reply to the callback.
 */
using System;
using NorviRen.FollowDORLATRA.Networking;

namespace Ranking
{
    public interface IRankData
    {
        void GetRankData(Action<JSONObject> callback, int type, int playerId, int limit);
    }

    public class RankingService : IRankData
    {
        public void GetRankData(Action<JSONObject> callback, int type, int playerId, int limit)
        {
            var data = new JSONObject();
            data.AddField("type", type);
            data.AddField("playerId", playerId);
            data.AddField("limit", limit);
            UnityEngine.Object.FindObjectOfType<NetworkService>().EmitToServer(data, "getRanking", callback);
        }
    }

    public class RankedEntity
    {
        public string nickname;
        /// <summary>
        /// score is text and place is a number; the views show both as given.
        /// </summary>
        public string score;
        public int place;
        public string pais;
    }
}
