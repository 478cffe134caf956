/*
 * Exposes two separate latches, one for busy state and one for paused state, through
 * IBusyController and IPauseController. Busy and Pause each rent from their own latch and hand the
 * caller the disposable token. The static binder mirrors the pause latch's IsBusy into IsPaused,
 * so IsPaused follows that latch rather than being assigned directly.
 */
using System;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using TordaLor.Common;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PropertyBinder;

namespace TordaLor.Scaffolding.WPF
{
    internal sealed class BusyPauseController : DisposableReactiveObject, IUiSharedResourceLatch, IPauseController, IBusyController
    {
        private static readonly PropertyBinder.Binder<BusyPauseController> binder;
        private readonly System.Windows.Threading.Dispatcher dispatcher;
        private readonly System.Reactive.Disposables.SerialDisposable activeAnchors;
        private readonly ISharedResourceLatch busyLatch;
        private readonly ISharedResourceLatch pauseLatch;
        private readonly System.Reactive.Concurrency.IScheduler uiScheduler;
        private readonly IFluentLog log;
        private bool isBusy;
        private bool isPaused;

        static BusyPauseController()
        {
            binder = new PropertyBinder.Binder<BusyPauseController>();
            // Declared once for the type in the static constructor, this binding applies to every
            // instance.
            binder.Bind(x => x.pauseLatch.IsBusy).To(x => x.IsPaused);
        }

        private IFluentLog Log => log;
        public bool IsBusy => isBusy;
        public bool IsPaused
        {
            get => isPaused;
            private set => isPaused = value;
        }

        public IDisposable Busy()
        {
            return busyLatch.Rent();
        }

        public IDisposable Pause()
        {
            return pauseLatch.Rent();
        }

        private void LogMarker()
        {
            Log.Info("Kek");
        }
    }
}
