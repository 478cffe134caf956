using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows.Interop;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Native;

internal sealed partial class OverlayWindowManager
{
    public OverlayWindowManager(IWindowTracker windowTracker, [Dependency("UiScheduler")] IScheduler scheduler)
    {
        this.windowTracker = windowTracker;
        this.scheduler = scheduler;
        id = $"Overlays#{Interlocked.Increment(ref IdInc)}";
        log = typeof(OverlayWindowManager).PrepareLogger();
        isEnabled = true;
        windows = new SourceList<OverlayWindowView>().AddTo(Anchors);
        windows
            .Connect()
            .Transform(x => new WindowInteropHelper(x).EnsureHandle())
            .Bind(out ownWindows)
            .Subscribe()
            .AddTo(Anchors);
    }

    public IDisposable RegisterChild(IOverlayViewModel viewModel)
    {
        Log.Debug(() => $"[{id}] Showing overlay {viewModel}");
        var window = new OverlayWindowView { DataContext = new OverlayWindowContainer(viewModel), Title = id };
        windows.Add(window);
        window.Show();
        return Disposable.Create(() => scheduler.Schedule(() =>
        {
            windows.Remove(window);
            window.Close();
        }));
    }
}
