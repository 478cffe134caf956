using System;

namespace LorraLia.Memory;

/// <summary>
/// A resource created on the first read of Value; later reads return the same one, and Dispose releases
/// it.
/// </summary>
public interface IRef<T> : IDisposable
{
    RefValue<T> Value { get; }
}

public readonly record struct RefValue<T>(T Resource);
