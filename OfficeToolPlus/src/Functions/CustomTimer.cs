using System;

namespace OfficeToolPlus.Functions
{
    public class CustomTimer
    {
        private static DateTime dateTime;

        public CustomTimer(bool reset)
        {
            if (reset) { dateTime = DateTime.Now; }
        }

        public string GetTimePassString()
        {
            // Minutes go on counting past the hour, so a long run is not shown wrapped.
            var timePass = DateTime.Now.Subtract(dateTime);
            return $"{(int)timePass.TotalMinutes:00}:{timePass.Seconds:00}";
        }

        public TimeSpan GetTimeElapsed()
        {
            return DateTime.Now.Subtract(dateTime);
        }
    }
}
