// Stand-in for the game's server: the console program that runs GameServer.
using System;
using System.IO;
using System.Threading;
using GameServerStandIn;

int port = int.TryParse(Environment.GetEnvironmentVariable("SERVER_PORT"), out var p) ? p : 3007;
var server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "seed.json"));
server.Start();
Console.WriteLine("Server listening on 127.0.0.1:" + port);
var done = new ManualResetEventSlim();
Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
done.Wait();
server.Stop();
