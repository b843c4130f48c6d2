/*
 * Holds the main menu's screen and widget references and wires their behaviour. Start fills the
 * country dropdown, attaches listeners and shows the session buttons according to whether a
 * nickname and password are stored in PlayerPrefs. Country names go into the CountriesDatabase
 * brought in by the static GameManager import, keyed by alpha-2 code, and the dropdown listener
 * maps the chosen display text back to that code. Promotion-code edits and guest play set flags on
 * GameManager.Instance, while SetLoadingButtons and OnCloseSession lock and unlock the login and
 * play buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static GameManager;

public class MenuUI : MonoBehaviour
{
    [Header("Screens")]
    public GameObject principalScreen;
    public GameObject logInScreen;
    public GameObject signUpScreen;
    public GameObject profileScreen;
    public GameObject characterScreen;

    public GameObject loadingPanel;

    [Header("Login GO")]
    [Space(15)]
    public InputField inputUserLogin;
    public InputField inputPassLogin;
    public Button btnLogin;
    public Button btnGoStore;
    public Button btnAlertPlay;
    public Button btnClosePopUp;
    public GameObject popUpLogin;

    [Header("Signup GO")]
    [Space(15)]
    public Text selectedLanguage;
    public InputField inputUserSignup;
    public InputField inputFirstName;
    public InputField inputLastName;
    public InputField inputEmailSignup;
    public InputField inputPassSignup;
    public Button btnSignUp;
    public Toggle checkTerms;
    public GameObject popUpSignup;

    [HideInInspector]
    public string selectedCountry;

    [Header("Profile GO")]
    [Space(15)]
    public Image profileImg;
    public Image genericImg;

    //Dropdown
    public Dropdown countryList;
    public InputField region;
    public InputField city;
    public InputField diocese;
    public InputField parish;
    public InputField phoneNumber;
    public InputField aboutMe;

    public Button btnProfile;
    public Button btnConfirmCharacter;
    public GameObject popUpProfile;

    [Header("Character Selection GO")]
    [Space(15)]
    public GameObject male;
    public GameObject promotionCodeContainer;
    public GameObject female;

    public Texture2D[] textureMale;
    public Texture2D[] textureFemale;

    public InputField _inputPromotionCode;
    public Image _inputBackGround;
    public Text _inputResultText; 

    [Header("Session Buttons")]
    [Space(15)]
    [SerializeField]
    GameObject btnLoginSession;
    [SerializeField]
    public Button btnPlay;
    [SerializeField]
    GameObject BtnCreateAccount;
    [SerializeField]
    GameObject btnLogOut;
    [SerializeField]
    GameObject btnUnregistededPlayer;
    [SerializeField]
    GameObject btnFacebook;

    /// <summary>
    /// Current positions in textureMale and textureFemale. Both start at 0, and
    /// ChangeCharacterTexture keeps them within the array bounds by wrapping.
    /// </summary>
    int indexMaleTextureArray;
    int indexFemaleTextureArray;



    [Header("Restart Password")]
    [Space(15)]
    public GameObject popUpRecoverPassword;

    [HideInInspector]
    public PickerControllerV2 picker;

    [Header("Unregistered Player")]
    [Space(10)]
    [SerializeField]
    Button _playsAsUnregistered;

    void Start()
    {
        btnUnregistededPlayer.gameObject.SetActive(false);
        promotionCodeContainer.gameObject.SetActive(true);

        // The dropdown is filled and CountriesDatabase is rebuilt before the change listener is
        // attached, so the reverse lookup in DropdownValueChanged has entries to search.
        SetListaDePaises();
        countryList.onValueChanged.AddListener(DropdownValueChanged);
        // Chooses which session buttons are visible from the stored PlayerPrefs keys.
        CheckSessionActive();

        picker = GetComponent<PickerControllerV2>();

        // Guest play marks the player as a guest on the GameManager singleton and opens the
        // profile screen without logging in.
        _playsAsUnregistered.onClick.AddListener(() =>
        {
            GameManager.Instance.guestPlayer = true;
            profileScreen.SetActive(true);
        });

        btnLogOut.GetComponent<Button>().onClick.AddListener(OnCloseSession);
        _inputPromotionCode.onValueChanged.AddListener(PromotionCodeChange);
    }
    /// <summary>
    /// Re-enables the login and play buttons if SetLoadingButtons left them disabled, and restores
    /// their labels. The labels here are fixed text, not lookups through LanguageController.
    /// </summary>
    void OnCloseSession()
    {
        if (!btnLogin.interactable)
        {
            btnLogin.interactable = true;
            Text textBtnLogin = btnLogin.GetComponentInChildren<Text>();
            textBtnLogin.text = "Iniciar Sesión";
        }
        if (!btnPlay.interactable)
        {
            btnPlay.interactable = true;
            Text textBtnPlay = btnPlay.GetComponentInChildren<Text>();
            textBtnPlay.text = "Jugar!";
        }
    }
    void PromotionCodeChange(string value)
    {
        // The result label is hidden while the field is empty, but the check still runs. An empty
        // code fails it, so correctPromotionCode is reset to false.
        _inputResultText.gameObject.SetActive(!string.IsNullOrEmpty(value));
        if (VerifyCode(value))
        {
            _inputResultText.text = LanguageController.GetTranslatedLabel("lblValidCode");
            _inputResultText.color = Color.green;
            GameManager.Instance.correctPromotionCode = true;
        }
        else
        {
            _inputResultText.text = LanguageController.GetTranslatedLabel("lblInvalidCode");
            _inputResultText.color = Color.red;
            GameManager.Instance.correctPromotionCode = false;
        }
    }

    bool VerifyCode(string code)
    {
        // Upper-casing makes the match case-insensitive. Input in any letter case is compared
        // against four fixed upper-case literals.
        code = code.ToUpper();
        return code == "CIEC01" || code == "TAKEME" || code == "JOHANN" || code == "LARED1";
    }

    //Es el metodo que se usa para cambiar la vestimenta del personaje.
    public void ChangeCharacterTexture(int i)
    {
        int maleLength = textureMale.Length - 1;
        int femaleLength = textureFemale.Length - 1;
        int minLength = 0;

        // Only the model that is active in the hierarchy is changed. The female branch runs
        // whenever the male model is inactive.
        if (male.activeInHierarchy)
        {
            indexMaleTextureArray += i;

            // Wraps rather than taking a modulo. With 3 textures (maleLength 2), index 2 with i =
            // +1 becomes 3 and wraps to 0, and index 0 with i = -1 becomes -1 and wraps to 2. A
            // step that overshoots, such as index 1 with i = +5, also lands on 0 or on the last
            // index.
            if (indexMaleTextureArray < minLength)
                indexMaleTextureArray = maleLength;

            if (indexMaleTextureArray > maleLength)
                indexMaleTextureArray = minLength;
            male.GetComponent<SkinnedMeshRenderer>().material.mainTexture = textureMale[indexMaleTextureArray];
        }
        else
        {
            indexFemaleTextureArray += i;

            if (indexFemaleTextureArray < minLength)
                indexFemaleTextureArray = femaleLength;

            if (indexFemaleTextureArray > femaleLength)
                indexFemaleTextureArray = minLength;

            female.GetComponent<SkinnedMeshRenderer>().material.mainTexture = textureFemale[indexFemaleTextureArray];
        }

    }

    //Coloca la lista de paises en el dropdown correspondiente.
    public void SetListaDePaises()
    {
        List<Dropdown.OptionData> optionData = new List<Dropdown.OptionData>();
        // A new dictionary replaces the shared one on each call, so it holds only the countries
        // added in this pass.
        CountriesDatabase = new Dictionary<string, string>();

        foreach (var item in countries)
        {
            SetListaPorIdioma(item, optionData);
        }

        // Sorting happens after the dictionary is filled, so it changes only the order of the
        // dropdown entries and not the code-to-name mapping.
        optionData = optionData.OrderBy(x => x.text).ToList();

        countryList.AddOptions(optionData);
    }

    /// <summary>
    /// Picks the country's display name for the device's system language and stores the same name
    /// in CountriesDatabase and in the dropdown option. A missing (null) translation falls back to
    /// countriesData.name. For example, on a Portuguese system with translations.pt null, the
    /// country name itself is used. English always uses name, and any unlisted language uses the
    /// Spanish translation. Dictionary.Add throws on a repeated alpha2Code, so codes must be
    /// unique.
    /// </summary>
    private void SetListaPorIdioma(CountriesData countriesData, List<Dropdown.OptionData> optionData)
    {
        Translations translations = countriesData.translations;
        Dropdown.OptionData option = new Dropdown.OptionData();

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Spanish:
                CountriesDatabase.Add(countriesData.alpha2Code,
                    translations.es != null ? translations.es : countriesData.name);
                option.text = translations.es != null ? translations.es : countriesData.name;
                option.image = countriesData.flagSprite;
                break;

            case SystemLanguage.Portuguese:
                CountriesDatabase.Add(countriesData.alpha2Code,
                    translations.pt != null ? translations.pt : countriesData.name);
                option.text = translations.pt != null ? translations.pt : countriesData.name;
                option.image = countriesData.flagSprite;
                break;

            case SystemLanguage.English:
                CountriesDatabase.Add(countriesData.alpha2Code,
                    countriesData.name);
                option.text = countriesData.name;
                option.image = countriesData.flagSprite;
                break;

            case SystemLanguage.French:
                CountriesDatabase.Add(countriesData.alpha2Code,
                    translations.fr != null ? translations.fr : countriesData.name);
                option.text = translations.fr != null ? translations.fr : countriesData.name;
                option.image = countriesData.flagSprite;
                break;

            case SystemLanguage.Italian:
                CountriesDatabase.Add(countriesData.alpha2Code,
                    translations.it != null ? translations.it : countriesData.name);
                option.text = translations.it != null ? translations.it : countriesData.name;
                option.image = countriesData.flagSprite;
                break;

            default:
                CountriesDatabase.Add(countriesData.alpha2Code,
                    translations.es != null ? translations.es : countriesData.name);
                option.text = translations.es != null ? translations.es : countriesData.name;
                option.image = countriesData.flagSprite;
                break;

        }

        optionData.Add(option);
    }

    //Obtiene el String segun el item seleccionado. 
    void DropdownValueChanged(int newPosition)
    {
        // Reverse lookup by display text: the first entry whose name equals the selected option's
        // text supplies its code. If two countries share a translated name, the first one
        // enumerated wins. If nothing matches, FirstOrDefault returns a default pair and
        // selectedCountry becomes null.
        selectedCountry = CountriesDatabase.FirstOrDefault(x => x.Value == countryList.options[newPosition].text).Key;
    }

    public void ToggleInputType(InputField passwordInput)
    {
        if (passwordInput != null)
        {
            // Any type other than Standard, such as AutoCorrect, is switched to Standard.
            if (passwordInput.inputType == InputField.InputType.Standard)
            {
                passwordInput.inputType = InputField.InputType.Password;
            }
            else
            {
                passwordInput.inputType = InputField.InputType.Standard;
            }
            // Redraws the label so the text is masked or unmasked at once. A null field is
            // ignored.
            passwordInput.ForceLabelUpdate();
        }
    }

    void CheckSessionActive()
    {
        // A session counts as active only if both keys exist. A lone nickname or password shows
        // the logged-out buttons.
        if (PlayerPrefs.HasKey("nickname") && PlayerPrefs.HasKey("password"))
        {
            btnLoginSession.SetActive(false);
            btnPlay.gameObject.SetActive(true);
            BtnCreateAccount.SetActive(false);
            btnLogOut.SetActive(true);
            btnUnregistededPlayer.SetActive(false);
            btnFacebook.SetActive(false);
        }
        else
        {
            // The unregistered-player button is not touched in this branch, so it keeps the state
            // Start gave it.
            btnLoginSession.SetActive(true);
            btnPlay.gameObject.SetActive(false);
            BtnCreateAccount.SetActive(true);
            btnLogOut.SetActive(false);
            btnFacebook.SetActive(true);
        }
    }

    public void LogOut()
    {
        // Clears the stored credentials and the audio and music settings. Because nickname and
        // password are removed, the CheckSessionActive call that follows takes the logged-out
        // branch.
        PlayerPrefs.SetInt("SessionActive", 0);
        PlayerPrefs.DeleteKey("nickname");
        PlayerPrefs.DeleteKey("password");
        PlayerPrefs.DeleteKey("masterVolumeKey");
        PlayerPrefs.DeleteKey("SFXVolumeKey");
        PlayerPrefs.DeleteKey("musicVolumeKey");
        PlayerPrefs.DeleteKey("MusicTurnOffOn");
        CheckSessionActive();
    }

    public void SetLoadingButtons(bool loading)
    {
        // Disables both buttons and shows the translated loading label on them. Passing false
        // re-enables them with their normal translated labels.
        if (loading)
        {
            btnLogin.interactable = false;
            btnPlay.interactable = false;
            var textBtnLogin = btnLogin.GetComponentInChildren<Text>();
            textBtnLogin.text = LanguageController.GetTranslatedLabel("lblLoading");
            var textBtnPlay = btnPlay.GetComponentInChildren<Text>();
            textBtnPlay.text = LanguageController.GetTranslatedLabel("lblLoading");
        }
        else
        {
            btnPlay.interactable = true;
            btnLogin.interactable = true;
            var textBtnLogin = btnLogin.GetComponentInChildren<Text>();
            textBtnLogin.text = LanguageController.GetTranslatedLabel("lblLogIn");
            var textBtnPlay = btnPlay.GetComponentInChildren<Text>();
            textBtnPlay.text = LanguageController.GetTranslatedLabel("lblPlay");
        }
    }

}
