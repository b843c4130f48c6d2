/// <summary>
/// Checks the start-up device handling driven by environment variables (GYRO, COMPASS, DISPLAY_FPS,
/// APP_VERSION) and the scripted push command, without signing in. On a first start, the
/// SystemCheck panel is absent at 4 s but shown by 7 s, with maxQuality on, a gyro and compass mark
/// for each flag, and a problem line naming the missing sensor only when one is false. A second run
/// on the same prefs folder shows no check, so the first result is remembered. The FPS line appears
/// only with DISPLAY_FPS=true, and pushes are printed only for the topic equal to APP_VERSION or
/// for "all".
/// </summary>
public class DeviceTests
{
    [Theory]
    [InlineData("false", "true")]
    [InlineData("true", "false")]
    [InlineData("true", "true")]
    public void FirstStartShowsTheDeviceCheckAfterTheFpsAverageThenSkipsIt(string gyro, string compass)
    {
        using var g = new GameRun();
        var o = g.Play("wait 4; show; wait 3; show", "GYRO=" + gyro, "COMPASS=" + compass);
        Assert.DoesNotContain("SystemCheck/", o.Split("--- screen")[1]);
        var panel = string.Join("\n", GameRun.Screen(o, "SystemCheck/Panel"));
        Assert.Contains("maxQuality: image on", panel);
        Assert.Contains("gyro: image " + (gyro == "true" ? "on" : "off"), panel);
        Assert.Contains("compass: image " + (compass == "true" ? "on" : "off"), panel);
        var problems = GameRun.Screen(o, "problemsDescription").SingleOrDefault();
        if (gyro == compass) Assert.Null(problems);
        else Assert.Contains(gyro == "false" ? "no cuenta con giroscopio" : "no cuenta con compass", problems);
        Assert.Contains("Device Settings UPDATED to: Better", o);
        Assert.Empty(GameRun.Screen(g.Play("wait 7; show", "GYRO=false"), "SystemCheck"));
    }

    [Fact]
    public void FpsCounterShowsOnlyWithDisplayFps()
    {
        using var g = new GameRun();
        Assert.Matches(@"GUI: \d+\.\d ms \(\d+ fps\) - \d+ avg", g.Play("wait 1; show", "DISPLAY_FPS=true"));
        Assert.DoesNotContain("GUI:", g.Play("wait 1; show"));
    }

    [Fact]
    public void PushMessagesReachTheVersionAndAllTopicsOnly()
    {
        using var g = new GameRun();
        var o = g.Play("wait 1; push 2.5.0 Hola Mensaje uno; push all Aviso Para todos; push 1.0.0 Otro No llega; wait 1", "APP_VERSION=2.5.0");
        foreach (var line in new[] { "title: Hola", "body: Mensaje uno", "from: /topics/2.5.0", "  topic: 2.5.0", "title: Aviso", "body: Para todos", "from: /topics/all", "  topic: all" })
            Assert.Contains(line + "</color>", o);
        Assert.DoesNotContain("title: Otro", o);
        Assert.DoesNotContain("topic: 1.0.0", o);
    }
}
