// Replacement of the maker's tracking server, which is not to be had here: the settings and
// assets API that the app's MonitorServices calls, with the accounts in accounts.json beside it,
// and the SignalR 2 hub at /signalr that carries the live positions.
// Usage: TrackingServer PORT (0 takes a free port); it listens on 127.0.0.1 only.
using TrackingServer;

var server = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
Console.WriteLine($"tracking server listening on {server.Url}");
await server.App.WaitForShutdownAsync();
