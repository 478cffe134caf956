using System.Collections.Generic;
using StackExchange.Profiling;

namespace LorraLia.Shared.Services;

/// <summary>
/// Hands out MiniProfiler instances by name; GetOrAdd creates one when the name is new.
/// </summary>
public interface IProfilerProvider
{
    MiniProfiler GetOrAdd(string name);

    IEnumerable<MiniProfiler> EnumerateProfilers();

    /// <summary>
    /// The profiler that times application start-up.
    /// </summary>
    MiniProfiler Startup => GetOrAdd(nameof(Startup));

    MiniProfiler Default => GetOrAdd(nameof(Default));

    /// <summary>
    /// A new running profiler that the provider does not keep.
    /// </summary>
    MiniProfiler Create(string name = default) => MiniProfiler.StartNew(name);
}
