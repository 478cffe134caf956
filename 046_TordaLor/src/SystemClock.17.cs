/*
 * Supplies one shared clock that gives wall-clock DateTime values and elapsed time from a
 * Stopwatch started when that instance is built.
 */
namespace TordaLor {
	using System;
	using System.Diagnostics;
	
	/// <summary>
	/// High-resolution clock implementation.
	/// </summary>
	internal sealed class SystemClock : IClock {
		private static readonly IClock InstanceValue = new SystemClock();

		private readonly Stopwatch stopwatch = Stopwatch.StartNew();

		public static IClock Instance => InstanceValue;

		public DateTime UtcNow => DateTime.UtcNow;

		public DateTime Now => DateTime.Now;

		/// <summary>
		/// Raw Stopwatch ticks; divide by Frequency to get seconds.
		/// </summary>
		public long Ticks => stopwatch.ElapsedTicks;

		public long Frequency => Stopwatch.Frequency;

		public TimeSpan Elapsed => stopwatch.Elapsed;
	}
}
