/// <summary>
/// Signs a player in, opens the rankings screen and checks the places each ranking view shows
/// against the seeded server players, their countries and their e-teams. Open builds the script and
/// can run extra commands before the final show. View flattens one view's HUD lines into a
/// pipe-separated summary, which each test compares as a whole string.
/// </summary>
public class RankingTests
{
    const string Panel = "HUD/RankingsPanel/";
    /// <summary>
    /// The podium the seeded scores give; every expected players view starts with it.
    /// </summary>
    const string Seed = "Podium1 1 lucia 300 | Podium2 2 juan 250 | Podium3 3 maria 120 | ";

    static string Open(string who, string then = "") =>
        $"gps -34.6037 -58.3816; click btnLoginSession; type inputUserLogin {who}; type inputPassLogin secreto1; click btnLogin; wait 1; click btnRankings; wait 1; {then}show";

    // One entry per shown podium place or row of a view: "Podium1 1 lucia 300", "Row(Clone) 5 ana 40".
    static string View(string o, string view) => string.Concat(GameRun.Screen(o, Panel + view).Select(l => l.Split(": ", 2))
        .Select(p => (p[0].EndsWith("/place") ? " | " + p[0].Split('/')[^2] : "") + " " + p[1].Trim('"'))).TrimStart(' ', '|');

    [Fact]
    public void PlayersRankingShowsPodiumRowsAndOwnPlace()
    {
        using var g = new GameRun();
        var o = g.Play(Open("pedro"));
        // pedro is fourth, below the podium, so his row is the MyPlace one.
        Assert.Equal(Seed + "MyPlace(Clone) 4 pedro 80 | Row(Clone) 5 ana 40", View(o, "ViewPlayers"));
    }

    [Fact]
    public void CountriesRankingSumsScoresWithNameAndFlag()
    {
        using var g = new GameRun();
        var o = g.Play(Open("maria", "click btnGetCountries; "));
        // Countries sum their players' scores and carry a flag image each; the seeded players give
        // Argentina 370.
        Assert.Equal("Podium1 1 Argentina 370 image ar | Podium2 2 Italia 300 image it | Podium3 3 España 80 image es | Row(Clone) 4 Francia 40 image fr",
            View(o, "ViewCountries"));
    }

    [Fact]
    public void EteamsRankingSumsMembersScores()
    {
        using var g = new GameRun();
        var o = g.Play(Open("maria", "click btnGetEteams; "));
        Assert.Equal("Podium1 1 Luz 630 | Podium2 2 Paz 40", View(o, "ViewEteams"));
    }

    [Fact]
    public void TabsShowOneViewAtATime()
    {
        using var g = new GameRun();
        // Taking elements from 1 on drops the text before the first show, leaving one element per
        // show, each reduced to the views it contains.
        var shows = g.Play(Open("maria", "show; click btnGetEteams; show; click btnGetCountries; show; click btnGetPlayers; ")).Split("--- screen")[1..];
        Assert.Equal(new[] { "ViewPlayers", "ViewEteams", "ViewCountries", "ViewPlayers" },
            shows.Select(s => string.Join(",", new[] { "ViewPlayers", "ViewCountries", "ViewEteams" }.Where(v => s.Contains(Panel + v + "/")))));
    }

    [Theory]
    [InlineData("maria")]
    [InlineData("zero")]
    public void OwnPlaceIsHighlightedOnlyBelowThePodiumAndAboveZero(string who)
    {
        // maria is on the podium and zero has no score above zero, so neither gets a MyPlace row.
        using var g = new GameRun();
        var o = g.Play(Open(who));
        Assert.Equal(Seed + "Row(Clone) 4 pedro 80 | Row(Clone) 5 ana 40", View(o, "ViewPlayers"));
    }

    [Fact]
    public void RankingsFollowThePlayersScoresAndDropZeros()
    {
        using var g = new GameRun();
        // In the expected lists pedro has dropped out and ana leads with 500; España leaves the
        // countries view and Francia takes first place.
        g.Server.Players[2]["score"] = 0;
        g.Server.Players[4]["score"] = 500;
        var o = g.Play(Open("pedro", "show; click btnGetCountries; "));
        // Splitting at the tab click separates the players show from the countries show.
        var shows = o.Split("> click btnGetCountries");
        Assert.Equal("Podium1 1 ana 500 | Podium2 2 lucia 300 | Podium3 3 juan 250 | Row(Clone) 4 maria 120", View(shows[0], "ViewPlayers"));
        Assert.Equal("Podium1 1 Francia 500 image fr | Podium2 2 Argentina 370 image ar | Podium3 3 Italia 300 image it", View(shows[1], "ViewCountries"));
    }
}
