/*
 * Wraps a ThreadSafeRandom behind IRandomNumberGenerator and forwards each call to it. Instance is
 * created lazily on first access in Lazy's default thread-safe mode, so all callers share one
 * object.
 */
using System;

namespace TordaLor;

internal sealed class ThreadSafeRandomSource : IRandomNumberGenerator
{
    public static IRandomNumberGenerator Instance => _threadRnd.Value;

    public int Next(int minValue, int maxValue)
    {
        return _impl.Next(minValue, maxValue);
    }

    public int Next()
    {
        return _impl.Next();
    }

    public int Next(int maxValue)
    {
        return _impl.Next(maxValue);
    }

    public double NextDouble()
    {
        return _impl.NextDouble();
    }

    public float NextFloat()
    {
        return (float) _impl.NextDouble();
    }

    private readonly Random _impl = new ThreadSafeRandom();
    private static readonly Lazy<ThreadSafeRandomSource> _threadRnd = new Lazy<ThreadSafeRandomSource>();
}
