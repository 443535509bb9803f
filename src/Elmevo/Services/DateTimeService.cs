using System;

namespace Elmevo.Services
{
    /// <summary>
    /// Seconds counted from 1970-01-01 of the wall-clock value; the DateTime's Kind is not looked at.
    /// </summary>
    public static class DateTimeService
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        public static long ConvertToUnixTime(DateTime date)
        {
            return (long)(date - Epoch).TotalSeconds;
        }

        public static DateTime ConvertFromUnixTime(long time)
        {
            return Epoch.AddSeconds(time);
        }
    }
}
