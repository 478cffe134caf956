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
}
