/*
 * Logs in with Facebook and, for a non-null account, keeps its picture in a static field, shows
 * the loading popup and hands the name, email and picture to AuthManager.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookController : MonoBehaviour
{
    public static Texture2D texture;

    public void LoginFacebook()
    {
        FB.LogIn(account =>
        {
            if (account == null)
            {
                return;
            }
            texture = account.picture;
            LoadingPopUp.Instance.Open();
            FindObjectOfType<AuthManager>().FacebookLogin(account.name, account.email, texture);
        });
    }
}
