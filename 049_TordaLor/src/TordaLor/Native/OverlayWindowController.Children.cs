using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows.Interop;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Native
{
    public sealed partial class OverlayWindowController
    {
        private string titlePrefix;

        public OverlayWindowController(IWindowTracker windowTracker, [Dependency("UiScheduler")] IScheduler scheduler)
        {
            this.windowTracker = windowTracker;
            this.scheduler = scheduler;
            windowName = $"Overlay#{Interlocked.Increment(ref overlayIndex)}";
            log = typeof(OverlayWindowController).PrepareLogger();
            isEnabled = true;
            overlayWindowsSource = new SourceList<OverlayWindowView>().AddTo(Anchors);
            overlayWindowsSource
                .Connect()
                .Transform(x => new WindowInteropHelper(x).EnsureHandle())
                .Bind(out windowHandles)
                .Subscribe()
                .AddTo(Anchors);
        }

        /// <summary>
        /// Overlay windows shown from now on carry the prefix in their title, which the "OverlayWindow" window
        /// tracker matches them by.
        /// </summary>
        public void FilterTitlePrefix(string titlePrefix)
        {
            this.titlePrefix = titlePrefix;
        }

        public IDisposable RegisterChild(IOverlayViewModel viewModel)
        {
            Log.Debug(() => $"[{windowName}] Showing overlay {viewModel}");
            // Overlays are handed over from any thread (e.g. an aura turning active on its triggers' scheduler): the window
            // is made on the UI scheduler, before the close that the returned handle schedules there.
            OverlayWindowView window = null;
            scheduler.Schedule(() =>
            {
                window = new OverlayWindowView { DataContext = new OverlayContentControl(viewModel), Title = $"{titlePrefix}{windowName}" };
                overlayWindowsSource.Add(window);
                window.Show();
            });
            return Disposable.Create(() => scheduler.Schedule(() =>
            {
                overlayWindowsSource.Remove(window);
                window.Close();
            }));
        }
    }
}
