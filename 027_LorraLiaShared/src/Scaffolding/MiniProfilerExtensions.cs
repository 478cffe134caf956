/*
 * Wraps MiniProfiler steps with indented log lines and empties a profiler's recorded timings. The
 * indent is two spaces per nesting level, taken from the depth of the current Head timing.
 */
using System;
using TordaLor.Logging;
using StackExchange.Profiling;
using StackExchange.Profiling.Helpers;

namespace LorraLia.Shared.Scaffolding;

public static class MiniProfilerExtensions
{
    public static IDisposable StepDebug(this MiniProfiler miniProfiler, IFluentLog log, string name)
    {
        // The step is opened before Head is read, so the logged indent reflects the new step's own
        // depth; StepInfo reads Head first and so indents one level less.
        var result = miniProfiler.Step(name);

        var profiler = miniProfiler.Head;
        if (profiler != null)
        {
            log.Debug(() => $"{new string(' ', (profiler.Depth + 1) * 2)} {name}");
        }

        return result;
    }
    
    public static IDisposable StepInfo(this MiniProfiler miniProfiler, IFluentLog log, string name)
    {
        var profiler = miniProfiler.Head;
        if (profiler != null)
        {
            log.Info(() => $"{new string(' ', (profiler.Depth + 1) * 2)} {name}");
        }

        return miniProfiler.Step(name);
    }

    public static void Clear(this MiniProfiler miniProfiler)
    {
        foreach (var miniProfilerTiming in miniProfiler.GetTimingHierarchy())
        {
            if (miniProfilerTiming.HasCustomTimings)
            {
                foreach (var customTimingPair in miniProfilerTiming.CustomTimings)
                {
                    customTimingPair.Value.Clear();
                }
            }

            if (!miniProfilerTiming.HasChildren)
            {
                continue;
            }

            // ToArray takes a snapshot, since removing from Children while enumerating it directly
            // would throw.
            foreach (var child in miniProfilerTiming.Children.ToArray())
            {
                miniProfilerTiming.Children.Remove(child);
            }
        }
    }
}
