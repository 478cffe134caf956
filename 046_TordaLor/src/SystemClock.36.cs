/*
 * A singleton clock that reads wall time from DateTime and measures elapsed time with a Stopwatch
 * started when the instance is created.
 */
namespace TordaLor
{
    internal sealed class SystemClock : IClock
    {
        private static readonly IClock InternalClock = new SystemClock();

        private readonly System.Diagnostics.Stopwatch Stopwatch = System.Diagnostics.Stopwatch.StartNew();

        public static IClock Instance => InternalClock;

        public System.DateTime UtcNow => System.DateTime.UtcNow;

        public System.DateTime Now => System.DateTime.Now;

        /// <summary>
        /// These are raw Stopwatch ticks; dividing by Frequency gives seconds, so 5,000,000 ticks
        /// at 10,000,000 per second is 0.5 s.
        /// </summary>
        public long Ticks => Stopwatch.ElapsedTicks;

        public long Frequency => System.Diagnostics.Stopwatch.Frequency;

        public System.TimeSpan Elapsed => Stopwatch.Elapsed;
    }
}
