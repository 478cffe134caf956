/*
 * Lets the user pick a rectangle on screen through a selector view model shown as an overlay
 * across all monitors. The constructor creates the view model hidden. On the UI idle scheduler it
 * registers the view model with the overlay window controller and ties that registration to the
 * service's Anchors, so it ends when the service is disposed. SelectRegion sizes the overlay,
 * shows it, minimizes the main window while the selection runs, and shows the main window again
 * whatever the outcome.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.RegionSelector.ViewModels;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;
using Point = System.Windows.Point;

namespace TordaLor.RegionSelector.Services
{
    internal sealed class ScreenRegionSelectorService : TordaLor.Scaffolding.DisposableReactiveObject, IScreenRegionSelectorService
    {
        private static readonly TordaLor.Logging.IFluentLog Log = typeof(ScreenRegionSelectorService).PrepareLogger();
        private readonly TordaLor.Native.IWindowViewController mainWindowController;
        private readonly TordaLor.Native.IOverlayWindowController overlayWindowController;
        private readonly TordaLor.RegionSelector.ViewModels.IRegionSelectorViewModel selectorViewModel;

        public ScreenRegionSelectorService([Dependency("Main")] TordaLor.Native.IWindowViewController windowViewController, [Dependency("AllWindows")] TordaLor.Native.IOverlayWindowController overlayWindowController, [Dependency("UiIdleScheduler")] System.Reactive.Concurrency.IScheduler uiScheduler, TordaLor.Prism.IFactory<TordaLor.RegionSelector.ViewModels.IRegionSelectorViewModel> viewModelFactory)
        {
            Log.Debug(static () => "Initializing service");
            selectorViewModel = viewModelFactory.Create();
            this.overlayWindowController = overlayWindowController;
            mainWindowController = windowViewController;

            // The selector starts hidden; SelectRegion is what shows it.
            selectorViewModel.IsVisible = false;
            // Registration is deferred to the UI idle scheduler rather than done inline, so the
            // constructor returns before the view model is attached to the overlay windows.
            System.Reactive.Concurrency.Scheduler.Schedule(uiScheduler, () =>
            {
                Log.Debug(static () => "Initialized service");
                TordaLor.Scaffolding.ObjectExtensions.AddTo<System.IDisposable, System.IDisposable>(overlayWindowController.RegisterChild(selectorViewModel), Anchors);
            });
        }

        public async System.Threading.Tasks.Task<RegionSelectorResult> SelectRegion(System.Drawing.Size minSelection)
        {
            // VirtualScreen is the bounding rectangle of all displays, so two 1920x1080 monitors
            // side by side give a 3840x1080 overlay area.
            var overlayBounds = System.Windows.Forms.SystemInformation.VirtualScreen;
            selectorViewModel.NativeBounds = overlayBounds;
            // This token is disposed when the method exits, which is after the finally block below
            // has already shown the main window again.
            using var _ = selectorViewModel.Show();
            Log.Debug(() => "Hiding main application window");
            mainWindowController.Minimize();
            try
            {
                Log.Debug(() => "Preparing to start selection");
                var result = await selectorViewModel.StartSelection(minSelection);
                return result;
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation, is swallowed here: callers get a default
                // RegionSelectorResult instead of an exception.
                Log.Warn("Failed to complete selection", ex);
                return new RegionSelectorResult();
            }
            finally
            {
                mainWindowController.Show();
            }
        }
    }
}
