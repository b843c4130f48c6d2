/*
 * Shared harness for the player tests: it imports xUnit for all files and turns off parallel runs,
 * so runs never overlap. The constructor starts a server on a free loopback port, seeded from
 * seed.json. Play runs the player DLL as a child process, feeds it the commands on stdin and
 * returns its stdout. Screen and Before slice that output. The prefs folder lives as long as the
 * GameRun, so saved sessions carry over between Play calls on one instance, and Dispose stops the
 * server and deletes the folder.
 */
global using Xunit;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using GameServerStandIn;
using Newtonsoft.Json.Linq;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One server stand-in on a free loopback port and a PlayerPrefs folder; Play runs the player with typed commands.
public sealed class GameRun : IDisposable
{
    public readonly GameServer Server;
    public readonly int Port;
    public readonly string Prefs = Directory.CreateTempSubdirectory("prefs").FullName;

    public GameRun()
    {
        ThreadPool.SetMinThreads(32, 32);
        // Port 0 lets the OS pick a free port, which is released again so the server can bind it.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Server = new GameServer(Port, Path.Combine(AppContext.BaseDirectory, "seed.json"));
        Server.Start();
    }

    public string Play(string commands, params string[] env)
    {
        // The parent of the test output folder is the build configuration folder, so the player
        // DLL is taken from the matching configuration under stubs/Player/bin.
        var player = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Player/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0/Player.dll"));
        var psi = new ProcessStartInfo("dotnet", player) { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Prefs };
        psi.Environment["SERVER_PORT"] = Port.ToString();
        psi.Environment["PREFS_DIR"] = Prefs;
        psi.Environment["FRAME_MS"] = "5";
        // Values are split at the first '=' only, so they may contain '='; because these run after
        // the defaults above, a test can override FRAME_MS, PREFS_DIR or SERVER_PORT.
        foreach (var e in env) psi.Environment[e.Split('=')[0]] = e.Split('=', 2)[1];
        using var p = Process.Start(psi);
        // Reading starts before writing, so a full stdout pipe cannot stall the player while input
        // is being written.
        var output = p.StandardOutput.ReadToEndAsync();
        // Each "; " becomes a newline, giving one command per line, and the appended quit makes
        // the player exit.
        p.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
        p.StandardInput.Close();
        // Allows up to 120 s for the player to exit.
        Assert.True(p.WaitForExit(120000), "the player did not quit");
        return output.Result;
    }

    // The lines of the last `show` that start with the given path.
    public static string[] Screen(string output, string path) =>
        output[output.LastIndexOf("--- screen")..].Split('\n').Where(l => l.Contains(path + ":") || l.Contains(path + "/")).ToArray();

    // The output before the last `show`.
    public static string Before(string output) => output[..output.LastIndexOf("--- screen")];

    /// <summary>
    /// Throws if no seeded or added player has that nickname; the returned token is live, so tests
    /// both edit and read server data through it.
    /// </summary>
    public JToken Player(string nickname) => Server.Players.First(p => (string)p["nickname"] == nickname);

    public void Dispose()
    {
        Server.Stop();
        // Recursive delete, because the player writes files and subfolders into the prefs folder.
        Directory.Delete(Prefs, true);
    }
}
