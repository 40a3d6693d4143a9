/*
 * Starts the app with no profile and checks that LoginOne asks for an email, then starts it with a
 * profile that has too few fields.
 */
using System;
using DorviVel.Views;
using Xunit;

namespace DorviVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWithoutProfileOpensLoginOneWhichAsksForTheEmail()
        {
            var screen = TestPhone.StartApp();
            TestPhone.WaitForPage<LoginOne>(screen);

            TestPhone.Do(screen, "tap BtnNext");

            TestPhone.WaitForPrinted("[toast] please enter your email");

            // A profile cut short says why no page opens
            TestPhone.StartApp("logo,fleet@example.com");
            // The expected text is built from the runtime's own exception message, so it matches
            // whatever language that runtime uses.
            TestPhone.WaitForPrinted("[toast] " + new IndexOutOfRangeException().Message);
        }
    }
}
