/*
 * Gives wall-clock time from DateTime and elapsed time from a Stopwatch that starts when the
 * shared instance is created. Ticks divided by Frequency gives seconds, so 25,000,000 / 10,000,000
 * = 2.5.
 */
using System.Diagnostics;

namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        public static IClock Instance { get; } = new SystemClock();

        public System.DateTime UtcNow => System.DateTime.UtcNow;

        public System.DateTime Now => System.DateTime.Now;

        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public System.TimeSpan Elapsed => stopwatch.Elapsed;

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    }
}
