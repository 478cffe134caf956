/*
 * Keeps named MiniProfiler instances in a process-wide singleton, creating and starting each one
 * on first request. The static Startup, Default and Create members forward to that singleton.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using StackExchange.Profiling;

namespace LorraLia.Shared.Services;

public sealed class ProfilerProvider : IProfilerProvider
{
    private readonly ConcurrentDictionary<string, MiniProfiler> profilersByName = new();

    public static IProfilerProvider Instance { get; } = new ProfilerProvider();

    public static MiniProfiler Startup
    {
        get => Instance.Startup;
    }

    public static MiniProfiler Default
    {
        get => Instance.Default;
    }

    public static MiniProfiler Create(string name = default)
    {
        return Instance.Create(name);
    }

    public MiniProfiler GetOrAdd(string name)
    {
        // Under contention the factory can run more than once, but only one profiler is stored and
        // every caller gets that one; a null name throws.
        return profilersByName.GetOrAdd(name, x => MiniProfiler.StartNew(x));
    }

    public IEnumerable<MiniProfiler> EnumerateProfilers()
    {
        return profilersByName.Values;
    }
}
