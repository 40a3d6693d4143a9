/*
 * Runs the app through sign-in on the test phone against the test server: the email page, the
 * password page in the account's colours, the asset list, and log out. Each step also checks the
 * saved profile, which moves through stages one to three as sign-in progresses and back to two on
 * log out. Errors must show a toast, keep the current page and leave the profile as it was. A
 * server that never answers must not block the tap. Two shared helpers carry these checks: one for
 * the account's colours, one for the unanswered-server case.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DorviVel.Model;
using DorviVel.Views;
using Xamarin.Forms;
using Xunit;

namespace DorviVel.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Checks the account's page, button and link colours and the prefilled email that
        /// LoginPageTwo takes from the account settings.
        /// </summary>
        private static void AssertFleetColours(Host.Screen screen)
        {
            TestPhone.On(() =>
            {
                Assert.Equal(Color.FromHex("#000E14"), screen.Visible.BackgroundColor);
                Assert.Equal(Color.FromHex("#8BA643"), screen.Find<Button>("btnLogin").BackgroundColor);
                Assert.Equal(Color.FromHex("#00004C"), screen.Find<Label>("LblForgotPassword").TextColor);
                Assert.Equal("fleet@example.com", screen.Find<Entry>("txtEmailEntry").Text);
                return true;
            });
        }

        // With a server that takes the request and never answers, the tap returns at once and
        // the page stays live behind its loading dialog
        private static void AssertTapReturnsWhileTheServerIsSilent(Host.Screen screen, string button)
        {
            // Port 0 lets the system choose a free port. The listener accepts connections but
            // never reads or replies, so any request to it waits with no answer.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            Environment.SetEnvironmentVariable("DORVIVEL_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
            try
            {
                // The tap runs on another thread and must finish within five seconds, even though
                // its request never completes.
                Assert.True(Task.Run(() => TestPhone.Do(screen, "tap " + button)).Wait(5000));
            }
            finally
            {
                // The real test server is put back before the listener stops, so the steps that
                // follow reach a working server.
                Environment.SetEnvironmentVariable("DORVIVEL_SERVER_URL", TestPhone.Server.Url);
                silent.Stop();
            }
        }

        [Fact]
        public void AccountSettingsOpenLoginPageTwoInTheAccountColoursAndSaveStageOne()
        {
            var screen = TestPhone.StartApp();
            TestPhone.WaitForPage<LoginOne>(screen);
            TestPhone.Do(screen, "type txtEmail fleet@example.com");
            TestPhone.Do(screen, "tap BtnNext");

            TestPhone.WaitForPage<LoginPageTwo>(screen);
            AssertFleetColours(screen);
            // Stage one is saved with the password left out, since none has been entered yet.
            Assert.Equal(TestPhone.FleetProfile("1").Replace("fleet123", ""), TestPhone.Profile);
        }

        [Fact]
        public void SignInOpensTheAssetsAndSavesStageThreeWithTheLinkColour()
        {
            var screen = TestPhone.StartApp(TestPhone.FleetProfile("2"));
            TestPhone.WaitForPage<LoginPageTwo>(screen);
            AssertFleetColours(screen);
            TestPhone.Do(screen, "type txtPasswordEntry fleet123");
            TestPhone.Do(screen, "tap btnLogin");

            TestPhone.WaitForPage<AssetsViewPage>(screen);
            Assert.IsType<MainPage>(TestPhone.On(() => screen.Menu));
            TestPhone.WaitFor(() => screen.Find<ListView>("lstDataList").ItemsSource.Cast<Asset>().Count() == 3);
            // After sign-in the saved profile reaches stage three, which includes the password and
            // link colour.
            Assert.Equal(TestPhone.FleetProfile("3"), TestPhone.Profile);
        }

        [Fact]
        public void StartWithStageThreeSignsInWithTheSavedAccount()
        {
            var screen = TestPhone.StartApp(TestPhone.FleetProfile("3"));

            TestPhone.WaitForPage<AssetsViewPage>(screen);
            TestPhone.WaitFor(() => screen.Find<ListView>("lstDataList").ItemsSource.Cast<Asset>().Count() == 3);
        }

        [Fact]
        public void LogOutSavesStageTwoAndReturnsToLoginPageTwo()
        {
            var screen = TestPhone.StartApp(TestPhone.FleetProfile("3"));
            TestPhone.WaitForPage<AssetsViewPage>(screen);
            TestPhone.Do(screen, "menu LOG OUT");

            // Gives log out up to 15, a longer wait than the default, before LoginPageTwo must
            // appear.
            TestPhone.WaitForPage<LoginPageTwo>(screen, 15);
            AssertFleetColours(screen);
            Assert.Equal(TestPhone.FleetProfile("2"), TestPhone.Profile);
        }

        [Fact]
        public void SignInErrorsAreToastedAndKeepThePage()
        {
            var screen = TestPhone.StartApp();
            TestPhone.WaitForPage<LoginOne>(screen);
            TestPhone.Do(screen, "type txtEmail nobody@example.com");
            TestPhone.Do(screen, "tap BtnNext");
            TestPhone.WaitForPrinted("[toast] Invalid user account!");
            TestPhone.Do(screen, "type txtEmail nosettings@example.com");
            TestPhone.Do(screen, "tap BtnNext");
            TestPhone.WaitForPrinted("[toast] account settings for this user is not set");
            AssertTapReturnsWhileTheServerIsSilent(screen, "BtnNext");
            // After the failed attempts and the unanswered request, LoginOne is still showing and
            // no profile has been saved.
            Assert.IsType<LoginOne>(TestPhone.On(() => screen.Visible));
            Assert.Null(TestPhone.Profile);

            screen = TestPhone.StartApp(TestPhone.FleetProfile("2"));
            TestPhone.WaitForPage<LoginPageTwo>(screen);
            TestPhone.Do(screen, "tap btnLogin");
            TestPhone.WaitForPrinted("[toast] User Name or Password missing");
            TestPhone.Do(screen, "type txtPasswordEntry wrong");
            TestPhone.Do(screen, "tap btnLogin");
            TestPhone.WaitForPrinted("[toast] Invalid  login details!");
            AssertTapReturnsWhileTheServerIsSilent(screen, "btnLogin");
            Assert.IsType<LoginPageTwo>(TestPhone.On(() => screen.Visible));
            // Failed sign-ins on the password page leave the stage-two profile unchanged.
            Assert.Equal(TestPhone.FleetProfile("2"), TestPhone.Profile);

            // A stage-three start for an account with no assets stops on WelcomePage with a toast,
            // instead of opening the asset list.
            screen = TestPhone.StartApp(TestPhone.FleetProfile("3").Replace("fleet@example.com,fleet123", "empty@example.com,empty123"));
            TestPhone.WaitForPrinted("[toast] account has no assets configured");
            Assert.IsType<WelcomePage>(TestPhone.On(() => screen.Visible));
        }
    }
}
