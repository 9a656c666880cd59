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
            return DateTime.Now.Subtract(dateTime).ToString(@"mm\:ss");
        }

        public TimeSpan GetTimeElcaped()
        {
            return DateTime.Now.Subtract(dateTime);
        }
    }
}
