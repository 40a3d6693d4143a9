using System;
using DorviVel.Helpers;
using DorviVel.Helpers.DistanceCalculation;
using Xunit;

namespace DorviVel.Tests
{
    public class HelperTests
    {
        [Theory]
        [InlineData(0.2, "just now")]
        [InlineData(1.5, "a min ago")]
        [InlineData(25, "25 mins ago")]
        [InlineData(90, "an hr ago")]
        [InlineData(5 * 60, "5 hrs ago")]
        [InlineData(30 * 60, "yesterday")]
        [InlineData(3 * 1440, "3 days ago")]
        [InlineData(8 * 1440, " last wk")]
        [InlineData(22 * 1440, "3 wks ago")]
        [InlineData(40 * 1440, " last mnth")]
        [InlineData(400 * 1440, " lst year")]
        public void TimerMessageStepsWithElapsedTime(double minutesAgo, string expected)
        {
            Assert.Equal(expected, CustomMessages.GetTimerMessage(DateTime.UtcNow.AddMinutes(-minutesAgo)));
        }

        [Fact]
        public void TimerMessagePastAMonthOrAYearShowsTheDateThatManyDaysBack()
        {
            Assert.Equal(DateTime.Now.AddDays(-100).ToString("M"), CustomMessages.GetTimerMessage(DateTime.UtcNow.AddDays(-100.5)));
            Assert.Equal(DateTime.Now.AddDays(-800).ToString("d"), CustomMessages.GetTimerMessage(DateTime.UtcNow.AddDays(-800.5)));
        }

        [Fact]
        public void GreatCircleDistanceInEitherUnit()
        {
            // London to Paris
            Assert.InRange(GeoCodeCalc.CalcDistance(51.5074, -0.1278, 48.8566, 2.3522, GeoCodeCalcMeasurement.Kilometers), 343, 344.5);
            Assert.InRange(GeoCodeCalc.CalcDistance(51.5074, -0.1278, 48.8566, 2.3522, GeoCodeCalcMeasurement.Miles), 213, 214);
            Assert.Equal(0, GeoCodeCalc.CalcDistance(10, 20, 10, 20, GeoCodeCalcMeasurement.Miles));
        }
    }
}
