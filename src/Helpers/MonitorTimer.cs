/*
 * Ordered elapsed-time buckets that GetMonitorTimerMessage turns into human-readable "ago" text.
 */
namespace DorviVel.Helpers
{
    public enum MonitorTimer
    {
        JustNow,
        OneMinute,
        MoreThanAMinute,
        AnHour,
        MoreThanAnHour,
        OneDay,
        MoreThanADay,
        OneWeek,
        MoreThanAWeek,
        OneMonth,
        MoreThanAMonth,
        OneYear,
        MoreThanAYear,
    }
}
