/*
 * Exposes one lazily created generator, shared through Instance, whose methods forward to a single
 * ThreadSafeRandom; NextFloat narrows the result of NextDouble to float.
 */
using System;
using TordaLor.Scaffolding;
namespace TordaLor {
internal sealed class SharedRandomGenerator : IRandomNumberGenerator {
/// <summary>
/// Lazy with its default constructor builds the instance on the first access to Instance and
/// initializes it in a thread-safe way.
/// </summary>
private static readonly Lazy<SharedRandomGenerator> instance = new Lazy<SharedRandomGenerator>();
private readonly ThreadSafeRandom random = new ThreadSafeRandom();
public static IRandomNumberGenerator Instance {
    get {
        return instance.Value;
    }
}
public int Next(int minValue, int maxValue) {
	return random.Next(minValue, maxValue);
}
public int Next() {
	return random.Next();
}
public int Next(int maxValue) {
	return random.Next(maxValue);
}
public double NextDouble() {
	return random.NextDouble();
}
public float NextFloat() {
	return (float)random.NextDouble();
}
public SharedRandomGenerator() {
}
}
}
