// The start program: stands in for the phone that runs DorviVel. It installs the platform
// stand-in, starts the app, prints each page that comes on screen, and reads commands from the
// console in place of touch.
using System;
using System.Threading;
using DorviVel;
using Host;
using Xamarin.Forms;

var phone = Phone.Start();
Screen screen = null;
Page shown = null;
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
    var answer = phone.Run(() => screen.Do(line));
    if (answer != null) Console.Write(answer.EndsWith("\n") ? answer : answer + "\n");
    Thread.Sleep(300);
    phone.Run(() => Print(false));
}
