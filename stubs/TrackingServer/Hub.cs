/*
 * Each negotiate makes an unbounded queue keyed by a new token; poll waits on that queue and
 * drains it, send parses the call and fills every queue, and abort drops the queue.
 */
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using Microsoft.AspNetCore.WebUtilities;

namespace TrackingServer
{
    // The SignalR 2 endpoint (under /signalr/signalr), long polling only (the other transports are refused so
    // the client falls back to it), with one hub, AssetsHub: "updatedClients" sent by any client
    // goes to every connected client, and the server keeps it as that device's latest position.
    public class Hub
    {
        private readonly ConcurrentDictionary<string, Channel<string>> _connections = new ConcurrentDictionary<string, Channel<string>>();
        private readonly Server _server;

        public Hub(Server server) => _server = server;

        public async Task Handle(HttpContext context, string action)
        {
            var query = context.Request.Query;
            string token = query["connectionToken"];
            var connection = token == null ? null : _connections.GetValueOrDefault(token);
            switch (action)
            {
                case "negotiate":
                    var id = Guid.NewGuid().ToString("N");
                    _connections[id] = Channel.CreateUnbounded<string>();
                    await Write(context, new JsonObject
                    {
                        ["Url"] = "/signalr", ["ConnectionToken"] = id, ["ConnectionId"] = id,
                        ["KeepAliveTimeout"] = 20.0, ["DisconnectTimeout"] = 30.0, ["ConnectionTimeout"] = 110.0,
                        ["TryWebSockets"] = false, ["ProtocolVersion"] = (string)query["clientProtocol"],
                        ["TransportConnectTimeout"] = 5.0, ["LongPollDelay"] = 0.0
                    });
                    break;
                case "ping":
                    await Write(context, new JsonObject { ["Response"] = "pong" });
                    break;
                case var _ when connection == null || (string)query["transport"] != "longPolling":
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    break;
                case "connect":
                    await Write(context, new JsonObject { ["C"] = token, ["S"] = 1, ["M"] = new JsonArray() });
                    break;
                case "start":
                    await Write(context, new JsonObject { ["Response"] = "started" });
                    break;
                case "reconnect":
                case "poll":
                    var messages = new JsonArray();
                    using (var wait = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted))
                    {
                        // A poll with nothing queued returns an empty M after 10 seconds here,
                        // unlike SignalR 2, which holds it up to the ConnectionTimeout it
                        // announces.
                        wait.CancelAfter(TimeSpan.FromSeconds(10));
                        try { await connection.Reader.WaitToReadAsync(wait.Token); }
                        catch (OperationCanceledException) { }
                    }
                    while (connection.Reader.TryRead(out var message)) messages.Add(JsonNode.Parse(message));
                    await Write(context, new JsonObject { ["C"] = token, ["M"] = messages });
                    break;
                case "send":
                    // The client posts the form without a Content-Type, so the body is read as it is
                    var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                    var invocation = JsonNode.Parse((string)QueryHelpers.ParseQuery(body)["data"]).AsObject();
                    var answer = new JsonObject { ["I"] = invocation["I"]?.ToString() };
                    if (string.Equals((string)invocation["M"], "updatedClients", StringComparison.OrdinalIgnoreCase))
                    {
                        var update = invocation["A"][0].AsObject();
                        _server.KeepPosition(update);
                        var message = new JsonObject { ["H"] = "AssetsHub", ["M"] = "updatedClients", ["A"] = new JsonArray(update.DeepClone()) }.ToJsonString();
                        foreach (var client in _connections.Values) client.Writer.TryWrite(message);
                    }
                    else answer["E"] = $"'{invocation["M"]}' is not a method of AssetsHub";
                    await Write(context, answer);
                    break;
                case "abort":
                    _connections.TryRemove(token, out _);
                    break;
                default:
                    context.Response.StatusCode = StatusCodes.Status404NotFound;
                    break;
            }
        }

        private static Task Write(HttpContext context, JsonNode answer)
        {
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(answer.ToJsonString());
        }
    }
}
