using System.Reactive.Concurrency;

namespace TordaLor.Modularity;

/// <summary>
/// Schedulers by name; each new name gets its own dispatcher thread.
/// </summary>
public interface ISchedulerProvider
{
    IScheduler GetOrCreate(string name);
}

public static class WellKnownSchedulers
{
    public const string Background = "BackgroundScheduler";
    public const string UI = "UiScheduler";
    public const string UIIdle = "UiIdleScheduler";
}
