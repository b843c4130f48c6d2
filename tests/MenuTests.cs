/*
 * Covers the menu flows before the map: sign-in, saved sessions, the version check, Facebook,
 * sign-up and its validation, guests, password recovery and localized labels. Login and Signup are
 * format templates for typed commands, L reads an expected label from the same strings.xml the
 * player loads, and Extra parses a player's extraData JSON string. Shows splits the output at each
 * snapshot, so index 1 is the first show. Tests that call Play several times on one GameRun rely
 * on the shared prefs folder to carry the saved session from run to run.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using U = UnityEngine;

public class MenuTests
{

    /// <summary>
    /// {0} is the nickname or email and {1} the password; it waits 3 s and ends with a snapshot.
    /// </summary>
    const string Login = "click btnLoginSession; type inputUserLogin {0}; type inputPassLogin {1}; click btnLogin; wait 3; show";
    /// <summary>
    /// Fills the sign-up form and ticks the terms but does not press btnSignUp, so each test adds
    /// its own steps before or after that press.
    /// </summary>
    const string Signup = "click BtnCreateAccount; type inputUserSignup {0}; type inputFirstName Ana; type inputLastName Paz; type inputEmailSignup {1}; type inputPassSignup secreto2; toggle checkTerms; ";

    /// <summary>
    /// The key is an element name under the root; the folder picks the language, with English as
    /// the default.
    /// </summary>
    static string L(string key, string folder = "en") =>
        XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources/XmlFiles", folder, "strings.xml")).Root.Element(key).Value;

    static string Play(GameRun g, string commands, params string[] env) => g.Play("wait 1; " + commands, env);

    /// <summary>
    /// The HUD profile button appears only on the map, so it marks being in the game.
    /// </summary>
    static bool InGame(string o) => GameRun.Screen(o, "HUD/btnProfile").Length > 0;

    static string[] Shows(string o) => o.Split("--- screen");

    static JObject Extra(JToken p) => JObject.Parse((string)p["extraData"]);

    [Theory]
    [InlineData("English", "Argentina Brazil France Italy Mexico Spain")]
    [InlineData("Spanish", "Argentina Brasil España Francia Italia México")]
    public void StartShowsSignInChoicesAndCountriesInDeviceLanguage(string language, string names)
    {
        using var g = new GameRun();
        // Enters as a guest and snapshots after each of the choices 1 to 7 in the country list.
        var o = Play(g, "show; click btnGuest" + string.Concat(Enumerable.Range(1, 7).Select(i => $"; select countryList {i}; show")), "LANGUAGE=" + language);
        var start = Shows(o)[1];
        foreach (var b in new[] { "btnLoginSession: button", "BtnCreateAccount: button", "btnFacebook: button" }) Assert.Contains(b, start);
        Assert.DoesNotContain("btnPlay", start);
        Assert.DoesNotContain("btnLogOut", start);
        // The 7th choice is clamped to the last country: the list holds exactly these six.
        Assert.Equal(names + " " + names.Split(' ')[^1], string.Join(" ", Regex.Matches(o, "countryList: choice \"(.*)\"").Select(m => m.Groups[1].Value)));
    }

    [Fact]
    public void SignInLoadsInGameAndSavesTheSession()
    {
        using var g = new GameRun();
        // The first run signs in; the second run starts in the menu with Play and Log out buttons
        // offered, so the session was saved but does not enter by itself.
        Assert.True(InGame(Play(g, string.Format(Login, "maria", "secreto1"))));
        var o = Play(g, "show");
        Assert.NotEmpty(GameRun.Screen(o, "btnPlay"));
        Assert.NotEmpty(GameRun.Screen(o, "btnLogOut"));
        Assert.Empty(GameRun.Screen(o, "btnLoginSession"));
        Assert.False(InGame(o));
    }

    [Fact]
    public void SavedSessionPlaysAndLogOutClearsIt()
    {
        using var g = new GameRun();
        // Signs in by email instead of nickname.
        Play(g, string.Format(Login, "maria@example.com", "secreto1"));
        Assert.True(InGame(Play(g, "click btnPlay; wait 3; show")));
        var o = Play(g, "click btnLogOut; wait 3; show");
        Assert.NotEmpty(GameRun.Screen(o, "btnLoginSession"));
        Assert.Empty(GameRun.Screen(o, "btnPlay"));
        // A fresh run after logging out still offers sign-in, so the saved session was removed
        // from the prefs.
        o = Play(g, "wait 2; show");
        Assert.NotEmpty(GameRun.Screen(o, "btnLoginSession"));
        Assert.False(InGame(o));
        // A saved password changed elsewhere: the refused Play drops the session and the typed one is taken and saved.
        Play(g, string.Format(Login, "maria", "secreto1"));
        // Changing the password on the server makes the saved secreto1 wrong for the next Play.
        g.Player("maria")["password"] = "nueva123";
        // The refused Play shows the server's message (Spanish, as no LANGUAGE is set); the popup
        // is closed and sign-in is done again with the new password.
        o = Play(g, "click btnPlay; wait 3; show; click btnClose; " + string.Format(Login, "maria", "nueva123"));
        Assert.Contains("popUpLogin/Panel/Text: \"Contraseña incorrecta\"", Shows(o)[1]);
        Assert.Contains("btnLoginSession: button", Shows(o)[1]);
        Assert.True(InGame(o));
        // The next run's Play works, so nueva123 was saved.
        Assert.True(InGame(Play(g, "click btnPlay; wait 3; show")));
    }

    [Fact]
    public void SignInShowsServerMessageOrOffersTheStoreToOldVersions()
    {
        using var g = new GameRun();
        // A wrong password gives the server's message and no store button.
        var o = Play(g, string.Format(Login, "maria", "otra1234"));
        Assert.Contains("popUpLogin/Panel/Text: \"Contraseña incorrecta\"", o);
        Assert.Empty(GameRun.Screen(o, "btnGoStore"));
        Assert.False(InGame(o));
        // With version 0.9.0 the right password still shows the download message; btnGoStore opens
        // the server's store URL and btnAlertPlay goes on into the game.
        o = Play(g, string.Format(Login, "maria", "secreto1") + "; click btnGoStore; click btnAlertPlay; wait 3; show", "APP_VERSION=0.9.0", "LANGUAGE=English");
        Assert.Contains("popUpLogin/Panel/Text: \"" + L("downloadNewVersion") + "\"", Shows(o)[1]);
        Assert.Contains("OpenURL: " + g.Server.UrlPlayStore, o);
        Assert.True(InGame(o));
    }

    [Fact]
    public void FacebookSignsInKnownAccountsAndFillsSignUpForNewOnes()
    {
        using var g = new GameRun();
        // FB_ACCOUNT gives the Facebook nickname and email; juan exists, so he goes straight in.
        Assert.True(InGame(Play(g, "click btnFacebook; wait 3; show", "FB_ACCOUNT=juan|juan@example.com")));
        // nuevo1 is unknown, so the sign-up form opens with the Facebook nickname and email filled
        // in, and after signing up the profile picture is the Facebook image.
        var o = Play(g, "click btnFacebook; wait 3; show; type inputFirstName Ana; type inputLastName Paz; type inputPassSignup secreto2; toggle checkTerms; click btnSignUp; wait 3; show", "FB_ACCOUNT=nuevo1|nuevo1@example.com");
        Assert.Contains("inputUserSignup: field \"nuevo1\"", Shows(o)[1]);
        Assert.Contains("inputEmailSignup: field \"nuevo1@example.com\"", Shows(o)[1]);
        Assert.Contains("ProfileScreen/profileImg: image facebook", Shows(o)[2]);
    }

    [Fact]
    public void SignUpRegistersTheProfileAndCharacter()
    {
        using var g = new GameRun();
        var png = Path.Combine(g.Prefs, "pic.png");
        var t = new U.Texture2D(8, 8);
        t.SetPixels(Enumerable.Repeat(U.Color.red, 64).ToArray());
        File.WriteAllBytes(png, t.EncodeToPNG());
        // Choice 6 in the English list (Argentina, Brazil, France, Italy, Mexico, Spain) is Spain,
        // stored as "ES"; btnFemale then btnNextSkin gives cz_f_02.
        var o = Play(g, string.Format(Signup, "nuevo1", "nuevo1@example.com") + "click btnSignUp; wait 3; select countryList 6; type region Centro; type city Toledo; type diocese D1; type parish P1; "
            + "type phoneNumber 123; type aboutMe hola; click btnPicture; click btnProfile; click btnFemale; click btnNextSkin; type inputPromotionCode takeme; show; click btnConfirmCharacter; wait 3; click btnProfile; show",
            "LANGUAGE=English", "GALLERY_IMAGE=" + png);
        Assert.Contains("profileImg: image pic", Shows(o)[1]);
        Assert.Contains("inputResultText: \"" + L("lblValidCode") + "\"", Shows(o)[1]);
        var p = g.Server.Players.Single(x => (string)x["nickname"] == "nuevo1");
        Assert.Equal(("ES", "cz_f_02"), ((string)p["pais"], (string)p["tipo"]));
        var x = Extra(p);
        // Every extra profile field typed above is stored, in this key order, plus the device
        // language.
        Assert.Equal("Ana Paz Centro Toledo D1 P1 123 hola English", string.Join(" ", new[] { "firstName", "lastName", "region", "ciudad", "diocesis", "parroquia", "numeroTelefono", "acercaDeMi", "lenguaje" }.Select(k => (string)x[k])));
        Assert.Equal(U.Color.red, StringTransformer.StringToTexture((string)x["imagenPerfil"]).GetPixel(30, 30));
        Assert.Contains("ProfilePanel/monedas: \"10\"", o);
        Assert.Contains("LocalPlayer/chibiFemale/Body: skin cz_f_02", o);
    }

    [Fact]
    public void SignUpChecksFieldsNamesAndTakenAccounts()
    {
        using var g = new GameRun();
        // gloria7 takes the nickname; maria's seeded email is used for the taken-email case.
        g.Server.Players.Add(new JObject { ["id"] = 50, ["nickname"] = "gloria7", ["email"] = "gloria@example.com" });
        // s[1]: bad email with the terms ticked is off and flagged; s[2]: good email with the
        // terms unticked is off; s[3]: ticked again, it is on; s[4]: an emptied first name is off
        // and flagged; s[5]: the server refuses gloria7; s[6]: it refuses maria's email.
        var o = Play(g, string.Format(Signup, "gloria7", "bad-mail") + "show; toggle checkTerms; type inputEmailSignup maria@example.com; show; toggle checkTerms; show; "
            + "type inputFirstName; show; type inputFirstName Ana; click btnSignUp; wait 3; show; type inputUserSignup nuevo1; click btnSignUp; wait 3; show", "LANGUAGE=English");
        var s = Shows(o);
        Assert.Contains("inputEmailSignup/Status: image error", s[1]);
        Assert.Contains("btnSignUp: button (off)", s[1]);
        Assert.Contains("btnSignUp: button (off)", s[2]);
        // \r is removed so "button\n" matches the enabled line, which has no "(off)" suffix, on
        // either line ending.
        Assert.Contains("btnSignUp: button\n", s[3].Replace("\r", ""));
        Assert.Contains("btnSignUp: button (off)", s[4]);
        Assert.Contains("inputFirstName/Status: image error", s[4]);
        Assert.Contains("popUpSignup/Panel/Text: \"El nickname ya está en uso\"", s[5]);
        Assert.Contains("popUpSignup/Panel/Text: \"El email ya está registrado\"", s[6]);
        Assert.DoesNotContain("ProfileScreen", o);
        // The player count is expected to stay at 7, so neither refused sign-up created an
        // account.
        Assert.Equal(7, g.Server.Players.Count);
    }

    [Fact]
    public void GuestRegistersFromTheProfileScreen()
    {
        using var g = new GameRun();
        // Country choice 1 is Argentina ("AR"); with an invalid code the guest is registered as
        // Invitado7 with cz_m_01 and 0 coins.
        var o = Play(g, "click btnGuest; select countryList 1; click btnProfile; type inputPromotionCode nope; show; click btnConfirmCharacter; wait 3; click btnProfile; show", "LANGUAGE=English");
        Assert.Contains("inputResultText: \"" + L("lblInvalidCode") + "\"", Shows(o)[1]);
        var p = g.Server.Players.Last;
        Assert.Equal(("Invitado7", "AR", "cz_m_01"), ((string)p["nickname"], (string)p["pais"], (string)p["tipo"]));
        Assert.Contains("ProfilePanel/monedas: \"0\"", o);
    }

    [Fact]
    public void RecoverPasswordChecksTheEmailThenAsksTheServer()
    {
        using var g = new GameRun();
        // The first address has no '@' and is refused locally; then a known address succeeds and
        // an unknown one fails at the server.
        var o = Play(g, "click btnLoginSession; type inputRecover juan-example.com; click btnRecover; wait 3; show; type inputRecover juan@example.com; click btnRecover; wait 3; show; "
            + "type inputRecover nadie@example.com; click btnRecover; wait 3; show", "LANGUAGE=English");
        var s = Shows(o);
        Assert.Contains("popUpRecoverPassword/Panel/Text: \"" + L("lblPassRecoverNoEmail") + "\"", s[1]);
        Assert.DoesNotContain("LoadingPopUp", s[1]);
        // Nothing about "codigo" appears before the second address is typed, so the bad address
        // never reached the server.
        Assert.DoesNotContain("codigo", o[..o.IndexOf("> type inputRecover juan@")]);
        Assert.Contains("popUpRecoverPassword/Panel/Text: \"" + L("lblSuccessPassRecover") + "\"", s[2]);
        Assert.Contains("popUpRecoverPassword/Panel/Text: \"" + L("lblFailPassRecover") + "\"", s[3]);
    }

    [Theory]
    [InlineData("Spanish", "es")]
    [InlineData("Italian", "it")]
    [InlineData("French", "fr")]
    [InlineData("Portuguese", "pt")]
    public void LabelsComeFromTheDeviceLanguageStrings(string language, string folder)
    {
        using var g = new GameRun();
        // APP_VERSION 0.1 brings the download message during sign-in, so every key in the list
        // below appears in one run.
        var o = Play(g, "click btnGuest; click btnProfile; type inputPromotionCode takeme; show; type inputPromotionCode x; show; "
            + string.Format(Login, "maria", "secreto1") + "; type inputRecover x; click btnRecover; show", "LANGUAGE=" + language, "APP_VERSION=0.1");
        // Each label must appear quoted, exactly as that language's strings.xml gives it.
        foreach (var key in new[] { "lblValidCode", "lblInvalidCode", "lblPassRecoverNoEmail", "downloadNewVersion", "lblLogIn" })
            Assert.Contains("\"" + L(key, folder) + "\"", o);
    }
}
