// In-game jobs: entering, walking, other players, their profiles, skins and quitting, through the player.
using Newtonsoft.Json.Linq;

public class InGameTests
{
    // Signs in (null: with the remembered account), runs `mid`, then the device reports its location.
    static string In(string nick, string mid = "") => (nick == null ? "click btnPlay" : $"click btnLoginSession; type inputUserLogin {nick}; type inputPassLogin secreto1; click btnLogin")
        + $"; wait 5; {mid}gps -34.6037 -58.3816; wait 1; ";

    /// <summary>
    /// Signs up rosarosa, takes the gallery picture, picks country 1 and Lima, a female figure and
    /// the next skin (cz_f_02, as the profile test expects), confirms and reports the start
    /// location.
    /// </summary>
    const string New = "click BtnCreateAccount; type inputUserSignup rosarosa; type inputFirstName Rosa; type inputLastName Diaz; type inputEmailSignup rosa@example.com; type inputPassSignup secreto1; toggle checkTerms; click btnSignUp; wait 5; click btnPicture; select countryList 1; type city Lima; click btnProfile; click btnFemale; click btnNextSkin; click btnConfirmCharacter; wait 5; gps -34.6037 -58.3816; wait 1; ";

    // Walks north from the start: 6036 is 13 map units away, 6035 27, 6034 40, 6033 54, 6016 284, 6014 311.
    static string Go(string lat) => $"gps -34.{lat} -58.3816; wait 1; ";

    /// <summary>
    /// n rounds of a half-second wait and a snapshot, e.g. Watch(60) records about 30 s of screens.
    /// </summary>
    static string Watch(int n) => string.Concat(Enumerable.Repeat("wait 0.5; show; ", n));

    // Plays and waits until the server has seen the player leave (so that everything it sent has arrived).
    static string Run(GameRun g, string commands)
    {
        var o = g.Play(commands);
        // The player's quit must reach the server within 10 s.
        Assert.True(SpinWait.SpinUntil(() => g.Server.Online.Count == 0, 10000));
        return o;
    }

    // Two players on one server: the second starts (with its own device) once the first is on the map.
    static (string, string) Two(GameRun g, string first, string second, params string[] env)
    {
        var a = Task.Run(() => g.Play(first, env));
        // The second player starts only once the first is counted online (up to 60 s).
        Assert.True(SpinWait.SpinUntil(() => g.Server.Online.Count == 1, 60000));
        // A separate prefs subfolder keeps the second player from sharing the first one's saved
        // session; appended last, it overrides any PREFS_DIR in env.
        var b = g.Play(second, env.Append("PREFS_DIR=" + Directory.CreateDirectory(Path.Combine(g.Prefs, "2")).FullName).ToArray());
        // Blocks until the first player has also quit.
        return (a.Result, b);
    }

    [Fact]
    public void EnteringTakesTheAccount()
    {
        using var g = new GameRun();
        var m = g.Player("maria");
        (m["hidratacion"], m["energia"], m["salud"]) = (75, 50, 25);
        var o = Run(g, In("maria", "show; ") + "click btnProfile; click btnAlbum; wait 1; show");
        // The first show comes before the first gps, while the loading panel is still up; it is
        // gone once a location is reported.
        Assert.Contains("Managers/LoadingPanel/Text: \"Cargando...\"", GameRun.Before(o));
        Assert.Empty(GameRun.Screen(o, "LoadingPanel"));
        var shown = string.Join("\n", GameRun.Screen(o, "HUD").Concat(GameRun.Screen(o, "LocalPlayer")));
        foreach (var line in new[] { "LocalPlayer/chibiFemale/Body: skin cz_f_01", "Chibis/chibiFemale/Body: skin cz_f_01",
            "ProfilePanel/nickname: \"maria\"", "ProfilePanel/score: \"120\"", "ProfilePanel/monedas: \"10\"", "Rows/Card1/Text: \"Moisés\"" })
            Assert.Contains(line, shown);
        // Entering and reading the profile leaves every stored stat unchanged.
        Assert.Equal(new[] { 75, 50, 25, 10, 120 }, new[] { "hidratacion", "energia", "salud", "monedas", "score" }.Select(k => (int)m[k]));
    }

    [Fact]
    public async Task WalkingMovesTheAvatarScoresAndSendsTheStatusEvery15s()
    {
        using var g = new GameRun();
        // 6035 is 27 units from the start, more than 20, so one reward takes the score from 120 to
        // 123.
        var run = Task.Run(() => g.Play(In("maria", "click btnProfile; ") + Go("6035") + "show; wait 30"));
        Assert.True(SpinWait.SpinUntil(() => (int)g.Player("maria")["score"] == 123, 30000));
        // The score reached 123 while the run was still going.
        Assert.False(run.IsCompleted); // sent by the 15 s timer, long before the quit
        var o = await run;
        Assert.Contains("LocalPlayer: at 0,27", GameRun.Screen(o, "LocalPlayer"));
        Assert.Contains("HUD/ProfilePanel/score: \"123\"", GameRun.Screen(o, "HUD/ProfilePanel"));
    }

