// Cards and trivia: catalog, map cards, trivia, album and video, through the player and the server stand-in.
using Newtonsoft.Json.Linq;

public class CardsTests
{
    /// <summary>
    /// Sets the device location, signs in as maria with password secreto1 and waits 3 s, so each
    /// test starts on the map at the same spot that InGameTests uses.
    /// </summary>
    const string In = "gps -34.6037 -58.3816; click btnLoginSession; type inputUserLogin maria; type inputPassLogin secreto1; click btnLogin; wait 3; ";
    /// <summary>
    /// Taps card2 and answers false; the wrong-answer test shows this choice counts as incorrect
    /// for card2, so it leads to the wrong-answer panel.
    /// </summary>
    const string Wrong = "tap card2; wait 1; click btnFalse; wait 1; ";

    /// <summary>
    /// FRAME_MS=15 overrides the 5 ms default set by GameRun.Play, because env entries are applied
    /// after the defaults.
    /// </summary>
    static string Play(GameRun g, string commands) => g.Play(In + commands, "FRAME_MS=15");

    [Fact]
    public void CatalogBuildsEveryCardWithItsTypeIcon()
    {
        using var g = new GameRun();
        // Six ids are put in the inventory, but only five icon rows and no Card6 row are expected,
        // so an id can be held without becoming an album row.
        g.Player("maria")["inventory"] = new JArray(1, 2, 3, 4, 5, 6);
        var rows = GameRun.Screen(Play(g, "click btnAlbum; wait 1; show"), "AlbumPanel/Rows");
        // Each icon line is split on "image icon", and the part after it is the type, e.g.
        // "…/icon: image iconSaint" gives "Saint", so this checks cards 1–5 in album order.
        Assert.Equal(new[] { "OldTestament", "NewTestament", "MarianAdvocation", "Saint", "Saint" },
            rows.Where(l => l.Contains("/icon:")).Select(l => l.Split("image icon")[1].Trim()));
        Assert.Contains("HUD/AlbumPanel/Rows/Card5/Text: \"Beato Ceferino Namuncurá\"", rows);
        Assert.DoesNotContain(rows, l => l.Contains("Card6"));
    }

    [Fact]
    public void MapItemsAroundThePlayerAppearAsCardsAtTheirPlaces()
    {
        using var g = new GameRun();
        // Shows the map at the start, walks far south-west, walks back and shows it again; card7
        // only appears after the trip, far off at -2048,-2205, and card1 must not be added a
        // second time on return.
        var o = Play(g, "show; gps -34.615 -58.395; wait 2; gps -34.6037 -58.3816; wait 2; show");
        // The output before the last show, which holds the first snapshot taken at the start.
        var first = GameRun.Before(o);
        Assert.Contains("Map/card1: at 67,94", first);
        Assert.Contains("Map/video6: at -0,162", first);
        Assert.DoesNotContain("card7", first);
        var map = GameRun.Screen(o, "Map");
        Assert.Contains("Map/card7: at -2048,-2205", map);
        Assert.Single(map, "Map/card1: at 67,94");
    }

    [Fact]
    public void RightAnswerPicksTheCardUpIntoTheAlbum()
    {
        using var g = new GameRun();
        // Taps card1, snapshots the question, answers true, closes the window and opens the album
        // for the second snapshot.
        var o = Play(g, "tap card1; wait 1; show; click btnTrue; wait 1; click TriviaWindow/btnClose; wait 1; click btnAlbum; wait 1; show");
        var ask = GameRun.Before(o);
        Assert.Contains("QuestionPanel/pregunta: \"Moisés recibió las tablas de la Ley en el Sinaí.\"", ask);
        Assert.Contains("QuestionPanel/nombrePersonaje: \"<color=#769E6B><b>¡Hola!</b></color> Soy Moisés\"", ask);
        Assert.Contains("QuestionPanel/imagen: image cardArt", ask);
        Assert.Contains("PlayOneShot correcta", o);
        Assert.DoesNotContain("discardItem failed", o);
        // The server logged exactly one answer, and it was correct.
        Assert.True((bool)g.Server.Answers.Single()["correct"]);
        Assert.DoesNotContain(g.Server.MapItems, m => (int)m["id"] == 1);
        // The seeded inventory is [1] (see the wrong-answer test), so a right answer on card1
        // appends a second 1.
        Assert.Equal(new[] { 1, 1 }, g.Player("maria")["inventory"].Values<int>());
        Assert.Empty(GameRun.Screen(o, "Map/card1"));
        // Two Card1 text lines, one for each id 1 now held.
        Assert.Equal(2, GameRun.Screen(o, "Rows/Card1/Text").Length);
    }

