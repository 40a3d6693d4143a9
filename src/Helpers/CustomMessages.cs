/*
 * Sorts the time since a GPS fix into a MonitorTimer bucket with a count, and hands the pair to
 * MonitorAssetsClass.GetMonitorTimerMessage for the wording.
 */
using System;

namespace DorviVel.Helpers
{
    public static class CustomMessages
    {
        /// <summary>
        /// The time since a UTC GPS time as text, such as "5 mins ago" or "yesterday".
        /// </summary>
        public static string GetTimerMessage(DateTime gpsTime)
        {
            // A fix later than now gives a negative span and falls in the first branch; the
            // subtraction ignores DateTime.Kind.
            var elapsed = DateTime.UtcNow - gpsTime;
            var days = (int)elapsed.TotalDays;
            MonitorTimer timer;
            int totalTime;

            // Bounds are exclusive and tried in order: 3 h 20 min passes the minute and hour tests
            // and lands in MoreThanAnHour with 3; 20 days gives 20 / 7 = 2 weeks.
            if (elapsed.TotalMinutes < 1) { timer = MonitorTimer.JustNow; totalTime = 0; }
            else if (elapsed.TotalMinutes < 2) { timer = MonitorTimer.OneMinute; totalTime = 1; }
            else if (elapsed.TotalHours < 1) { timer = MonitorTimer.MoreThanAMinute; totalTime = (int)elapsed.TotalMinutes; }
            else if (elapsed.TotalHours < 2) { timer = MonitorTimer.AnHour; totalTime = 1; }
            else if (days < 1) { timer = MonitorTimer.MoreThanAnHour; totalTime = (int)elapsed.TotalHours; }
            else if (days < 2) { timer = MonitorTimer.OneDay; totalTime = 1; }
            else if (days < 7) { timer = MonitorTimer.MoreThanADay; totalTime = days; }
            else if (days < 14) { timer = MonitorTimer.OneWeek; totalTime = 1; }
            else if (days < 30) { timer = MonitorTimer.MoreThanAWeek; totalTime = days / 7; }
            else if (days < 60) { timer = MonitorTimer.OneMonth; totalTime = 1; }
            // Past a month the count is the days back, as GetMonitorTimerMessage takes it
            else if (days < 365) { timer = MonitorTimer.MoreThanAMonth; totalTime = days; }
            else if (days < 730) { timer = MonitorTimer.OneYear; totalTime = 1; }
            else { timer = MonitorTimer.MoreThanAYear; totalTime = days; }

            // A new MonitorAssetsClass is made on every call.
            return new MonitorAssetsClass().GetMonitorTimerMessage(timer, totalTime);
        }
    }
}
