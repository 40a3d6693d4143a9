// The start program: stands in for the phone that runs DorviVel. It installs the platform
// stand-in, starts the app, prints each page that comes on screen, and reads commands from the
// console in place of touch. With the arguments "track NAME=VALUE ...", it stands in for a
// tracker instead: it sends one clsCommon update through the app's own hub client.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorviVel;
using DorviVel.AuthApi;
using DorviVel.Model;
using DorviVel.SignalRServices;
using Host;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

if (args.FirstOrDefault() == "track")
{
    var update = new JObject { ["dGPSDateTime"] = DateTime.UtcNow.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) };
    foreach (var pair in args.Skip(1).Select(a => a.Split('=', 2))) update[pair[0]] = pair[1];
    var tracker = await SignalRAssetClient.CreateAndStart(MonitorServices.ServerUrl + "/signalr");
    tracker.NotifyCurrentAssetsToAllClients(update.ToObject<clsCommon>());
    await Task.Delay(1000);
    Console.WriteLine($"sent {update.ToString(Newtonsoft.Json.Formatting.None)}");
    return;
}

var phone = Phone.Start();
Screen screen = null;
Page shown = null;
var prints = 0;
phone.Run(() =>
{
    screen = new Screen(new App());
    Console.WriteLine(Screen.Help);
    Print(false);
});

void Print(bool onlyWhenChanged)
{
    if (onlyWhenChanged && screen.Visible == shown) return;
    shown = screen.Visible;
    prints++;
    Console.Write(screen.Describe());
}

phone.StartTimer(TimeSpan.FromMilliseconds(250), () => { Print(true); return true; });

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length == 0) continue;
    Console.WriteLine($"> {line.Trim()}");
    if (line.StartsWith("wait"))
    {
        Thread.Sleep(TimeSpan.FromSeconds(double.TryParse(line.Substring(4), out var seconds) ? seconds : 1));
        continue;
    }
    var printed = prints;
    var answer = phone.Run(() => screen.Do(line));
    if (answer != null) Console.WriteLine(answer);
    Thread.Sleep(300);
    phone.Run(() => Print(printed != prints));
}
