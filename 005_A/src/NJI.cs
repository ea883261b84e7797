/*
 * Static holder for one MJI. I(DateTime, string, out DateTime) delegates to it once set. Until
 * then it returns false with result set to the current UTC time.
 */
using System;

namespace A
{
    public static class NJI
    {
        private static MJI InstanceLoginTime;

        static NJI()
        {
        }
      
        public static void I(MJI loginTime)
        {
            InstanceLoginTime = loginTime;
        }

        public static bool I(DateTime time, string key, out DateTime result)
        {
            // result is set first, so callers get DateTime.UtcNow whenever no MJI is stored.
            result = DateTime.UtcNow;
            if (InstanceLoginTime != null)
            {
                return InstanceLoginTime.I(time, key, out result);
            }
            return false;
        }
    }
}
