using System;

namespace TordaLor;

/// <summary>
/// Source of the current time, injected so that time can be controlled in tests.
/// </summary>
public interface IClock
{
    DateTime UtcNow { get; }

    DateTime Now { get; }

    /// <summary>
    /// Monotonic ticks in stopwatch units; divide by Frequency to get seconds.
    /// </summary>
    long Ticks { get; }

    long Frequency { get; }

    /// <summary>
    /// Monotonic time since the clock was created.
    /// </summary>
    TimeSpan Elapsed { get; }
}
