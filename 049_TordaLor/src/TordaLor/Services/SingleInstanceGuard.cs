/*
 * Ties a single-instance check, keyed by mutexId, to the application lifetime. Each exit code from
 * WhenTerminate is turned into a message and handled, and an application event stream is prepared.
 * Both subscriptions go to Anchors, so disposing the guard ends them.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Application = System.Windows.Application;

namespace TordaLor.Services;

internal sealed partial class SingleInstanceGuard : DisposableReactiveObject, ISingleInstanceValidationHelper
{
    private static readonly IFluentLog Log = typeof(SingleInstanceGuard).PrepareLogger();
    
    private readonly string mutexId;

    public SingleInstanceGuard(
        string mutexId, 
        Application application,
        IApplicationAccessor applicationAccessor)
    {
        // The field must be assigned before PrepareEventObservable, which reads MutexId.
        this.mutexId = mutexId;
        applicationAccessor
            .WhenTerminate
            .Select(SelectTerminateMessage)
            .Subscribe(HandleTerminateRequest)
            .AddTo(Anchors);
        PrepareEventObservable(MutexId, applicationAccessor, application)
            .AddTo(Anchors);
    }

    public string MutexId => mutexId;
}
