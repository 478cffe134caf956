/*
 * Supplies shared default implementations of a clock and a random number source, each reached
 * through a static Instance property. SystemClock takes wall-clock time from DateTime and elapsed
 * time from a Stopwatch that starts when the instance is created. ThreadSafeRandomGenerator
 * forwards every call to one ThreadSafeRandom, and its Lazy instance is created on first access.
 */
using System;
using System.Diagnostics;

namespace TordaLor;

internal sealed class SystemClock : IClock
{
	private readonly Stopwatch stopwatch = Stopwatch.StartNew();

	public static IClock Instance { get; } = new SystemClock();

	public DateTime UtcNow => DateTime.UtcNow;

	public DateTime Now => DateTime.Now;

	/// <summary>
	/// These are Stopwatch ticks, so divide them by Frequency to get seconds: for example, 30000000
	/// ticks at a Frequency of 10000000 is 3 seconds.
	/// </summary>
	public long Ticks => stopwatch.ElapsedTicks;

	public long Frequency => Stopwatch.Frequency;

	public TimeSpan Elapsed => stopwatch.Elapsed;
}

internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator
{
	private static readonly Lazy<ThreadSafeRandomGenerator> instance = new Lazy<ThreadSafeRandomGenerator>();

	private readonly ThreadSafeRandom random = new ThreadSafeRandom();

	public static IRandomNumberGenerator Instance => instance.Value;

	public int Next(int minValue, int maxValue)
	{
		// As with Random, maxValue is exclusive, so Next(1, 7) returns a value from 1 to 6.
		return ((Random)random).Next(minValue, maxValue);
	}

	public int Next()
	{
		return ((Random)random).Next();
	}

	public int Next(int maxValue)
	{
		return ((Random)random).Next(maxValue);
	}

	public double NextDouble()
	{
		return ((Random)random).NextDouble();
	}

	public float NextFloat()
	{
		return (float)((Random)random).NextDouble();
	}
}