    [Fact]
    public void AnotherPlayerAppearsWithItsSkinWalksPast50UnitsAndLeaves()
    {
        using var g = new GameRun();
        // On devices whose culture writes a decimal comma, as the server reads a dot.
        var (seen, _) = Two(g, In("maria") + Watch(60), In("juan") + Go("6034") + Go("6033") + "wait 3; click btnQuit", "CULTURE=es-AR");
        Assert.Contains("NetworkPlayer(Clone)/Player/chibiMale/Body: skin cz_m_01", seen);
        Assert.Contains("NetworkPlayer(Clone): at 0,0", seen);
        Assert.DoesNotContain("NetworkPlayer(Clone): at 0,40", seen);
        Assert.Contains("NetworkPlayer(Clone): at 0,54", seen);
        Assert.Empty(GameRun.Screen(seen, "NetworkPlayer(Clone)"));
    }

    [Fact]
    public void TappingANewPlayerShowsItsProfileUntilExit()
    {
        using var g = new GameRun();
        var png = Path.Combine(g.Prefs, "me.png");
        // An 8x8 PNG becomes the gallery image, so rosarosa's sign-up has a picture to show in her
        // profile.
        File.WriteAllBytes(png, new UnityEngine.Texture2D(8, 8).EncodeToPNG());
        // rosarosa stays on the map for 25 s while maria taps her avatar.
        var (_, o) = Two(g, New + "wait 25", In("maria") + "tap NetworkPlayer(Clone); wait 1; show; click exitBtn; show", "GALLERY_IMAGE=" + png);
        var popup = GameRun.Before(o);
        foreach (var line in new[] { "NetworkPlayer(Clone)/Player/chibiFemale/Body: skin cz_f_02", "Content/typeName: \"rosarosa\"",
            "Content/typeImage: image", "OnlineProfile/nickname: \"rosarosa\"", "OnlineProfile/ciudad: \"Lima\"", "OnlineProfile/picture: image" })
            Assert.Contains(line, popup);
        Assert.Empty(GameRun.Screen(o, "AvatarPopup/Content"));
    }

    [Fact]
    public void EditedSkinIsWornSavedAndKeptForTheNextSignIn()
    {
        using var g = new GameRun();
        // Starting from cz_f_01, next, next, prev is a net step of +1, giving cz_f_02, which is
        // worn, stored on the server and worn again after signing in with the remembered account.
        var o = Run(g, In("maria") + "click btnEditAccount; click btnNextSkin; click btnNextSkin; click btnPrevSkin; click btnSave; wait 1; show");
        Assert.Contains("LocalPlayer/chibiFemale/Body: skin cz_f_02", GameRun.Screen(o, "LocalPlayer"));
        Assert.Equal("cz_f_02", (string)g.Player("maria")["tipo"]);
        Assert.Contains("LocalPlayer/chibiFemale/Body: skin cz_f_02", GameRun.Screen(Run(g, In(null) + "show"), "LocalPlayer"));
    }

    [Fact]
    public void QuitButtonEndsTheGameAndSendsTheStatus()
    {
        using var g = new GameRun();
        var o = Run(g, In("maria") + Go("6035") + "click btnQuit; show");
        // The player ends on btnQuit, so the later show prints nothing.
        Assert.DoesNotContain("--- screen", o);
        Assert.Equal(123, (int)g.Player("maria")["score"]);
    }

    [Fact]
    public void ScoreComesForEachMoveOfMoreThan20UnitsFromTheLastRewardedSpot()
    {
        using var g = new GameRun();
        // 6036 is 13 units from the rewarded start (no reward), 6035 is 27 (reward, now the
        // rewarded spot), 6034 is 13 from that (none), and 6033 is 27 (reward), so two rewards of
        // 3 give 120 + 6 = 126.
        Run(g, In("maria") + Go("6036") + Go("6035") + Go("6034") + Go("6033") + "wait 12");
        Assert.Equal(126, (int)g.Player("maria")["score"]);
    }

    [Fact]
    public void InitPlayerIsSentAgainPast300UnitsAndBringsTheMapItemsThere()
    {
        using var g = new GameRun();
        // card8 is far north of the start, beyond what the first item request brings.
        g.Server.MapItems.Add(JObject.Parse("{id:8, itemId:2, lat:-34.5925, lng:-58.3816, tipo:'card'}"));
        // 6016 is 284 units away, under 300, so card8 is not fetched; 6014 is 311, over 300, so
        // init is sent again and card8 arrives.
        var o = Run(g, In("maria") + Go("6016") + "show; " + Go("6014") + "show");
        Assert.DoesNotContain("card8", GameRun.Before(o));
        Assert.Single(GameRun.Screen(o, "Map/card8"));
    }

    [Fact]
    public void FigureAndSkinFollowTipo()
    {
        using var g = new GameRun();
        g.Player("maria")["tipo"] = "cz_m_02";
        var male = Run(g, In("maria") + "click btnProfile; show");
        Assert.Contains("LocalPlayer/chibiMale/Body: skin cz_m_02", GameRun.Screen(male, "LocalPlayer"));
        Assert.Equal(new[] { "HUD/ProfilePanel/Chibis/chibiMale/Body: skin cz_m_02" }, GameRun.Screen(male, "Chibis"));
        g.Player("maria")["tipo"] = "robot";
        var other = Run(g, In(null) + "click btnProfile; show");
        // An unknown tipo gives the default figure wearing cz_f_02 and no figure at all in the
        // profile panel.
        Assert.Equal(new[] { "LocalPlayer: at 0,0", "LocalPlayer/chibiDefault/Body: skin cz_f_02" }, GameRun.Screen(other, "LocalPlayer"));
        Assert.Empty(GameRun.Screen(other, "Chibis"));
    }
}
