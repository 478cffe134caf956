namespace LorraLia.Shared.Services;

/// <summary>
/// Source of the performance metrics shown by IPerformanceMetricsAddon.
/// </summary>
public interface IPerformanceMetricsProvider
{
}