    [Fact]
    public void WrongAnswerThenClosingDiscardsTheCard()
    {
        using var g = new GameRun();
        // Closes straight after the wrong answer, with no wait between the two clicks.
        var o = Play(g, "tap card2; wait 1; click btnFalse; click TriviaWindow/btnClose; wait 1; show");
        Assert.Contains("PlayOneShot incorrecta", o);
        Assert.False((bool)g.Server.Answers.Single()["correct"]);
        Assert.DoesNotContain(g.Server.MapItems, m => (int)m["id"] == 2);
        // A wrong answer adds nothing, yet map item 2 is still removed, so closing discards the
        // card.
        Assert.Equal(new[] { 1 }, g.Player("maria")["inventory"].Values<int>());
        Assert.Empty(GameRun.Screen(o, "card2"));
        Assert.Empty(GameRun.Screen(o, "Trivia"));
    }

    [Fact]
    public void RetryCostsFiveCoinsAndAsksTheNewQuestion()
    {
        using var g = new GameRun();
        // The profile panel is opened first so its coin count is on screen after the retry.
        var o = Play(g, "click btnProfile; " + Wrong + "show; click btnReintentarPorMonedas; wait 1; show");
        Assert.Contains("TriviaWindow/WrongPanel/btnReintentarPorMonedas: button", GameRun.Before(o));
        // Before the retry, only the wrong-answer panel is shown, not a question.
        Assert.Empty(GameRun.Screen(GameRun.Before(o), "QuestionPanel"));
        Assert.Contains("HUD/Trivia/TriviaWindow/QuestionPanel/pregunta: \"Zaqueo era pescador.\"", GameRun.Screen(o, "QuestionPanel"));
        // The seeded 10 coins drop by 5 to 5.
        Assert.Equal(5, (int)g.Player("maria")["monedas"]);
        Assert.Contains("HUD/ProfilePanel/monedas: \"5\"", GameRun.Screen(o, "HUD/ProfilePanel"));

        using var poor = new GameRun();
        // With 3 coins, fewer than the 5 a retry costs, the popup appears, no question is asked
        // and the coins stay at 3.
        poor.Player("maria")["monedas"] = 3;
        o = Play(poor, Wrong + "click btnReintentarPorMonedas; wait 1; show");
        Assert.Contains("HUD/noCoinsPopup/Panel/Text: \"No tienes monedas suficientes\"", GameRun.Screen(o, "noCoinsPopup"));
        Assert.Empty(GameRun.Screen(o, "QuestionPanel"));
        Assert.Equal(3, (int)poor.Player("maria")["monedas"]);
    }

    [Fact]
    public void AlbumCardsOpenTheirPanelByType()
    {
        using var g = new GameRun();
        // In catalog order, card 3 is a MarianAdvocation card and card 5 a Saint card, so these
        // clicks open one panel of each type.
        g.Player("maria")["inventory"] = new JArray(1, 3, 5);
        // Card1 is clicked before Card3, and only Card3's Marian panel is expected in the first
        // snapshot.
        var o = Play(g, "click btnAlbum; wait 1; click Card1; click Card3; wait 1; show; click MarianPanel/btnClose; click Card5; wait 1; show");
        var marian = GameRun.Before(o);
        Assert.Contains("HUD/MarianPanel/_Country: \"Argentina\"", marian);
        Assert.Contains("HUD/MarianPanel/_Pray: \"Virgen de Luján, ruega por nosotros.\"", marian);
        Assert.DoesNotContain("SaintPanel", marian);
        var saint = GameRun.Screen(o, "HUD/SaintPanel");
        Assert.Contains("HUD/SaintPanel/Country: \"AR\"", saint);
        Assert.Contains("HUD/SaintPanel/Abstract: \"Alumno salesiano ejemplar.\"", saint);
        Assert.Contains("HUD/SaintPanel/Place: \"Chimpay\"", saint);
        Assert.Empty(GameRun.Screen(o, "MarianPanel"));
    }

    [Fact]
    public void WalkingIntoAVideoOpensItsPicture()
    {
        using var g = new GameRun();
        // -34.6025 is 0.0012° north of the start; at about 13.5 map units per 0.0001° (see
        // InGameTests.Go) that is 162 units, the spot where video6 sits (at -0,162).
        var o = Play(g, "show; gps -34.6025 -58.3816; wait 1; show");
        Assert.DoesNotContain("VideoPanel", GameRun.Before(o));
        Assert.Contains("HUD/VideoPanel/Image: image videoImage", GameRun.Screen(o, "VideoPanel"));
    }

    [Fact]
    public void TappingAnotherCardWhileTheTriviaIsOpenIsIgnored()
    {
        using var g = new GameRun();
        // The second tap comes while card1's trivia is open, so card1's question must still be
        // shown.
        var o = Play(g, "tap card1; wait 1; tap card2; wait 1; show");
        Assert.Contains("HUD/Trivia/TriviaWindow/QuestionPanel/pregunta: \"Moisés recibió las tablas de la Ley en el Sinaí.\"", GameRun.Screen(o, "QuestionPanel"));
    }
}
