using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows.Threading;
using DynamicData;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI;

internal sealed partial class ExceptionReporter
{
    /// <summary>
    /// Attaches to unhandled exceptions of the app domain, of unobserved tasks, of the calling
    /// thread's dispatcher and of property bindings; each one shows the crash dialog and ends the
    /// process. Disposing detaches again.
    /// </summary>
    public ExceptionReporter(
        IAppArguments appArguments,
        IClock clock,
        IApplicationAccessor applicationAccessor,
        IFactory<IExceptionDialogViewModel, ExceptionDialogConfig> exceptionDialogFactory,
        IFactory<IExceptionDialogDisplayer, IExceptionDialogViewModel> dialogDisplayerFactory)
    {
        this.appArguments = appArguments;
        this.clock = clock;
        this.applicationAccessor = applicationAccessor;
        this.exceptionDialogFactory = exceptionDialogFactory;
        this.dialogDisplayerFactory = dialogDisplayerFactory;
        itemProviders = new SourceListEx<IExceptionReportItemProvider>().AddTo(Anchors);
        mutex = new NamedLock("ExceptionReporter");

        var dispatcher = Dispatcher.CurrentDispatcher;
        AppDomain.CurrentDomain.UnhandledException += AppDomain_OnUnhandledException;
        TaskScheduler.UnobservedTaskException += TaskScheduler_OnUnobservedTaskException;
        dispatcher.UnhandledException += Dispatcher_OnUnhandledException;
        PropertyBinder.Binder.ExceptionOccurred += AppDomain_OnUnhandledException;
        Disposable.Create(() =>
        {
            AppDomain.CurrentDomain.UnhandledException -= AppDomain_OnUnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskScheduler_OnUnobservedTaskException;
            dispatcher.UnhandledException -= Dispatcher_OnUnhandledException;
            PropertyBinder.Binder.ExceptionOccurred -= AppDomain_OnUnhandledException;
        }).AddTo(Anchors);
    }

    public IDisposable AddExceptionReportItemProvider(IExceptionReportItemProvider provider)
    {
        itemProviders.Add(provider);
        return Disposable.Create(() => itemProviders.Remove(provider));
    }

    public void SetReportHandler(IExceptionReportHandler handler)
    {
        reportHandler = handler;
    }

    /// <summary>
    /// Gathers the report for the exception (null for a report the user asked for) and shows it
    /// until the dialog is closed.
    /// </summary>
    private void ShowExceptionDialog(Exception exception)
    {
        var config = CreateReportItemsEntry(exception);
        using var dialogViewModel = exceptionDialogFactory.Create(config);
        var displayer = dialogDisplayerFactory.Create(dialogViewModel);
        displayer.ShowDialog(config);
    }
}
