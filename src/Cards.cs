/*
 * Shared enums and data shapes for server items and trivia questions, plus a static TriviaService
 * that sends trivia requests through the scene's NetworkService with the caller's data and
 * callback.
 */
using System;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;

public enum Rarity
{
    Common,
    Rare,
    Epic,
    Legendary
}

public enum BoxedType
{
    None,
    Boxed
}

public class ServerItem
{
    /// <summary>
    /// Order matters: CardDB treats values up to NewTestament as biblical and parses each name into
    /// the matching card type enum.
    /// </summary>
    public enum Type
    {
        OldTestament,
        NewTestament,
        MarianAdvocation,
        Saint,
        Blessed,
        Video
    }

    public int id;
    public Type type;
    public Rarity rarity;
    public string name, description, alpha2code, book, read, category, phrase, prayer, commemoration, birthDate, festivalDate, place;
    public QuestionData question;

    public string ItemName => name;
}

public class Quiz : MonoBehaviour
{
}

namespace Assets.Scripts.Trivia
{
    public class Question
    {
        public int id;
        public string question;
        public bool correctAnswer;
        public int itemId;
    }
}

namespace Networking.Services
{
    public static class TriviaService
    {
        public static void GetQuestion(JSONObject data, Action<JSONObject> callback) => Emit(data, "getQuestion", callback);

        public static void SetAnswer(JSONObject data, Action<JSONObject> callback) => Emit(data, "setAnswer", callback);

        /// <summary>
        /// Looks up the NetworkService on every call; with none in the scene the call throws a
        /// NullReferenceException.
        /// </summary>
        private static void Emit(JSONObject data, string ev, Action<JSONObject> callback)
        {
            UnityEngine.Object.FindObjectOfType<NetworkService>().EmitToServer(data, ev, callback);
        }
    }
}
