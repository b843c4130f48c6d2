// Stand-in for the Unity scene "Menu", laid out in code as the designer would.
using System.Collections.Generic;
using System.Linq;
using Firebase.Sample.Messaging;
using NorviRen.FollowDORLATRA.Networking;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Menu()
    {
        var managers = Go("Managers");
        managers.AddComponent<DontDestroyOnLoad>();
        Set(managers.AddComponent<GameManager>(), "countriesFlags", new[] { "ar", "br", "es", "fr", "it", "mx" }.Select(Blank).ToArray());
        Set(managers.AddComponent<NetworkService>(), "serverUrl", ServerUrl);
        managers.AddComponent<AuthService>();
        managers.AddComponent<FirebaseController>();
        Set(managers.AddComponent<FPSCalculator>(), "displayFPS", System.Environment.GetEnvironmentVariable("DISPLAY_FPS") == "true");
        var loading = Go("LoadingPanel", managers.transform, false);
        Label("Text", loading.transform, "Cargando...");
        Set(managers.AddComponent<LoadingScreen>(), "_panelCargando", loading);
        var loadingPopUp = Go("LoadingPopUp", managers.transform, false);
        Label("Text", loadingPopUp.transform, "...");
        Set(managers.AddComponent<LoadingPopUp>(), "panel", loadingPopUp);

        var canvas = Go("Menu");
        var ui = canvas.AddComponent<MenuUI>();
        var auth = canvas.AddComponent<AuthManager>();
        var picker = canvas.AddComponent<PickerControllerV2>();
        var facebook = canvas.AddComponent<FacebookController>();
        var validator = canvas.AddComponent<SignupValidator>();
        Set(validator, "ok", Blank("ok"));
        Set(validator, "error", Blank("error"));
        Set(validator, "menuUI", ui);

        var principal = ui.principalScreen = Go("PrincipalScreen", canvas.transform);
        var login = ui.logInScreen = Go("LoginScreen", canvas.transform, false);
        var signup = ui.signUpScreen = Go("SignupScreen", canvas.transform, false);
        var profile = ui.profileScreen = Go("ProfileScreen", canvas.transform, false);
        var character = ui.characterScreen = Go("CharacterScreen", canvas.transform, false);
        System.Action<GameObject> open = screen => { principal.SetActive(false); screen.SetActive(true); };

        Set(ui, "btnLoginSession", Btn("btnLoginSession", principal.transform, () => open(login), "Iniciar sesión").gameObject);
        ui.btnPlay = Btn("btnPlay", principal.transform, auth.Login, "Jugar!");
        Set(ui, "BtnCreateAccount", Btn("BtnCreateAccount", principal.transform, () => open(signup), "Crear cuenta").gameObject);
        Set(ui, "btnLogOut", Btn("btnLogOut", principal.transform, ui.LogOut, "Cerrar sesión").gameObject);
        Set(ui, "btnUnregistededPlayer", Btn("btnUnregistededPlayer", principal.transform).gameObject);
        Set(ui, "btnFacebook", Btn("btnFacebook", principal.transform, facebook.LoginFacebook, "Facebook").gameObject);
        Set(ui, "_playsAsUnregistered", Btn("btnGuest", principal.transform, null, "Jugar sin registrarse"));

        ui.inputUserLogin = Add<InputField>("inputUserLogin", login.transform);
        ui.inputPassLogin = Add<InputField>("inputPassLogin", login.transform);
        ui.inputPassLogin.inputType = InputField.InputType.Password;
        Btn("btnShowPass", login.transform, () => ui.ToggleInputType(ui.inputPassLogin));
        ui.btnLogin = Btn("btnLogin", login.transform, auth.Login, "Iniciar Sesión");
        ui.popUpLogin = Popup("popUpLogin", canvas.transform);
        ui.btnClosePopUp = ui.popUpLogin.transform.Find("btnClose").GetComponent<Button>();
        ui.btnGoStore = Btn("btnGoStore", ui.popUpLogin.transform, null, "Descargar");
        ui.btnAlertPlay = Btn("btnAlertPlay", ui.popUpLogin.transform, null, "Jugar");
        var recover = Add<InputField>("inputRecover", login.transform);
        Btn("btnRecover", login.transform, () => auth.RecoverPassword(recover), "Recuperar contraseña");
        ui.popUpRecoverPassword = Popup("popUpRecoverPassword", login.transform);

        ui.selectedLanguage = Label("selectedLanguage", signup.transform, Application.systemLanguage.ToString());
        foreach (var name in new[] { "inputUserSignup", "inputFirstName", "inputLastName", "inputEmailSignup", "inputPassSignup" })
        {
            var field = Add<InputField>(name, signup.transform);
            Add<Image>("Status", field.transform);
            Set(ui, name, field);
            field.onValueChanged.AddListener(_ => validator.ValidateSignup());
        }
        ui.inputPassSignup.inputType = InputField.InputType.Password;
        ui.checkTerms = Add<Toggle>("checkTerms", signup.transform);
        ui.checkTerms.onValueChanged.AddListener(_ => validator.ValidateSignup());
        ui.btnSignUp = Btn("btnSignUp", signup.transform, auth.CreateUser, "Registrarse");
        ui.popUpSignup = Popup("popUpSignup", signup.transform);

        ui.profileImg = Add<Image>("profileImg", profile.transform);
        ui.profileImg.sprite = Blank("profile");
        ui.genericImg = Add<Image>("genericImg", profile.transform, false);
        ui.genericImg.sprite = Blank("generic");
        Btn("btnPicture", profile.transform, picker.PickImage, "Elegir foto");
        ui.countryList = Add<Dropdown>("countryList", profile.transform);
        ui.countryList.options.Add(new Dropdown.OptionData { text = "País" });
        foreach (var name in new[] { "region", "city", "diocese", "parish", "phoneNumber", "aboutMe" }) Set(ui, name, Add<InputField>(name, profile.transform));
        ui.btnProfile = Btn("btnProfile", profile.transform, () => character.SetActive(true), "Continuar");
        ui.popUpProfile = Popup("popUpProfile", profile.transform);

        ui.textureMale = new[] { "cz_m_01", "cz_m_02" }.Select(n => Mat(n).mainTexture as Texture2D).ToArray();
        ui.textureFemale = new[] { "cz_f_01", "cz_f_02" }.Select(n => Mat(n).mainTexture as Texture2D).ToArray();
        ui.male = Go("male", character.transform);
        ui.male.AddComponent<SkinnedMeshRenderer>().material = new Material { name = "male", mainTexture = ui.textureMale[0] };
        ui.female = Go("female", character.transform, false);
        ui.female.AddComponent<SkinnedMeshRenderer>().material = new Material { name = "female", mainTexture = ui.textureFemale[0] };
        Btn("btnMale", character.transform, () => { ui.male.SetActive(true); ui.female.SetActive(false); }, "Hombre");
        Btn("btnFemale", character.transform, () => { ui.male.SetActive(false); ui.female.SetActive(true); }, "Mujer");
        Btn("btnPrevSkin", character.transform, () => ui.ChangeCharacterTexture(-1), "<");
        Btn("btnNextSkin", character.transform, () => ui.ChangeCharacterTexture(1), ">");
        ui.promotionCodeContainer = Go("promotionCode", character.transform);
        ui._inputPromotionCode = Add<InputField>("inputPromotionCode", ui.promotionCodeContainer.transform);
        ui._inputBackGround = Add<Image>("inputBackGround", ui.promotionCodeContainer.transform);
        ui._inputResultText = Label("inputResultText", ui.promotionCodeContainer.transform);
        ui.btnConfirmCharacter = Btn("btnConfirmCharacter", character.transform, auth.CreateProfile, "Confirmar");

        var check = Go("SystemCheck", canvas.transform);
        var panel = Go("Panel", check.transform, false);
        var status = check.AddComponent<SystemCheckStatus>();
        Set(status, "panelBackground", panel);
        Set(status, "on", Blank("on"));
        Set(status, "off", Blank("off"));
        foreach (var name in new[] { "maxQuality", "gyro", "compass" }) Set(status, name, Add<Image>(name, panel.transform));
        Set(status, "problemsDescription", Label("problemsDescription", panel.transform));
        Btn("btnOk", panel.transform, () => check.SetActive(false), "OK");
        Fill(ui);
    }
}
