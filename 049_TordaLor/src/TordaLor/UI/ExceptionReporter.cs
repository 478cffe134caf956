/*
 * Turns unhandled exceptions from the app domain, the dispatcher, unobserved tasks and binding
 * errors into a crash report. Each handler funnels into ReportCrash, which logs the error, reports
 * under a lock, detaches the global handlers, shows the exception dialog and then terminates the
 * process with exit code -1. ReportProblem passes a null exception straight to the dialog path,
 * skipping ReportCrash's logging and termination. PrepareConfig builds the dialog config from app
 * arguments, the clock, the current report handler and a snapshot of the registered item
 * providers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PropertyBinder;
using Unity;

namespace TordaLor.UI;

internal sealed partial class ExceptionReporter : DisposableReactiveObject, IExceptionReportingService
{
    private static readonly IFluentLog Log = typeof(ExceptionReporter).PrepareLogger();

    private readonly IAppArguments appArguments;
    private readonly IClock clock;
    private readonly IApplicationAccessor applicationAccessor;
    private readonly IFactory<IExceptionDialogViewModel, ExceptionDialogConfig> viewModelFactory;
    private readonly IFactory<IExceptionDialogDisplayer, IExceptionDialogViewModel> dialogDisplayerFactory;
    private readonly SourceListEx<IExceptionReportItemProvider> itemProviders = new();
    private readonly NamedLock reportLock = new();

    private IExceptionReportHandler reportHandler;

    public void ReportProblem()
    {
        ShowExceptionDialog(null);
    }

    private void HandleBindingException(object sender, ExceptionEventArgs a)
    {
        var exception = a.Exception;
        ReportCrash(exception, $"{StringResolver.Resolve(11702)}{sender}");
    }

    private void HandleDomainUnhandledException(object sender, UnhandledExceptionEventArgs a)
    {
        // The 'as' cast yields null when the thrown object is not an Exception.
        ReportCrash(a.ExceptionObject as Exception, StringResolver.Resolve(11664));
    }

    private void HandleDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs a)
    {
        ReportCrash(a.Exception, StringResolver.Resolve(11376));
    }

    private void HandleUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs a)
    {
        // Exceptions that something else has already observed are ignored.
        var wasAlreadyObserved = a.Observed;
        if (wasAlreadyObserved)
        {
            return;
        }

        if (a.Exception.InnerException == null)
        {
            ReportCrash(a.Exception, StringResolver.Resolve(11487));
            return;
        }

        // Types are matched by simple name only, so transient network, timeout and cancellation
        // faults are marked observed and logged as warnings instead of being reported as a crash.
        var exceptionName = a.Exception.InnerException.GetType().Name;
        switch (exceptionName)
        {
            case "HttpRequestException":
            case "HttpContentWriteException":
            case "TimeoutException":
            case "TaskCanceledException":
            case "OperationCanceledException":
                a.SetObserved();
                Log.Warn($"Unobserved task exception, type: {exceptionName}", a.Exception.InnerException);
                return;
        }
        
        ReportCrash(a.Exception, StringResolver.Resolve(11487));
    }
    
    private void ReportCrash(Exception exception, string extraInfo = "")
    {
        var logLine = $"[crash] {extraInfo}{StringResolver.Resolve(11413)}";
        Log.Error(logLine, exception);
        // The lock is held until the method returns, so crash reports arriving from several
        // threads are handled one at a time.
        using var lockDispose = reportLock.Enter();
        if (appArguments.IsDebugMode || Debugger.IsAttached)
        {
            Debugger.Break();
        }

        // Detaching the global handlers before the dialog keeps exceptions raised during reporting
        // from re-entering ReportCrash. The dispatcher handler is removed only from the calling
        // thread's dispatcher.
        AppDomain.CurrentDomain.UnhandledException -= HandleDomainUnhandledException;
        TaskScheduler.UnobservedTaskException -= HandleUnobservedTaskException;
        Dispatcher.CurrentDispatcher.UnhandledException -= HandleDispatcherUnhandledException;

        ShowExceptionDialog(exception);

        Log.Warn("Crash debugged.");
        applicationAccessor.Terminate(-1);
    }

    private ExceptionDialogConfig PrepareConfig(Exception ex)
    {
        var config = new ExceptionDialogConfig
        {
            AppName = appArguments.AppName,
            Title = appArguments.AppTitle + " - Crash",
            Timestamp = clock.Now,
            ReportHandler = reportHandler,
            Exception = ex
        };
        // Reading the provider list can throw. If it does, the config is returned without
        // ItemProviders so a crash report can still be shown.
        try
        {
            return config with { ItemProviders = itemProviders.Items.ToArray() };
        }
        catch (Exception e)
        {
            Log.Warn("Exception occured while querying data provider", e);
            return config;
        }
    }

    private void HandleException(Exception exception)
    {
        ReportCrash(exception, "");
    }
}
