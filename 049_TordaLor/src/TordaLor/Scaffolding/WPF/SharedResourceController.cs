/*
 * Gives the UI two latches, busy and pause; Busy and Pause each rent a latch and hand back a
 * disposable that releases it. A static binder copies the pause latch's IsBusy into IsPaused.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Threading;
using TordaLor.Logging;
using TordaLor.Services;
using PropertyBinder;

namespace TordaLor.Scaffolding.WPF;

internal sealed class SharedResourceController : DisposableReactiveObject, IUiSharedResourceLatch
{
    static readonly Binder<SharedResourceController> Binder = new();

    private readonly Dispatcher dispatcher;
    private readonly SerialDisposable subscriptions;
    private readonly ISharedResourceLatch busyLatch;
    private readonly ISharedResourceLatch pauseLatch;
    private readonly IScheduler uiScheduler;
    private readonly IFluentLog log;
    private bool isBusy;

    private bool isPaused;

    static SharedResourceController()
    {
        // The rule is declared once for the type and writes through the private IsPaused setter.
        Binder.Bind(x => x.pauseLatch.IsBusy).To(x => x.IsPaused);
    }

    private IFluentLog Log => log;

    public bool IsBusy => isBusy;

    public bool IsPaused
    {
        get => isPaused;
        private set => isPaused = value;
    }

    /// <summary>
    /// Each call takes one rent; dispose the result to give it back.
    /// </summary>
    public IDisposable Busy() => busyLatch.Rent();

    public IDisposable Pause() => pauseLatch.Rent();

    private void InitializeComponent()
    {
        Log.Info("Initialized UiObject");
    }
}
