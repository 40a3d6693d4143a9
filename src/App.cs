/*
 * Sets up the app root as a navigation stack that starts at WelcomePage with a transparent bar, so
 * later pushed pages get back navigation; the lifecycle hooks do nothing.
 */
using Xamarin.Forms;
using DorviVel.Views;
using DorviVel.Helpers;

namespace DorviVel
{
    public class App : Application
    {
        public App()
        {
            MainPage =
                new NavigationPage(new WelcomePage())
                {
                    BarBackgroundColor = Color.Transparent
                };
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
