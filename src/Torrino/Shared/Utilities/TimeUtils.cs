using System;

namespace Torrino.Shared.Utilities
{
    public static class TimeUtils
    {
        /// <summary>
        /// Seconds in a time written "HH:mm:ss" or "mm:ss"; 0 for an empty one.
        /// </summary>
        public static int FormatToSeconds(string time)
        {
            var seconds = 0;
            if (string.IsNullOrEmpty(time))
            {
                return seconds;
            }

            foreach (var part in time.Split(':'))
            {
                seconds = seconds * 60 + int.Parse(part);
            }

            return seconds;
        }

        /// <summary>
        /// Seconds written "HH:mm:ss", wrapping at midnight.
        /// </summary>
        public static string FormatToHourMinutesSeconds(int seconds, bool flag = false)
        {
            return TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss");
        }

        /// <summary>Whether today is one of the days flagged.</summary>
        public static bool ValidToday(bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday, bool sunday)
        {
            switch (DateTime.Now.DayOfWeek)
            {
                case DayOfWeek.Monday: return monday;
                case DayOfWeek.Tuesday: return tuesday;
                case DayOfWeek.Wednesday: return wednesday;
                case DayOfWeek.Thursday: return thursday;
                case DayOfWeek.Friday: return friday;
                case DayOfWeek.Saturday: return saturday;
                default: return sunday;
            }
        }
    }
}
