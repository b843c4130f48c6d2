// Stand-in for the game's server: console program, runs until stdin closes.
using GameServerStandIn;

int port = int.TryParse(Environment.GetEnvironmentVariable("SERVER_PORT"), out var p) ? p : 3007;
var server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "seed.json"));
server.Start();
Console.WriteLine("Server listening on 127.0.0.1:" + port);
while (Console.ReadLine() != null) { }
server.Stop();
