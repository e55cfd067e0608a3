using System;

namespace GALNONIX.Rpc.Util
{
    public static class Utils
    {
        /// <summary>
        /// Java's String.hashCode, so both ends get the same key for "Service.method" in any
        /// process; string.GetHashCode differs from run to run.
        /// </summary>
        public static int StringHashCode(string s)
        {
            int h = 0;
            foreach (char c in s)
            {
                h = unchecked(31 * h + c);
            }
            return h;
        }

        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
