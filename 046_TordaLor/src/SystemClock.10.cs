using System;
using System.Diagnostics;

namespace TordaLor
{

    /// <inheritdoc />
    internal sealed class SystemClock : IClock
    {
        /// <summary>
        /// Started once when the instance is created, so Ticks and Elapsed measure time since
        /// construction, unaffected by changes to the wall clock.
        /// </summary>
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public static IClock Instance { get; } = new SystemClock();

        /// <summary>
        ///   Allows you to obtain the highest precision <see cref="DateTime"/> value of the computer the code is executing on.
        /// </summary>
        /// <returns>
        ///   This value is a DateTime object that is the current date and time in Coordinated Universal Time (UTC). The
        ///   resolution of the value depends on the system timer.
        /// </returns>
        public DateTime UtcNow => DateTime.UtcNow;

        public DateTime Now => DateTime.Now;
        /// <summary>
        /// Raw stopwatch ticks, not DateTime ticks; divide by Frequency to get seconds.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;

        public long Frequency => Stopwatch.Frequency;

        public TimeSpan Elapsed => stopwatch.Elapsed;
    }
}
