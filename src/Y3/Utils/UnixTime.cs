using System;

namespace Y3.Utils
{
    /// <summary>The server's times are Unix seconds; the screens compare them with the device's local clock.</summary>
    public static class UnixTime
    {
        public static DateTime FromUnixTime(long unixTime) => DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
    }
}
