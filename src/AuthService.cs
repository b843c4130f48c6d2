/*
 * Builds request payloads for account actions and sends each to the server through the
 * NetworkService found in Awake, passing the caller's callback along so the server reply reaches
 * it. The login calls add the app version and a flag sent as text, while the register, validation,
 * account and password calls forward caller-built JSON unchanged.
 */
using System;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;

public class AuthService : MonoBehaviour
{
    private NetworkService _ns;
    
    private void Awake()
    {
        // Awake runs before any of the send methods, so a NetworkService must exist in the scene
        // by then or every call below fails on a null _ns.
        _ns = FindObjectOfType<NetworkService>();
    }
    
    public void Login(string email, string pass, bool loggedInFacebook,Action<JSONObject> action)
    {
        JSONObject playerData = new JSONObject();
        playerData.AddField("email", email);
        playerData.AddField("password", pass);
        // bool.ToString() yields "True" or "False", so the server receives a capitalised string
        // rather than a JSON boolean.
        playerData.AddField("loggedInFacebook", loggedInFacebook.ToString());
        playerData.AddField("version", Application.version);
        _ns.EmitToServer(playerData, "login",action);
    }

    /// <summary>
    /// Sends to the same "login" event as Login, but with no password field.
    /// </summary>
    public void FacebookLogin(string email_nickname, bool loggedInFacebook, Action<JSONObject> action)
    {
        JSONObject playerData = new JSONObject();
        playerData.AddField("email", email_nickname);
        playerData.AddField("loggedInFacebook", loggedInFacebook.ToString());
        playerData.AddField("version", Application.version);
        _ns.EmitToServer(playerData, "login",action);
    }

    public void Logout(string email,Action<JSONObject> action)
    {
        JSONObject data = new JSONObject();
        data.AddField("email", email);
        _ns.EmitToServer(data, "logout", action);
    }

    public void Register(JSONObject data, Action<JSONObject> action)
    {
        _ns.EmitToServer(data, "register",action);
    }

    public void RegisterValidation(JSONObject data, Action<JSONObject> action)
    {
        _ns.EmitToServer(data, "registerValidation", action);
    }

    public void UpdateProfileImg(Texture2D texture,Action<JSONObject> action)
    {
        // A null texture sends nothing, and the callback is never invoked.
        if (texture != null)
        {
            JSONObject data = new JSONObject();
            // The image is scaled to 60 by 60 before encoding, and the player id is read from the
            // GameManager singleton, so its User must be set before this call.
            string imgBase64 = StringTransformer.ScaleTexture(texture, 60, 60);
            data.AddField("imagenPerfil", imgBase64);
            data.AddField("playerId", GameManager.Instance.User.id);
            _ns.EmitToServer(data, "updateProfileImage", action);
        }
    }

    public void UpdateAccount(JSONObject data, Action<JSONObject> action)
    {
        _ns.EmitToServer(data, "updateAccount", action);
    }

    public void RecoverPassword(JSONObject data, Action<JSONObject> action)
    {
        _ns.EmitToServer(data, "rememberPassword", action);
    }
}
