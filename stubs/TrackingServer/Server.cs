using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace TrackingServer
{
    public class Server
    {
        private readonly JsonArray _accounts =
            JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")))["accounts"].AsArray();

        public WebApplication App { get; private set; }
        public string Url { get; private set; }

        public static Server Start(int port)
        {
            var server = new Server();
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            var app = builder.Build();
            app.MapGet("/api/mobilesettings", (string email) => Json(server.Settings(email)));
            app.MapPost("/api/assets", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return Json(server.Assets(form["email"], form["password"]));
            });
            var hub = new Hub(server);
            // The app builds its hub connection on <server>/signalr, and the client adds its default "/signalr"
            app.Map("/signalr/signalr/{action}", (HttpContext context, string action) => hub.Handle(context, action));
            app.StartAsync().GetAwaiter().GetResult();
            server.App = app;
            server.Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return server;
        }

        private static IResult Json(JsonNode answer) => Results.Text(answer.ToJsonString(), "application/json");

        private JsonObject Account(string email) =>
            _accounts.Select(a => a.AsObject()).FirstOrDefault(a => string.Equals((string)a["email"], email, StringComparison.OrdinalIgnoreCase));

        // Unknown email: logo "401". Known: the logo as a PNG data URL and the colours as
        // name/value items, left out for an account whose settings are not set.
        public JsonObject Settings(string email)
        {
            var account = Account(email);
            if (account == null) return new JsonObject { ["logo"] = "401" };
            var answer = new JsonObject { ["logo"] = "data:image/png;base64," + (string)account["logo"] };
            if (account["settings"] is JsonObject settings)
                answer["setttings"] = new JsonArray(settings.Select(s => (JsonNode)new JsonObject { ["name"] = s.Key, ["value"] = s.Value.DeepClone() }).ToArray());
            return answer;
        }

        // Right email and password: the account's assets and clients; else assets is null.
        public JsonObject Assets(string email, string password)
        {
            var account = Account(email);
            lock (_accounts)
            {
                if (account == null || (string)account["password"] != password) return new JsonObject { ["assets"] = null, ["clients"] = null };
                return new JsonObject { ["assets"] = account["assets"].DeepClone(), ["clients"] = account["clients"].DeepClone() };
            }
        }

        // Keeps a hub update (a clsCommon) as its device's latest position, when its time is in
        // the server's own format.
        public void KeepPosition(JsonObject update)
        {
            if (!DateTime.TryParseExact((string)update["dGPSDateTime"], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)) return;
            lock (_accounts)
            {
                var asset = _accounts.SelectMany(a => a["assets"].AsArray()).FirstOrDefault(a => (string)a["vpkDeviceID"] == (string)update["Deviceid"]);
                if (asset == null) return;
                asset["vLatitude"] = update["Latitude"]?.ToString();
                asset["vLongitude"] = update["Longitude"]?.ToString();
                asset["vVehicleSpeed"] = Number(update["VehicleSpeed"]);
                asset["vHeading"] = Number(update["Heading"]);
                asset["vOdometer"] = Number(update["Odometer"]);
                asset["nAltitude"] = update["nAltitude"]?.ToString();
                asset["bIsIgnitionOn"] = (bool?)update["bIsIgnitionOn"] == true ? "True" : "False";
                asset["vTextMessage"] = update["TextMessage"]?.ToString();
                asset["vEventName"] = update["EventName"]?.ToString();
                asset["dGPSDateTime"] = update["dGPSDateTime"]?.ToString();
            }
        }

        private static string Number(JsonNode value) => value?.GetValue<double>().ToString(CultureInfo.InvariantCulture);
    }
}
