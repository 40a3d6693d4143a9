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
        }
    }
}
