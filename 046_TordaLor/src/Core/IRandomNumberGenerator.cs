using System;

namespace TordaLor;

/// <summary>
/// Random numbers with the ranges of System.Random: Next(min, max) includes min and excludes max.
/// </summary>
public interface IRandomNumberGenerator
{
    int Next();

    int Next(int maxValue);

    int Next(int minValue, int maxValue);

    double NextDouble();
}

public static class RandomNumberGeneratorExtensions
{
    /// <summary>
    /// Delay drawn uniformly between min and max (both inclusive up to one millisecond).
    /// </summary>
    public static TimeSpan GenerateDelay(this IRandomNumberGenerator generator, TimeSpan min, TimeSpan max)
    {
        if (max < min)
        {
            throw new ArgumentOutOfRangeException(nameof(max), $"Max {max} must not be less than min {min}");
        }

        var range = (max - min).TotalMilliseconds;
        return min + TimeSpan.FromMilliseconds(generator.NextDouble() * range);
    }
}
