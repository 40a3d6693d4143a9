/*
 * Drives the signed-in app through the map page on the test phone: opening it from the menu or by
 * picking an asset, the labels and pin for the asset, and the Track and Recenter actions.
 * DORVIVEL_GPS supplies the phone's position. Each test starts with it set to a point north-west
 * of the first asset and clears it afterwards, and one test clears it to cover a phone with no
 * location. Every read of a page element goes through TestPhone.On, and waits poll until the app
 * reaches the expected state, because the app updates its pages on its own schedule.
 */
using System;
using System.Globalization;
using System.Linq;
using DorviVel.Helpers.DistanceCalculation;
using DorviVel.Views;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace DorviVel.Tests
{
    public class MapTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with the phone at this
        /// position. Dispose clears it so no other test class sees it.
        /// </summary>
        public MapTests() => Environment.SetEnvironmentVariable("DORVIVEL_GPS", "51.6,-0.2");

        public void Dispose() => Environment.SetEnvironmentVariable("DORVIVEL_GPS", null);

        /// <summary>
        /// Looks up a named label or the map on the screen and reads it through TestPhone.On, as
        /// every other element read here does.
        /// </summary>
        private static string Label(Host.Screen screen, string name) => TestPhone.On(() => screen.Find<Label>(name).Text);

        private static Map Map(Host.Screen screen) => TestPhone.On(() => screen.Find<Map>("MvPmap"));

        // Van 1, the account's first asset, is at 51.5074,-0.1278 heading 90; the phone at 51.6,-0.2
        private static void AssertTrackShowsPhoneAndAsset(Host.Screen screen)
        {
            // Track is tapped again on each poll until the centre leaves the asset's latitude,
            // because the first tap may land before the map is ready to move.
            TestPhone.WaitFor(() => { screen.Do("tap Track"); return Map(screen).VisibleRegion.Center.Latitude != 51.5074; });
            var region = Map(screen).VisibleRegion;
            // Track frames both points: the centre is their midpoint, (51.5074 + 51.6) / 2 =
            // 51.5537 and (−0.1278 − 0.2) / 2 = −0.1639. The radius equals the whole distance
            // between them in metres, so both points fall well inside the region.
            Assert.Equal((51.5537, -0.1639), (Math.Round(region.Center.Latitude, 4), Math.Round(region.Center.Longitude, 4)));
            Assert.Equal(GeoCodeCalc.CalcDistance(51.5074, -0.1278, 51.6, -0.2, GeoCodeCalcMeasurement.Kilometers) * 1000, region.Radius.Meters, 6);
        }

        [Fact]
        public void MenuSwapsTheDetailPage()
        {
            var screen = AssetsTests.SignIn();
            TestPhone.Do(screen, "menu MAP");
            TestPhone.WaitForPage<MapPage>(screen);
            TestPhone.Do(screen, "menu ASSETS");
            TestPhone.WaitForPage<AssetsViewPage>(screen);
            Assert.Contains("menu: ASSETS (assets.png) | MAP (map.png) | LOG OUT (logout.png)", TestPhone.On(() => screen.Describe()));
        }

        [Fact]
        public void AssetMapShowsThePickedAssetAndRecentersAndTracks()
        {
            var screen = AssetsTests.SignIn();
            var listPage = TestPhone.On(() => screen.Visible);
            TestPhone.Do(screen, "pick 1");
            TestPhone.WaitForPage<MapPage>(screen);

            Assert.Equal(new[] { "Van 1", "Sam Driver", "On the way to the depot", "50 mph", "115 ft", "7456 miles", "Moving" },
                new[] { "txtAssetName", "txtDriver", "txtLocation", "txtSpeed", "txtAltitude", "txtOdometer", "txtLastMessage" }.Select(n => Label(screen, n)));
            // The update time from the server is UTC and is shown in the phone's local time, with
            // the default ToString format.
            Assert.Equal(new DateTime(2026, 12, 14, 8, 30, 0).ToLocalTime().ToString(), Label(screen, "txtLastUpdate"));
            var pin = Assert.Single(Map(screen).Pins);
            // The arrow's rotation is the asset's heading, 90, and the pin sits at the asset's
            // position.
            Assert.Equal(("mobileAppArrowGreen.png", 90f, 51.5074), (pin.Icon.BundleName, pin.Rotation, pin.Position.Latitude));
            // An asset map first opens one mile, 1609.344 m, around the asset.
            Assert.Equal(1609.344, Map(screen).VisibleRegion.Radius.Meters, 3);

            AssertTrackShowsPhoneAndAsset(screen);
            // A second asset's map opened over this one, on a phone that writes decimals with a
            // comma, shows its own place; this map keeps its own asset when the user comes back
            TestPhone.On(() =>
            {
                var culture = CultureInfo.CurrentCulture;
                // The row is selected on the list page that is still on the stack below the map. A
                // comma-decimal culture is in force while the app handles the pick, and the
                // original culture is put back before leaving the UI thread.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                ((ListView)Host.Screen.Named(listPage).Single(n => n.Key == "lstDataList").Value).SelectedItem = AssetsTests.Rows(listPage)[1];
                CultureInfo.CurrentCulture = culture;
                return true;
            });
            TestPhone.WaitFor(() => Label(screen, "txtAssetName") == "Truck 2");
            // The second asset's pin has the correct latitude, so its coordinates were read with
            // decimal points despite the culture.
            Assert.Equal(48.8566, Assert.Single(Map(screen).Pins).Position.Latitude);
            TestPhone.Do(screen, "back");
            TestPhone.Do(screen, "tap Recenter");
            TestPhone.WaitForPrinted("[toast] Showing current asset Location");
            // After coming back, Recenter returns to the first asset, not the one most recently
            // opened, again with the one-mile radius.
            Assert.Equal((51.5074, 1609.344), (Map(screen).VisibleRegion.Center.Latitude, Map(screen).VisibleRegion.Radius.Meters));
            TestPhone.Do(screen, "tap MvPmap");
            TestPhone.WaitForPrinted("[toast] Showing your current location");
        }

        [Fact]
        public void MapFromTheMenuShowsTheFirstAssetAndTracks()
        {
            var screen = AssetsTests.SignIn();
            TestPhone.Do(screen, "menu MAP");
            TestPhone.WaitForPage<MapPage>(screen);

            Assert.Equal("Van 1", Label(screen, "txtAssetName"));
            Assert.Equal("mobileAppArrowGreen.png", Assert.Single(Map(screen).Pins).Icon.BundleName);
            AssertTrackShowsPhoneAndAsset(screen);
        }

        [Fact]
        public void MapsWithoutPositionOrAssetsSayWhy()
        {
            // With no phone position, opening a map alerts at once. Track then fails with a toast
            // and leaves the map centred on the picked asset.
            Environment.SetEnvironmentVariable("DORVIVEL_GPS", null);
            var screen = AssetsTests.SignIn();
            TestPhone.Do(screen, "pick 2");
            TestPhone.WaitForPage<MapPage>(screen);
            TestPhone.WaitForPrinted("[alert] Notification: Unable to get GPS Location,please enable location services");
            TestPhone.Do(screen, "tap Track");
            TestPhone.WaitForPrinted("[toast] Error in retrieving user location,Check device location");
            Assert.Equal(48.8566, Map(screen).VisibleRegion.Center.Latitude);

            // A stage-two profile for an account with no assets and no saved password, so the test
            // signs in by hand.
            screen = TestPhone.StartApp(TestPhone.FleetProfile("2").Replace("fleet@example.com,fleet123", "empty@example.com,"));
            TestPhone.WaitForPage<LoginPageTwo>(screen);
            TestPhone.Do(screen, "type txtPasswordEntry empty123");
            TestPhone.Do(screen, "tap btnLogin");
            TestPhone.WaitForPage<AssetsViewPage>(screen);
            // Waits until the last loading message has been followed by a hidden message, so the
            // asset load has finished before the map is opened from the menu.
            TestPhone.WaitFor(() => TestPhone.Printed.LastIndexOf("[loading hidden]") > TestPhone.Printed.LastIndexOf("[loading] "));
            TestPhone.Do(screen, "menu MAP");
            TestPhone.WaitForPrinted("[alert] No Assets: The user account contains empty assets");
            Assert.Empty(Map(screen).Pins);
        }
    }
}
