/*
 * Gives the UI a named pair of latches, one for busy work and one for pausing, behind a single
 * view model. The static constructor registers bindings that derive the latch names from Name with
 * "Busy-" and "Pause-" prefixes, so a Name of "Scan" yields "Busy-Scan" and "Pause-Scan". It also
 * ties IsPaused to the pause latch's IsBusy. Rent and Pause simply hand out the underlying
 * latches' rent handles.
 */
using System;
using DynamicData.Kernel;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Services;
using Unity;

namespace TordaLor.Scaffolding.WPF;

internal sealed class SharedResourceLatchViewModel : DisposableReactiveObject, IUiSharedResourceLatch
{
    private static readonly PropertyBinder.Binder<SharedResourceLatchViewModel> PropertyToSourceBindings = new PropertyBinder.Binder<SharedResourceLatchViewModel>();

    private static readonly IFluentLog Log = typeof(SharedResourceLatchViewModel).PrepareLogger();

    private readonly ISharedResourceLatch uiSharedResourceLatch;
    private readonly ISharedResourceLatch uiPauseLatch;

    private bool isBusy;
    private string name;
    private bool isPaused;

    /// <summary>
    /// The bindings are registered once per type, not once per instance, so every instance shares
    /// the same binding rules.
    /// </summary>
    static SharedResourceLatchViewModel()
    {
        PropertyToSourceBindings.Bind(x => $"Busy-{x.Name}").To(x => x.uiSharedResourceLatch.Name);
        PropertyToSourceBindings.Bind(x => $"Pause-{x.Name}").To(x => x.uiPauseLatch.Name);
        PropertyToSourceBindings.Bind(x => x.uiPauseLatch.IsBusy).To(x => x.IsPaused);
    }
        
    public bool IsBusy
    {
        get => isBusy;
        private set => RaiseAndSetIfChanged(ref isBusy, value);
    }

    public bool IsPaused
    {
        get => isPaused;
        private set => RaiseAndSetIfChanged(ref isPaused, value);
    }

    public string Name
    {
        get => name;
        set => RaiseAndSetIfChanged(ref name, value);
    }

    public IDisposable Rent()
    {
        return uiSharedResourceLatch.Rent();
    }

    /// <summary>
    /// Pausing is a rent on the second latch, so the caller ends the pause by disposing the
    /// returned handle.
    /// </summary>
    public IDisposable Pause()
    {
        return uiPauseLatch.Rent();
    }
}
