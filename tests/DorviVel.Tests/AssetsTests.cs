/*
 * Drives the app end to end through TestPhone against the local tracking server. SignIn starts it
 * with fleet profile "3" and waits for the assets page. Rows reads the lstDataList items on the
 * main loop. Send pushes one clsCommon over a fresh hub connection, and the server relays it to
 * all clients, the app included. Tests that change truck 2 send Truck2AtRest afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using DorviVel.AuthApi;
using DorviVel.CommonServices;
using DorviVel.Helpers;
using DorviVel.Model;
using DorviVel.SignalRServices;
using DorviVel.Views;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace DorviVel.Tests
{
    public class AssetsTests
    {
        public static Host.Screen SignIn()
        {
            var screen = TestPhone.StartApp(TestPhone.FleetProfile("3"));
            TestPhone.WaitForPage<AssetsViewPage>(screen);
            TestPhone.WaitFor(() => Rows(screen).Length == 3);
            return screen;
        }

        public static Asset[] Rows(Host.Screen screen) => Rows(TestPhone.On(() => screen.Visible));

        /// <summary>
        /// With no lstDataList or no ItemsSource yet, this gives an empty array, so Length checks
        /// in WaitFor need no null test.
        /// </summary>
        public static Asset[] Rows(Page page) =>
            TestPhone.On(() => (Host.Screen.Named(page).FirstOrDefault(n => n.Key == "lstDataList").Value as ListView)?.ItemsSource?.Cast<Asset>().ToArray() ?? new Asset[0]);

        /// <summary>
        /// This is the exact day-first pattern that KeepPosition accepts, so the server keeps an
        /// update stamped Now.
        /// </summary>
        private static string Now => DateTime.UtcNow.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

        // Truck 2 as the server's data file has it
        private static clsCommon Truck2AtRest => new clsCommon
        {
            Deviceid = "358000000000002", Latitude = "48.8566", Longitude = "2.3522", VehicleSpeed = 0, Heading = 180,
            Odometer = 56000, nAltitude = "120", bIsIgnitionOn = true, EventName = "Idle", TextMessage = "Loading",
            dGPSDateTime = "13/12/2026 17:05:00"
        };

        private static void Send(clsCommon update)
        {
            var tracker = SignalRAssetClient.CreateAndStart(MonitorServices.ServerUrl + "/signalr").Result;
            tracker.NotifyCurrentAssetsToAllClients(update);
        }

        [Fact]
        public void AssetsListShowsEachAssetInItsUnitsWithTheHubState()
        {
            var screen = SignIn();
            var rows = Rows(screen);

            // The first asset reports in mph, miles and feet, the other two in Kmh, km and metres,
            // so units come per asset.
            Assert.Equal(new[] { "mobileAppArrowGreen", "mobileAppArrowOrange", "mobileAppArrowgray" }, rows.Select(r => r.AssetImage));
            Assert.Equal(new[] { "50 mph", "0 Kmh", "0 Kmh" }, rows.Select(r => r.vVehicleSpeed));
            Assert.Equal(new[] { "7456 miles", "56000 km", "800 km" }, rows.Select(r => r.vOdometer));
            Assert.Equal(new[] { "115 ft", "120 m", "2 m" }, rows.Select(r => r.nAltitude));
            // Computed with the same helper because the wording for that fixed time depends on
            // when the test runs.
            Assert.Equal(CustomMessages.GetTimerMessage(new DateTime(2026, 11, 20, 9, 15, 0)), rows[2].dGPSDateTime);
            Assert.Contains("Van 1 | Sam Driver | 50 mph | " + rows[0].dGPSDateTime + " | On the way to the depot", TestPhone.On(() => screen.Describe()));
            TestPhone.WaitFor(() => screen.Find<Label>("TxtConnection").Text == "Connected");
        }

        [Fact]
        public void HubUpdateChangesItsRowAndOpenMapAndIsKeptByTheServer()
        {
            var screen = SignIn();
            TestPhone.WaitFor(() => screen.Find<Label>("TxtConnection").Text == "Connected");
            // Kept before navigating so its rows can still be read once the map page covers it.
            var listPage = TestPhone.On(() => screen.Visible);
            TestPhone.Do(screen, "pick 2");
            TestPhone.WaitForPage<MapPage>(screen);
            var update = Truck2AtRest;
            update.Latitude = "48.9";
            update.VehicleSpeed = 42;
            update.Heading = 270;
            update.TextMessage = "Leaving";
            update.dGPSDateTime = Now;
            var changedOffTheMainThread = false;
            // Attached on the main loop; the flag turns true if any change to row 2 is raised from
            // another thread, which the test forbids.
            TestPhone.Phone.Run(() => { Rows(listPage)[1].PropertyChanged += (sender, e) => changedOffTheMainThread |= TestPhone.Phone.IsInvokeRequired; });
            try
            {
                Send(update);

                // The open map page's speed label shows that the update arrived; 42 in the asset's
                // km units reads "42 Kmh".
                TestPhone.WaitFor(() => screen.Find<Label>("txtSpeed").Text == "42 Kmh");
                Assert.False(changedOffTheMainThread);
                var rows = Rows(listPage);
                // The fresh time reads "just now" and the arrow turns from orange to green.
                Assert.Equal(new[] { "mobileAppArrowGreen", "just now", "Leaving", "48.9" }, new[] { rows[1].AssetImage, rows[1].dGPSDateTime, rows[1].vTextMessage, rows[1].vLatitude });
                Assert.Equal("50 mph", rows[0].vVehicleSpeed);
                Assert.Equal("Leaving", TestPhone.On(() => screen.Find<Label>("txtLocation").Text));
                var pin = TestPhone.On(() => screen.Find<Map>("MvPmap").Pins.Single());
                // The pin moves to 48.9 and takes heading 270 as its rotation.
                Assert.Equal((48.9, 270f), (pin.Position.Latitude, pin.Rotation));
                // Read from the server, which kept the update because Now matches its time format.
                Assert.Equal("48.9", AssetServices.GetAssets("fleet@example.com", "fleet123")[1].vLatitude);
            }
            finally
            {
                // Runs even when an assertion fails, putting truck 2 back to the data file's
                // values for the other tests.
                Send(Truck2AtRest);
            }
        }

        [Fact]
        public void UpdatesForUnknownDevicesOrWithUnreadableTimesLeaveTheRowsTimeAndPlace()
        {
            var screen = SignIn();
            TestPhone.WaitFor(() => screen.Find<Label>("TxtConnection").Text == "Connected");
            var before = Rows(screen).Select(r => (r.dGPSDateTime, r.vLatitude)).ToArray();
            var unknown = Truck2AtRest;
            // No asset has device 999, so neither the app's rows nor the server change.
            unknown.Deviceid = "999";
            unknown.dGPSDateTime = Now;
            var unreadable = Truck2AtRest;
            unreadable.Latitude = "10";
            unreadable.dGPSDateTime = "yesterday noon";
            unreadable.TextMessage = "Unreadable time";

            Send(unknown);
            Send(unreadable);
            // The row takes the fields before the time, then the update stops at the time
            TestPhone.WaitFor(() => Rows(screen)[1].vTextMessage == "Unreadable time");
            System.Threading.Thread.Sleep(500);

            Assert.Equal(before, Rows(screen).Select(r => (r.dGPSDateTime, r.vLatitude)));
            // The server ignored both updates: the time fails KeepPosition's exact parse, and 999
            // matches no asset.
            Assert.Equal("48.8566", AssetServices.GetAssets("fleet@example.com", "fleet123")[1].vLatitude);
        }

        [Fact]
        public void HubClientComesBackAfterTheServerWasDown()
        {
            var screen = SignIn();
            TestPhone.WaitFor(() => screen.Find<Label>("TxtConnection").Text == "Connected");
            // Kept so the restarted server listens where the app's hub client already points.
            var port = new Uri(TestPhone.Server.Url).Port;
            TestPhone.Server.App.StopAsync().Wait();
            TestPhone.WaitFor(() => screen.Find<Label>("TxtConnection").Text == "Disconnected", 90);

            // A new Server rereads accounts.json, so changes kept by the old one are gone.
            TestPhone.Server = TrackingServer.Server.Start(port);
            TestPhone.WaitFor(() => screen.Find<Label>("TxtConnection").Text == "Connected", 30);
            var update = Truck2AtRest;
            update.TextMessage = "Back online";
            Send(update);
            TestPhone.WaitFor(() => Rows(screen)[1].vTextMessage == "Back online");
        }
    }
}
