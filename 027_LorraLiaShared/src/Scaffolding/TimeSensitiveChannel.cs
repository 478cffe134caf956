/*
 * Declares the configurable settings of a generic request/response channel as a partial class over
 * DisposableReactiveObject: a name, a default request, a ticking flag, a minimum tick time and a
 * back-buffer policy. By default, continuations run asynchronously, termination waits one second,
 * and the back-buffer strategy is KeepLatest.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using System.Threading.Channels;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Scaffolding;

public partial class TimeSensitiveChannel<TRequest, TResponse> : DisposableReactiveObject
{
    public IFluentLog Log { get; }

    public string Name { get; set; }
    
    public bool IsTicking { get; set; }
    
    public TRequest DefaultRequest { get; set; }
    
    public TaskCreationOptions TaskCreationOptions { get; set; } = TaskCreationOptions.RunContinuationsAsynchronously;

    public TimeSpan TerminationTimeout { get; set; } = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Defaults to KeepLatest when the back buffer fills.
    /// </summary>
    public TimeSensitiveChannelBackBufferPressureStrategy BackBufferPressureStrategy { get; set; } = TimeSensitiveChannelBackBufferPressureStrategy.KeepLatest;

    public TimeSpan MinTickTime { get; set; } = DefaultTickTime;

    public bool IsRunning { get; }
}
