using App.Metrics;
using TordaLor.Logging;

namespace LorraLia.Shared;

/// <summary>
/// Performance metrics reached through a log (Log.Metrics): one App.Metrics registry for the
/// whole program, so the timings of all aura objects add up in one place.
/// </summary>
internal static class FluentLogMetricsExtensions
{
    private static readonly IMetricsRoot MetricsRoot = new MetricsBuilder().Build();

    extension(IFluentLog log)
    {
        public IMetrics Metrics => MetricsRoot;
    }
}
