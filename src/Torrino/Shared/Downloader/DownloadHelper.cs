using System;

namespace Torrino.Shared.Downloader
{
    public static class DownloadHelper
    {
        /// <summary>
        /// True when now falls in the allowed days and hours. Days: day names separated by commas
        /// (the first three letters are enough, e.g. "Mon,Tue,Sat"); hours: whole-hour ranges
        /// separated by commas, start inclusive, end exclusive, e.g. "0-6,22-24" (a range whose
        /// end is before its start runs over midnight). Empty allows every day or every hour.
        /// </summary>
        public static bool DownloadTimeReady(string allowedDays, string allowedHours)
        {
            var now = DateTime.Now;
            return DayAllowed(allowedDays, now.DayOfWeek) && HourAllowed(allowedHours, now.Hour);
        }

        private static bool DayAllowed(string allowedDays, DayOfWeek day)
        {
            if (string.IsNullOrWhiteSpace(allowedDays))
                return true;
            foreach (var item in allowedDays.Split(','))
            {
                var name = item.Trim();
                if (name.Length >= 3 && day.ToString().StartsWith(name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        private static bool HourAllowed(string allowedHours, int hour)
        {
            if (string.IsNullOrWhiteSpace(allowedHours))
                return true;
            foreach (var item in allowedHours.Split(','))
            {
                var range = item.Split('-');
                int start, end;
                if (range.Length != 2 || !int.TryParse(range[0].Trim(), out start) || !int.TryParse(range[1].Trim(), out end))
                    continue;
                if (start <= end ? hour >= start && hour < end : hour >= start || hour < end)
                    return true;
            }

            return false;
        }
    }
}
