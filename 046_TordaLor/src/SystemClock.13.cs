/*
 * Supplies wall-clock times from DateTime and elapsed times from a stopwatch started when the
 * instance is created, so Ticks and Elapsed count from that moment.
 */
using System;
using TordaLor.Scaffolding;
using System.Diagnostics;
namespace TordaLor {
internal sealed class SystemClock : IClock {
private static readonly IClock instance = new SystemClock();
private readonly Stopwatch stopwatch = Stopwatch.StartNew();
public static IClock Instance {
    get {
        return instance;
    }
}
public DateTime UtcNow {
    get {
        return DateTime.UtcNow;
    }
}
public DateTime Now {
    get {
        return DateTime.Now;
    }
}
public long Ticks {
    get {
        // These are stopwatch ticks, and dividing by Frequency gives seconds: for example,
        // 5,000,000 ticks at a Frequency of 10,000,000 is 0.5 s.
        return stopwatch.ElapsedTicks;
    }
}
public long Frequency {
    get {
        return Stopwatch.Frequency;
    }
}
public TimeSpan Elapsed {
    get {
        return stopwatch.Elapsed;
    }
}
public SystemClock() {
}
}
}
