/*
 * Drives the menu's sign-in, sign-up and password recovery against the AuthService found in the
 * scene, reading input fields from the MenuUI on the same object and writing results back to it.
 * Each public entry point opens the loading popup, sends a request and passes a private callback.
 * That callback parses the first element of the reply, closes the popup, and then loads the InGame
 * scene, shows an update notice or shows the server's message. Sign-up runs in two steps:
 * CreateUser validates the account fields, then CreateProfile sends them again with the profile.
 * Credentials saved by SaveUser under fixed PlayerPrefs keys are reused by the next Login.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using WebSocketSharp;
using System;
using Ext = WebSocketSharp.Ext;

public class AuthManager : MonoBehaviour
{
    private MenuUI menuUI;
    private AuthService _as;

    private string fb_nickname;
    private string fb_email;
    private Texture2D fb_profileImg;
    /// <summary>
    /// Store address from the last login reply; the btnGoStore listener reads this field at click
    /// time, so it opens whatever SetPopUpAviso last stored.
    /// </summary>
    private string urlStore;


    void Awake()
    {
        _as = FindObjectOfType<AuthService>();
    }

    private void Start ()
    {
        menuUI = GetComponent<MenuUI>();
        // Both lambdas read state when clicked, not when added: urlStore stays null until
        // SetPopUpAviso stores a reply's address.
        menuUI.btnGoStore.onClick.AddListener(() => { GoToStore(urlStore); });
        menuUI.btnAlertPlay.onClick.AddListener(() => { InitGame(); });
	}

    private void InitGame ()
    {
        LoadingScreen.Instance.ShowLoadingPanel(true);
        SceneManager.LoadScene("InGame");
    }

    private void GoToStore (string url)
    {
        Application.OpenURL(url);
    }

    public void UpdateProfileImg (Texture2D texture, Action<JSONObject> action)
    {
        _as.UpdateProfileImg(texture, action);
    }

    /// <summary>
    /// Saved credentials win over the typed ones whenever both keys exist; the login buttons stay
    /// in their loading state until LoginCallback resets them.
    /// </summary>
    public void Login ()
    {
        LoadingPopUp.Instance.Open();
        if (PlayerPrefs.HasKey ("nickname") && PlayerPrefs.HasKey ("password")) {
            _as.Login (PlayerPrefs.GetString ("nickname"), PlayerPrefs.GetString ("password"), false, LoginCallback);
        } else {
            _as.Login (menuUI.inputUserLogin.text, menuUI.inputPassLogin.text, false, LoginCallback);
        }
        menuUI.SetLoadingButtons(true);
    }

    private void LoginCallback (JSONObject res)
    {
        // Only the first element of the reply carries the result; success, player and urlPlayStore
        // all come from it.
        RootObject data = JsonConvert.DeserializeObject<RootObject>(res[0].ToString());

        if (data.success)
        {
            // Stores the typed credentials only on a first sign-in, when neither key exists; a
            // session already saved is left as it is.
            if (!PlayerPrefs.HasKey("nickname") && !PlayerPrefs.HasKey("password"))
            {
                SaveUser(menuUI.inputUserLogin.text, menuUI.inputPassLogin.text);
            }

            GameManager.Instance.User = data.player;

            LoadingPopUp.Instance.Close();

            // A non-empty store address means the server wants an update: the notice lets the
            // player open the store or still play, and the scene is not loaded until they choose.
            if (!string.IsNullOrEmpty(data.urlPlayStore))
            {
                SetPopUpAviso(data.urlPlayStore);
            } else
            {
                InitGame();
            }
        } else {
            menuUI.popUpLogin.SetActive (true);
			menuUI.popUpLogin.gameObject.GetComponentInChildren<Text> ().text = res [0] ["message"].str;

            menuUI.btnGoStore.gameObject.SetActive(false);
            menuUI.btnAlertPlay.gameObject.SetActive(false);
            menuUI.btnClosePopUp.gameObject.SetActive(true);
            // A refused sign-in drops the saved session, so the next one takes the typed credentials.
            menuUI.LogOut();
        }
        menuUI.SetLoadingButtons(false);
        LoadingPopUp.Instance.Close();
    }

    /// <summary>
    /// Switches the shared popup into update mode, with store and play buttons on and the close
    /// button off, which the failure branch of LoginCallback reverses.
    /// </summary>
    private void SetPopUpAviso(string url)
    {
        menuUI.btnGoStore.gameObject.SetActive(true);
        menuUI.btnAlertPlay.gameObject.SetActive(true);
        menuUI.btnClosePopUp.gameObject.SetActive(false);
        urlStore = url;
        menuUI.popUpLogin.gameObject.GetComponentInChildren<Text>().text = LanguageController.GetTranslatedLabel("downloadNewVersion");
        menuUI.popUpLogin.SetActive(true);
    }

    /// <summary>
    /// Keeps the profile details in fields so FacebookLoginCallback can prefill the sign-up form
    /// when the server has no account for this email; only the email is sent.
    /// </summary>
    public void FacebookLogin(string nickname, string email, Texture2D imgProfile = null)
    {
        fb_email = email;
        fb_nickname = nickname;
        fb_profileImg = imgProfile;
        _as.FacebookLogin(email, true, FacebookLoginCallback);
    }

    private void FacebookLoginCallback (JSONObject res)
    {
        Debug.LogWarning ("res login -> " + res [0]);
        RootObject data = JsonConvert.DeserializeObject<RootObject>(res[0].ToString());

        if (data.success)
        {
            GameManager.Instance.User = data.player;
            LoadingPopUp.Instance.Close();

            if (!string.IsNullOrEmpty(data.urlPlayStore))
            {
                SetPopUpAviso(data.urlPlayStore);
            }
            else
            {
                InitGame();
            }
        } else
        {
            // No account was found: the kept Facebook details prefill the sign-up screen, and the
            // picture becomes the profile sprite when one was given.
            if (fb_email != null) menuUI.inputEmailSignup.text = fb_email;
            if (fb_email != null) menuUI.inputUserSignup.text = fb_nickname;

            if (fb_profileImg != null)
            {
                menuUI.profileImg.sprite = StringTransformer.TextureToSprite(fb_profileImg);
            }

            LoadingPopUp.Instance.Close();
            menuUI.signUpScreen.SetActive(true);
        }
    }

	/// <summary>
	/// First sign-up step: requires first and last name, then asks the server to validate nickname,
	/// email and password; the sign-up button stays disabled until CreateUserCallback re-enables
	/// it.
	/// </summary>
	public void CreateUser()
	{
		if (Ext.IsNullOrEmpty (menuUI.inputFirstName.text) || Ext.IsNullOrEmpty (menuUI.inputLastName.text) ) {
			menuUI.popUpSignup.SetActive (true);
			var alertMsg = LanguageController.GetTranslatedLabel("lblEmptyLabelsAlert");
            menuUI.popUpSignup.GetComponentInChildren<Text> ().text = alertMsg;

		} else {
			menuUI.btnSignUp.interactable = false;
			LoadingPopUp.Instance.Open();
			JSONObject data = new JSONObject();
			data.AddField ("nickname", menuUI.inputUserSignup.text);
			data.AddField ("email", menuUI.inputEmailSignup.text);
			data.AddField ("password", menuUI.inputPassSignup.text);

            _as.RegisterValidation(data, CreateUserCallback);
        }
    }

	private void CreateUserCallback (JSONObject res)
    {
		Debug.Log ("Register Data --> " + res [0] ["success"]);
        // The success field is parsed from its JSON text, so it must print as true or false; any
        // other value makes bool.Parse throw.
        if (bool.Parse(res[0]["success"].ToString()))
        {
            // Validation passed: moves on to the profile screen, where CreateProfile sends these
            // same fields with the rest of the profile.
            menuUI.profileScreen.SetActive(true);
            menuUI.signUpScreen.SetActive(false);
        }
		else {
			menuUI.popUpSignup.SetActive (true);
			menuUI.popUpSignup.GetComponentInChildren<Text>().text = res [0] ["message"].str;
		}
        LoadingPopUp.Instance.Close();
		menuUI.btnSignUp.interactable = true;
    }

    public void CreateProfile ()
    {
        LoadingPopUp.Instance.Open();
        menuUI.btnProfile.interactable = false;
        JSONObject data = new JSONObject();

        string imgProfileString;

        // Profile picture priority is an image picked in the menu, then the Facebook picture, then
        // the generic sprite; each is scaled to 60 by 60 and sent as a string.
        if (menuUI.picker.isImagePick)
        {
            Debug.Log("Picker texture");
            imgProfileString = StringTransformer.ScaleTexture(menuUI.picker.texture, 60, 60);
        }
        else if (FacebookController.texture != null)
        {
            imgProfileString = StringTransformer.ScaleTexture(FacebookController.texture, 60, 60);
        }
        else
        {
            Debug.Log("Generic texture");
            imgProfileString = StringTransformer.ScaleTexture(menuUI.genericImg.sprite.texture, 60, 60);
        }

        data.AddField("guest", GameManager.Instance.guestPlayer);
        data.AddField ("imagenPerfil", imgProfileString);
        data.AddField ("dispositivoId", SystemInfo.deviceUniqueIdentifier);
        data.AddField ("lenguaje", menuUI.selectedLanguage.text);
        data.AddField ("firstName", menuUI.inputFirstName.text);
        data.AddField ("lastName", menuUI.inputLastName.text);
        data.AddField ("nickname", menuUI.inputUserSignup.text);
        data.AddField ("email", menuUI.inputEmailSignup.text);
		data.AddField ("password", menuUI.inputPassSignup.text);
        data.AddField ("pais", menuUI.selectedCountry);
        data.AddField ("region", menuUI.region.text);
        data.AddField ("ciudad", menuUI.city.text);
        data.AddField ("diocesis", menuUI.diocese.text);
        data.AddField ("parroquia", menuUI.parish.text);
        data.AddField ("numeroTelefono", menuUI.phoneNumber.text);
        data.AddField ("acercaDeMi", menuUI.aboutMe.text);


        // The character type is the name of the main texture on whichever model is active; the
        // female model is used whenever the male one is not active in the hierarchy.
        if (menuUI.male.activeInHierarchy)
        {
            var mesh = menuUI.male.GetComponent<SkinnedMeshRenderer>();
            data.AddField("tipo", mesh.material.mainTexture.name);
        }
        else
        {
            var mesh = menuUI.female.GetComponent<SkinnedMeshRenderer>();
            data.AddField("tipo", mesh.material.mainTexture.name);
        }

        _as.Register (data, CreateProfileCallback);
    }

    private void CreateProfileCallback (JSONObject res) {
        Debug.LogWarning ("Usuario creado correctamente" + res.ToString());
        RootObject data = JsonConvert.DeserializeObject<RootObject>(res[0].ToString());
        if (data.success)
        {

            // The player's extraData arrives as a JSON string and is unpacked into extraData1,
            // which is left unchanged when deserialization yields null.
            ExtraData1 _extraData = JsonConvert.DeserializeObject<ExtraData1>(data.player.extraData);
            if (_extraData != null)
            {
                data.player.extraData1 = _extraData;
            }
            // Saving the sign-up credentials lets the next Login use them without typed input.
            SaveUser(menuUI.inputUserSignup.text, menuUI.inputPassSignup.text);
            GameManager.Instance.User = data.player;
            // The promotion bonus is added only to the local User after it is assigned; for
            // example, 0 coins from the server become 10.
            if(GameManager.Instance.correctPromotionCode)
            {
                GameManager.Instance.User.monedas += 10;
            }
			LoadingScreen.Instance.ShowLoadingPanel(true);
            SceneManager.LoadScene("InGame");

        } else
        {
            menuUI.popUpProfile.SetActive(true);
            menuUI.popUpProfile.GetComponentInChildren<Text>().text = res[0]["message"].ToString();
        }
        // Runs on both branches so a failed attempt leaves the profile and character buttons
        // usable again.
        LoadingPopUp.Instance.Close();
        menuUI.btnProfile.interactable = true;
        menuUI.btnConfirmCharacter.interactable = true;
    }

    public void RecoverPassword (InputField input)
    {
        LoadingPopUp.Instance.Open();

        Text textPopUp = menuUI.popUpRecoverPassword.transform.GetChild(0).GetComponentInChildren<Text>();

        // Format is checked before emptiness; either failure shows the no-email label without
        // sending a request.
        if (!InputValidator.ValidateEmailRegex(input.text) || Ext.IsNullOrEmpty(input.text))
        {
            textPopUp.text = LanguageController.GetTranslatedLabel("lblPassRecoverNoEmail");
            LoadingPopUp.Instance.Close();
            menuUI.popUpRecoverPassword.SetActive(true);
        }
        else
        {

            string email = input.text;
            JSONObject data = new JSONObject();
            data.AddField("email", email);
            _as.RecoverPassword(data, (o) => {
                bool success = Boolean.Parse(o[0]["success"].ToString());

                textPopUp = menuUI.popUpRecoverPassword.transform.GetChild(0).GetComponentInChildren<Text>();

                Debug.Log(o.ToString());
                if (success)
                {
                    textPopUp.text = LanguageController.GetTranslatedLabel("lblSuccessPassRecover");
                }
                else
                {
                    int status = int.Parse(o[0]["codigo"].ToString());
                    textPopUp.text = LanguageController.GetTranslatedLabel("lblFailPassRecover");
                }

                // Both outcomes end by closing the loading popup and showing the recovery popup
                // with the chosen label.
                LoadingPopUp.Instance.Close();
                menuUI.popUpRecoverPassword.SetActive(true);
            });
        }
        
    }

    /// <summary>
    /// Writes the two keys Login checks, overwriting any values already stored.
    /// </summary>
    private void SaveUser (string nickname, string password)
    {
        PlayerPrefs.SetString ("nickname", nickname);
        PlayerPrefs.SetString ("password", password);
    }
}
