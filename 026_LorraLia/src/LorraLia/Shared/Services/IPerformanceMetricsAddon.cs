/*
 * Disposable reactive contract that pairs a garbage collection command with a performance metrics
 * provider.
 */
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.Shared.Services;

public interface IPerformanceMetricsAddon : IDisposableReactiveObject
{
    ICommandWrapper CollectGarbageCommand { get; }
    IPerformanceMetricsProvider MetricsProvider { get; }
}
