/*
 * Wraps a ThreadSafeRandom in a lazily created shared instance and forwards each integer, float
 * and double request to it; floats come from narrowing a double.
 */
namespace TordaLor {
	using System;
	
	/// <summary>
	/// Provides thread-safe access to the random numbers generator.
	/// </summary>
	internal sealed class ThreadSafeRandomGenerator : IRandomNumberGenerator {
		/// <summary>
		/// The default Lazy mode builds the instance only once, even when several threads first
		/// read Instance at the same time.
		/// </summary>
		private static readonly Lazy<ThreadSafeRandomGenerator> InstanceValue = new Lazy<ThreadSafeRandomGenerator>();

		private readonly ThreadSafeRandom random = new ThreadSafeRandom();

		public static IRandomNumberGenerator Instance => InstanceValue.Value;

		public int Next(int minValue, int maxValue) => random.Next(minValue, maxValue);

		/// <inheritdoc/>
		public int Next() => random.Next();

		/// <inheritdoc/>
		public float NextFloat() => (float) random.NextDouble();

		public int Next(int maxValue) => random.Next(maxValue);

		/// <inheritdoc/>
		public double NextDouble() => random.NextDouble();
	}
}
