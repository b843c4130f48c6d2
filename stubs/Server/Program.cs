// Stand-in for the game's server: console program, runs until stdin closes.
using GameServerStandIn;

int port = int.TryParse(Environment.GetEnvironmentVariable("SERVER_PORT"), out var portFromEnv) ? portFromEnv : 3007;
var seedPath = Path.Combine(AppContext.BaseDirectory, "seed.json");
var server = new GameServer(port, seedPath);
server.Start();
Console.WriteLine("Server listening on 127.0.0.1:" + port);
while (Console.ReadLine() != null) { }
server.Stop();
