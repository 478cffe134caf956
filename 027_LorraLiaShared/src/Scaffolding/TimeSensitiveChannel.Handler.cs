using System;
using System.Threading;
using System.Threading.Tasks;
using TordaLor.Logging;

namespace LorraLia.Shared.Scaffolding;

public partial class TimeSensitiveChannel<TRequest, TResponse>
{
    /// <summary>
    /// No minimum spacing between ticks unless MinTickTime is set.
    /// </summary>
    public static TimeSpan DefaultTickTime { get; } = TimeSpan.Zero;

    private readonly Func<TRequest, CancellationToken, Task<TResponse>> handler;

    public TimeSensitiveChannel(IFluentLog log, Func<TRequest, CancellationToken, Task<TResponse>> handler, string name = null)
    {
        Log = log;
        this.handler = handler ?? throw new ArgumentNullException(nameof(handler));
        Name = name ?? GetType().Name;
    }
}
