/*
 * Supplies wall-clock times from DateTime and interval timing from one Stopwatch that starts when
 * the shared instance is created.
 */
using System;
using System.Diagnostics;
using TordaLor.Prism;

namespace TordaLor
{
    /// <inheritdoc />
    internal sealed class Clock : IClock
    {
        public static IClock Instance { get; } = new Clock();
        
        public DateTime UtcNow => DateTime.UtcNow;
        
        public DateTime Now => DateTime.Now;
        
        /// <summary>
        /// Counts in Stopwatch ticks, not DateTime ticks; divide by Frequency to get seconds.
        /// </summary>
        public long Ticks => stopwatch.ElapsedTicks;
        
        public long Frequency => Stopwatch.Frequency;
        
        public TimeSpan Elapsed => stopwatch.Elapsed;

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
    }
}
