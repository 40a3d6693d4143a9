/*
 * Turns asset readings held as strings into display text. This covers relative-time labels from
 * MonitorTimer buckets, elapsed-time strings, speed, distance and altitude in the chosen unit
 * system, and an arrow image name chosen from ignition state and speed. The helpers that parse
 * numbers use the invariant culture, so those inputs need a period decimal separator. DateTimeSpan
 * supplies the calendar-aware year/month/day breakdown that GetDateDiff formats.
 */
using System;
using System.Globalization;

namespace DorviVel.Helpers
{
    public class MonitorAssetsClass
    {
        /// <summary>
        /// Image names returned by GetImageIcon for moving, idling and switched-off assets.
        /// </summary>
        private const string AssetImageIgnitionOnMoving = "mobileAppArrowGreen";
        private const string AssetImageIgnitionOnNotMoving = "mobileAppArrowOrange";
        private const string AssetImageIgnitionOff = "mobileAppArrowgray";

        /// <summary>
        /// Multiplier used for both speed and distance; for example, 100 km becomes 62.1371 miles.
        /// </summary>
        private const double KilometresToMiles = 0.621371;
        /// <summary>
        /// Only the MoreThan* buckets use totalTime. For example, MoreThanAMinute with 5 gives "5
        /// mins ago". OneWeek, OneMonth and OneYear return text with a leading space.
        /// </summary>
        public string GetMonitorTimerMessage(MonitorTimer timer, int totalTime)
        {
            string timerString;

            switch (timer)
            {
                case MonitorTimer.JustNow:
                    timerString = "just now";
                    break;
                case MonitorTimer.OneMinute:
                    timerString = "a min ago";
                    break;
                case MonitorTimer.MoreThanAMinute:
                    timerString = totalTime + " mins ago";
                    break;
                case MonitorTimer.AnHour:
                    timerString = "an hr ago";
                    break;
                case MonitorTimer.MoreThanAnHour:
                    timerString = totalTime + " hrs ago";
                    break;
                case MonitorTimer.OneDay:
                    timerString = "yesterday";
                    break;
                case MonitorTimer.MoreThanADay:
                    timerString = totalTime + " days ago";
                    break;
                case MonitorTimer.OneWeek:
                    timerString = " last wk";
                    break;
                case MonitorTimer.MoreThanAWeek:
                    timerString = totalTime + " wks ago";
                    break;
                case MonitorTimer.OneMonth:
                    timerString = " last mnth";
                    break;
                case MonitorTimer.MoreThanAMonth:
                    // Here totalTime is taken as days back from the local clock. The result is
                    // printed with the culture's month-day pattern "M" and has no year.
                    var dt = DateTime.Now;
                    dt = dt.AddDays(-(totalTime));
                    timerString = dt.ToString("M");
                    break;
                case MonitorTimer.OneYear:
                    timerString = " lst year";
                    break;
                case MonitorTimer.MoreThanAYear:
                    var dtYear = DateTime.Now;
                    // Same day-count reading as above, but printed with the culture's short date
                    // pattern "d", which includes the year.
                    dtYear = dtYear.AddDays(-totalTime);
                    timerString = dtYear.ToString("d");
                    break;
                // Reached only for values cast into the enum outside its declared members.
                default:
                    timerString = "unknown";
                    break;
            }

            return timerString;
        }


        /// <summary>
        /// Subtracts the given time from local now and prints the whole days, hours, minutes and
        /// seconds. For example, an elapsed 1 d 2 h 3 m 4 s gives "1 , 2, 3, 4". A future time
        /// yields negative parts.
        /// </summary>
        public string GetDateTimeDiff(DateTime oldDateTime)
        {
         
            var diffDateTime = DateTime.Now - oldDateTime;
            return string.Format($"{diffDateTime.Days} , {diffDateTime.Hours}, {diffDateTime.Minutes}, {diffDateTime.Seconds}");
        }

        /// <summary>
        /// CompareDates orders its arguments itself, so past and future dates both give
        /// non-negative parts. DateTime subtraction ignores Kind, so enteredDate is measured
        /// against the UTC clock as given.
        /// </summary>
        public static string GetDateDiff(DateTime enteredDate)
        {
            var diffDateTime = DateTimeSpan.CompareDates(enteredDate, DateTime.UtcNow);
            return
                string.Format(
                    $"{diffDateTime.Years} , {diffDateTime.Months}, {diffDateTime.Days}, {diffDateTime.Hours},{diffDateTime.Minutes},{diffDateTime.Seconds}");
        }

        /// <summary>
        /// Returns the unit unchanged.
        /// </summary>
        public static string GetUnitMeasurement(string unit)
        {
            return unit;
        }

        /// <summary>
        /// Only the exact text "mph" triggers conversion. For example, "100" gives 62.1371, which
        /// rounds to "62 mph". Any other unit keeps km and always appends "Kmh". Math.Round rounds
        /// halves to even, so 2.5 becomes 2. Non-numeric text throws a FormatException.
        /// </summary>
        public static string ConvertSpeedToMilesPerHour(string speedUnit, string speedInKm)
        {
            var unitSpeed = "";
            if (speedUnit == "mph")
            {
                var speed = Convert.ToDouble(speedInKm, CultureInfo.InvariantCulture);
                unitSpeed = (Math.Round(KilometresToMiles*speed, 0)) + " " + speedUnit;
            }
            else
            {
                unitSpeed = (Math.Round(Convert.ToDouble(speedInKm, CultureInfo.InvariantCulture), 0)) + " " + "Kmh";
            }

            return unitSpeed;
        }

