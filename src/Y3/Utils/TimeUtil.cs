using System;

namespace Y3.Utils
{
    /// <summary>Remaining and elapsed times, as the screens show them, from the server's Unix times.</summary>
    public static class TimeUtil
    {
        /// <summary>The time left until the Unix time (negative once it has passed).</summary>
        public static TimeSpan GetDiffTime(long unixTime) => UnixTime.FromUnixTime(unixTime) - DateTime.Now;

        /// <summary>A number of seconds in a clock format such as "mm:ss" or "HH:mm".</summary>
        public static string ConvertRemainingTime(long seconds, string format) =>
            DateTime.MinValue.AddSeconds(Math.Max(0, seconds)).ToString(format);

        /// <summary>The whole days left until the Unix time, followed by the unit: 3 and "日" give "3日".</summary>
        public static string ConvertDiffDays(long unixTime, string unit) => Math.Max(0, GetDiffTime(unixTime).Days) + unit;

        /// <summary>
        /// The time left until the Unix time in its largest unit (days, hours, else minutes), the number
        /// coloured when a colour ("RRGGBBAA") is given: "3日", "5時間", "12分".
        /// </summary>
        public static string ConvertFuzzyRemainingTime(long unixTime, string dayUnit, string hourUnit, string numberColor)
        {
            var left = GetDiffTime(unixTime);
            int number = left.TotalDays >= 1 ? left.Days : left.TotalHours >= 1 ? left.Hours : Math.Max(0, left.Minutes);
            string unit = left.TotalDays >= 1 ? dayUnit ?? "日" : left.TotalHours >= 1 ? hourUnit ?? "時間" : "分";
            return (string.IsNullOrEmpty(numberColor) ? number.ToString() : $"<color=#{numberColor}>{number}</color>") + unit;
        }

        /// <summary>How long ago the player last logged in: "5 min ago", "3 hours ago", "2 days ago".</summary>
        public static string ConvertLastLoginUnixTime(long unixTime)
        {
            var ago = DateTime.Now - UnixTime.FromUnixTime(unixTime);
            if (ago.TotalDays >= 1) return $"{(int)ago.TotalDays} days ago";
            if (ago.TotalHours >= 1) return $"{(int)ago.TotalHours} hours ago";
            return $"{Math.Max(1, (int)ago.TotalMinutes)} min ago";
        }

        /// <summary>Whether the device clock is within the tolerance (seconds) of the server's time.</summary>
        public static bool CheckTimeCorrect(long serverUnixTime, int toleranceSeconds = 60) =>
            Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - serverUnixTime) <= toleranceSeconds;
    }
}
