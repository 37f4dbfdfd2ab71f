/*
 * Static source of the current UTC time as a DateTimeOffset.
 */
using System;

namespace VelraTro
{
    public static class SystemClock
    {
        public static DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
    }
}
