/*
 * Runs each static helper on fixed inputs and compares exact strings or numbers. The helpers cover
 * relative time messages, great-circle distance, the arrow icon for an asset, unit conversions,
 * calendar date spans and date parsing. Any change to a helper's wording, rounding or thresholds
 * shows up here. The conversion test switches CurrentCulture and restores it in a finally block,
 * so later tests run under the machine's own culture.
 */
using System;
using System.Globalization;
using DorviVel.CommonServices;
using DorviVel.Helpers;
using DorviVel.Helpers.DistanceCalculation;
using Xunit;

namespace DorviVel.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Each row moves the timestamp back from UTC now by the given number of minutes, and the
        /// text must match exactly, leading spaces included. So 30 hours lands in the yesterday
        /// step, and 22 days, a little over three weeks, reads as 3 wks.
        /// </summary>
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
            // The expected date counts whole days back from local now. The extra half day keeps
            // the elapsed time clear of a whole-day boundary, so 100 days formats month and day,
            // and 800 days formats the short date.
            Assert.Equal(DateTime.Now.AddDays(-100).ToString("M"), CustomMessages.GetTimerMessage(DateTime.UtcNow.AddDays(-100.5)));
            Assert.Equal(DateTime.Now.AddDays(-800).ToString("d"), CustomMessages.GetTimerMessage(DateTime.UtcNow.AddDays(-800.5)));
        }

        [Fact]
        public void GreatCircleDistanceInEitherUnit()
        {
            // London to Paris
            Assert.InRange(GeoCodeCalc.CalcDistance(51.5074, -0.1278, 48.8566, 2.3522, GeoCodeCalcMeasurement.Kilometers), 343, 344.5);
            // About 343.5 km is about 213.4 miles, so the unit only scales the result. Two
            // identical points must give exactly zero.
            Assert.InRange(GeoCodeCalc.CalcDistance(51.5074, -0.1278, 48.8566, 2.3522, GeoCodeCalcMeasurement.Miles), 213, 214);
            Assert.Equal(0, GeoCodeCalc.CalcDistance(10, 20, 10, 20, GeoCodeCalcMeasurement.Miles));
        }
    
        /// <summary>
        /// Movement is checked before ignition: 12.5 is green even with ignition off, 0.9 with
        /// ignition on counts as stopped and gives orange, an empty ignition at zero gives gray,
        /// and a speed that does not parse gives no icon.
        /// </summary>
        [Theory]
        [InlineData("False", "12.5", "mobileAppArrowGreen")]
        [InlineData("True", "0.9", "mobileAppArrowOrange")]
        [InlineData("", "0", "mobileAppArrowgray")]
        [InlineData("True", "fast", "")]
        public void IconFollowsMovementThenIgnition(string ignition, string speed, string icon)
        {
            Assert.Equal(icon, MonitorAssetsClass.GetImageIcon(ignition, speed));
        }

        [Fact]
        public void ConversionsKeepOtherUnitsAndEmptyAltitude()
        {
            // The speed is read as km/h: 100 × 0.621371 ≈ 62.1, rounded to 62 mph. Any other unit
            // keeps the number, rounded as 99.6 to 100, and is labelled Kmh. Distances not in
            // miles pass through, and an empty altitude stays empty.
            Assert.Equal("62 mph", MonitorAssetsClass.ConvertSpeedToMilesPerHour("mph", "100"));
            Assert.Equal("100 Kmh", MonitorAssetsClass.ConvertSpeedToMilesPerHour("knots", "99.6"));
            Assert.Equal("12.5 km", MonitorAssetsClass.ConvertDistanceToMiles("km", "12.5"));
            Assert.Equal("", MonitorAssetsClass.ConvertMetresToFeet("miles", ""));

            // The server's decimal points on a phone that writes decimals with a comma
            var culture = CultureInfo.CurrentCulture;
            // Under a comma-decimal culture the server's dots must still parse as decimals. For
            // example 80.5 km/h × 0.621371 ≈ 50.02, giving 50, where reading the dot as a group
            // separator would give 500. Likewise 12000.5 km gives 7457 miles and 35.5 m × 3.28084
            // ≈ 116.5, giving 116 ft.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { "50 mph", "81 Kmh", "7457 miles", "116 ft" }, new[]
                {
                    MonitorAssetsClass.ConvertSpeedToMilesPerHour("mph", "80.5"), MonitorAssetsClass.ConvertSpeedToMilesPerHour("Kmh", "80.6"),
                    MonitorAssetsClass.ConvertDistanceToMiles("miles", "12000.5"), MonitorAssetsClass.ConvertMetresToFeet("miles", "35.5")
                });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DateSpanCountsCalendarStepsInEitherOrder()
        {
            // Going from the last day of one month to the same day two months on counts as two
            // calendar months and zero days, even though the month between is shorter. The 1.5
            // hour time gap shows up as 1 hour 30 minutes.
            var span = DateTimeSpan.CompareDates(new DateTime(2026, 3, 31, 10, 0, 0), new DateTime(2026, 1, 31, 8, 30, 0));
            Assert.Equal((0, 2, 0, 1, 30), (span.Years, span.Months, span.Days, span.Hours, span.Minutes));
        }

        [Fact]
        public void DatesParseDayFirstUnlessAMeridiemIsGiven()
        {
            // Without AM or PM the first field is the day, so 03/04 is the third of April. With AM
            // it is the month, giving the fourth of March. An ISO-style string matches neither
            // pattern and throws.
            Assert.Equal(new DateTime(2026, 4, 3, 10, 0, 0), DateHelper.ParseDate("03/04/2026 10:00:00"));
            Assert.Equal(new DateTime(2026, 3, 4, 10, 0, 0), DateHelper.ParseDate("03/04/2026 10:00:00 AM"));
            Assert.Throws<FormatException>(() => DateHelper.ParseDate("2026-04-03"));
        }
    }
}