        public static string ConvertDistanceToMiles(string distanceUnit, string distanceInKm)
        {
            string distance;
            if (distanceUnit == "miles")
            {
                // Converts and rounds to a whole number. For example, "10" gives 6.21371, so the
                // result is "6 miles".
                distance = Math.Round(Convert.ToDouble(distanceInKm, CultureInfo.InvariantCulture)*KilometresToMiles) + " " + distanceUnit;
            }
            else
            {
                // Passes the text through unparsed and unrounded.
                distance = distanceInKm + " " + distanceUnit;
            }

            return distance;
        }

        /// <summary>
        /// Altitude follows the distance setting: "miles" selects feet, and any other value keeps
        /// metres. For example, "100" m gives 328.08, which rounds to "328 ft".
        /// </summary>
        public static string ConvertMetresToFeet(string distanceUnit, string altitudeInMetres)
        {
            var distance = "";
            if (distanceUnit == "miles")
            {
                // With empty input the imperial branch returns an empty string, while the metric
                // branch returns " m".
                if (altitudeInMetres != "")
                {
                    var altitude = Convert.ToDouble(altitudeInMetres, CultureInfo.InvariantCulture);
                    distance = (Math.Round(3.280839895*altitude)) + " ft";
                }
            }
            else
            {
                distance = altitudeInMetres + " m";
            }

            return distance;
        }

        public static string GetUnitMeasurementAltitude(string unit)
        {
            return unit;
        }

        public static string GetImageIcon(string ignition, string vehicleSpeed)
        {
            var fileString = string.Empty;


            try
            {
                // The cast truncates toward zero, so "0.9" counts as stopped. A null or
                // non-numeric speed throws, the catch below absorbs it, and the result is an empty
                // string.
                var speed = (int) double.Parse(vehicleSpeed, CultureInfo.InvariantCulture);

                // Only "" and the exact text "False" count as off; any other text, "false"
                // included, counts as on.
                if (ignition == "" || ignition == "False")
                {
                    ignition = "False";
                }
                else
                {
                    ignition = "True";
                }

                // A positive speed gives the moving icon whatever the ignition value. A negative
                // speed matches no branch and leaves the result empty.
                if (speed > 0)
                {
                    fileString = AssetImageIgnitionOnMoving;
                }
                else if (speed == 0 && (ignition == "True"))
                {
                    fileString = AssetImageIgnitionOnNotMoving;
                }
                else if (ignition == "False" && speed == 0)
                {
                    fileString = AssetImageIgnitionOff;
                }
            }

            catch (Exception)
            {
            }
            return fileString;
        }

      
      
    }

    /// <summary>
    /// Gets the number of Elapsed Minutes, Hours, Days for a given date.
    /// </summary>
    public struct DateTimeSpan
    {
        /// <summary>
        /// Steps of the loop in CompareDates, run in declared order.
        /// </summary>
        private enum Phase
        {
            Years,
            Months,
            Days,
            Done
        }

        /// <summary>
        /// The call to this() zero-fills the struct so that its auto-properties can be assigned in
        /// the body.
        /// </summary>
        private DateTimeSpan(
            int years,
            int months,
            int days,
            int hours,
            int minutes,
            int seconds,
            int milliseconds)
            : this()
        {
            Years = years;
            Months = months;
            Days = days;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            Milliseconds = milliseconds;
        }

        public int Years { get; set; }
        public int Months { get; set; }
        public int Days { get; set; }
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public int Seconds { get; set; }
        private int Milliseconds { get; set; }

        /// <summary>
        /// Counts whole years, then whole months, then whole days, each time by adding one more
        /// unit until it would pass date2. The time left over, which is under a day, fills the
        /// hours, minutes and seconds. For example, 10:00 on the 15th to 09:00 on the 17th two
        /// months later gives 0 years, 2 months, 1 day and 23 hours.
        /// </summary>
        public static DateTimeSpan CompareDates(DateTime date1, DateTime date2)
        {
            if (date2 < date1)
            {
                var sub = date1;
                date1 = date2;
                date2 = sub;
            }

            DateTime current = date1;
            int years = 0;
            int months = 0;
            int days = 0;

            Phase phase = Phase.Years;
            var span = new DateTimeSpan();
            // Start day-of-month, kept so that it can be restored after AddYears or AddMonths
            // clamp to a shorter month.
            int originalDate = date1.Day;

            while (phase != Phase.Done)
            {
                switch (phase)
                {
                    case Phase.Years:
                        if (current.AddYears(years + 1) > date2)
                        {
                            phase = Phase.Months;
                            current = current.AddYears(years);
                        }
                        else
                            years++;

                        break;

                    case Phase.Months:

                        if (current.AddMonths(months + 1) > date2)
                        {
                            phase = Phase.Days;
                            current = current.AddMonths(months);

                            // If clamping moved the day down, for example from day 31 to a 30-day
                            // month's end, the original day is restored when the target month has
                            // room for it.
                            if (current.Day < originalDate && originalDate <= DateTime.DaysInMonth(current.Year, current.Month))
                                current = current.AddDays(originalDate - current.Day);
                        }
                        else
                            months++;

                        break;

                    case Phase.Days:

                        if (current.AddDays(days + 1) > date2)
                        {
                            current = current.AddDays(days);
                            // This remainder is under one day, so its Hours, Minutes and Seconds
                            // are the full leftover.
                            var timespan = date2 - current;
                            span = new DateTimeSpan(years, months, days, timespan.Hours,
                                timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
                            phase = Phase.Done;
                        }
                        else
                            days++;

                        break;
                }

            }
            return span;
        }
    }
}
