using System.Reactive.Concurrency;
using System.Windows.Threading;
using TordaLor.Dialogs.Services;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Wpf.Services;
using Unity;
using Unity.Extension;
using Unity.Lifetime;
using WindowsHook;

namespace TordaLor.UI;

/// <summary>
/// Registers the WPF side of the core: the named schedulers (UI, UI when idle, background), the
/// scheduler provider, crash reporting, message boxes, the clipboard and the hotkey services (the keyboard events source over the
/// hook factories the start registers, installed on the UI thread; the hotkey tracker). Added on the UI
/// thread, whose dispatcher the UI schedulers run on.
/// </summary>
public sealed class WpfCommonRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        var dispatcher = Dispatcher.CurrentDispatcher;
        Container
            .RegisterInstance<IScheduler>(WellKnownSchedulers.UI, new SynchronizationContextScheduler(new DispatcherSynchronizationContext(dispatcher)))
            .RegisterInstance<IScheduler>(WellKnownSchedulers.UIIdle, new SynchronizationContextScheduler(new DispatcherSynchronizationContext(dispatcher, DispatcherPriority.ApplicationIdle)))
            .RegisterInstance<IScheduler>(WellKnownSchedulers.Background, TaskPoolScheduler.Default);

        Container
            .RegisterType<ISchedulerProvider, SchedulerProvider>(new ContainerControlledLifetimeManager())
            .RegisterType<IExceptionReportingService, ExceptionReporter>(new ContainerControlledLifetimeManager())
            .RegisterType<IExceptionDialogViewModel, ExceptionDialogViewModel2>()
            .RegisterType<IExceptionDialogDisplayer, ExceptionDialogPresenter>()
            .RegisterType<IErrorMonitorViewModel, ErrorMonitorViewModel>(new ContainerControlledLifetimeManager())
            .RegisterType<IMessageBoxService, MessageBoxService>(new ContainerControlledLifetimeManager())
            .RegisterType<IClipboardManager, ClipboardManager>(new ContainerControlledLifetimeManager())
            .RegisterType<IUserInputFilterConfigurator, HotkeyWhitelist>(new ContainerControlledLifetimeManager())
            .RegisterType<IRandomPeriodSelector, RandomPeriodSelector>()
            .RegisterInstance<IHotkeyConverter>(HotkeyGestureConverter.Instance)
            .RegisterFactory<IKeyboardEventsSource>(x => new KeyboardEventsSource(
                x.Resolve<IFactory<IKeyboardMouseEvents>>(KeyboardMouseEventsFactory.System),
                x.Resolve<IFactory<IKeyboardMouseEvents>>(KeyboardMouseEventsFactory.Application),
                x.Resolve<IScheduler>(WellKnownSchedulers.UI)), new ContainerControlledLifetimeManager())
            .RegisterType<IHotkeyTracker, HotkeyTracker>();
    }
}
