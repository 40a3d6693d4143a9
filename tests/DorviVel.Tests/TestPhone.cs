using System;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorviVel.Tests
{
    // Starts the tracking server replacement on a free loopback port and the app on the phone
    // stand-in with its own profile folder, and watches what the phone prints: toasts, loading
    // dialogs and alerts.
    public static class TestPhone
    {
        private static readonly StringWriter Output = new StringWriter();
        public static readonly Phone Phone = Phone.Start();
        public static TrackingServer.Server Server = TrackingServer.Server.Start(0);

        static TestPhone()
        {
            Environment.SetEnvironmentVariable("DORVIVEL_SERVER_URL", Server.Url);
            Console.SetOut(TextWriter.Synchronized(Output));
        }

        public const string Logo = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        // The profile the app saves for the account with three assets, at the given stage
        public static string FleetProfile(string stage) =>
            $"{Logo},fleet@example.com,fleet123,#000E14,#ffffff,#8BA643,#00004C,#3d3d3d,#f0f0f0,{stage}";

        public static string Printed
        {
            get { lock (Output) return Output.ToString(); }
        }

        public static Screen StartApp(string profile = null)
        {
            var folder = Directory.CreateTempSubdirectory("dorvivel").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            if (profile != null)
            {
                Directory.CreateDirectory(Path.Combine(folder, "DorviVel"));
                File.WriteAllText(ProfilePath, profile);
            }
            lock (Output) Output.GetStringBuilder().Clear();
            return Phone.Run(() => new Screen(new App()));
        }

        public static string ProfilePath =>
            Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "DorviVel", "profile.txt");

        public static string Profile => File.Exists(ProfilePath) ? File.ReadAllText(ProfilePath) : null;

        public static T On<T>(Func<T> work) => Phone.Run(work);

        public static void Do(Screen screen, string command) => Phone.Run(() => screen.Do(command));

        // Waits up to the given seconds for a condition checked on the main loop.
        public static void WaitFor(Func<bool> condition, double seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Phone.Run(condition))
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("still waiting; printed:\n" + Printed);
                Thread.Sleep(50);
            }
        }

        public static void WaitForPrinted(string text, double seconds = 10) => WaitFor(() => Printed.Contains(text), seconds);

        public static T WaitForPage<T>(Screen screen, double seconds = 10) where T : Page
        {
            WaitFor(() => screen.Visible is T, seconds);
            return (T)On(() => screen.Visible);
        }
    }
}
