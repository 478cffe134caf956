/*
 * Turns unhandled exceptions from the AppDomain, the WPF dispatcher and the task scheduler into a
 * crash report, and builds the view model the report dialog shows. ExceptionReporter logs each
 * intercepted exception and serializes reports through a named lock. It unhooks its handlers and
 * passes the exception to ShowExceptionDialog, then terminates the process. Its config carries the
 * exception, the report handler and a snapshot of item providers. ExceptionDialogViewModel2 takes
 * that config and fills a per-process support directory on a background scheduler. Its Status and
 * IsReady let the view track progress.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using System.Windows.Threading;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using ReactiveUI;
using Unity;

namespace TordaLor.UI;

internal sealed partial class ExceptionReporter : DisposableReactiveObject, IExceptionReportingService
{
    private static readonly IFluentLog Log = typeof(ExceptionReporter).PrepareLogger();

    private readonly IAppArguments appArguments;
    private readonly IClock clock;
    private readonly IApplicationAccessor applicationAccessor;
    private readonly IFactory<IExceptionDialogViewModel, ExceptionDialogConfig> exceptionDialogFactory;
    private readonly IFactory<IExceptionDialogDisplayer, IExceptionDialogViewModel> dialogDisplayerFactory;
    private readonly SourceListEx<IExceptionReportItemProvider> itemProviders;
    private readonly NamedLock mutex;
    private IExceptionReportHandler reportHandler;

    /// <summary>
    /// Passes a null exception and, unlike ReportProblem(Exception, string), neither unhooks the
    /// handlers nor terminates.
    /// </summary>
    public void ReportProblem()
    {
        ShowExceptionDialog(null);
    }

    private void AppDomain_OnUnhandledException(
        object sender,
        PropertyBinder.ExceptionEventArgs a)
    {
        var ex = a.Exception;
        ReportProblem(ex, $"from AppDomain.PropertyBinder in {sender}");
    }

    private void AppDomain_OnUnhandledException(
        object sender,
        UnhandledExceptionEventArgs a)
    {
        ReportProblem(a.ExceptionObject as Exception, "from AppDomain");
    }

    private void Dispatcher_OnUnhandledException(
        object sender,
        DispatcherUnhandledExceptionEventArgs a)
    {
        ReportProblem(a.Exception, "from Dispatcher");
    }

    private void TaskScheduler_OnUnobservedTaskException(
        object sender,
        UnobservedTaskExceptionEventArgs a)
    {
        // An already-observed exception is still reported, and reporting ends the process.
        if (a.Observed)
        {
            ReportProblem(a.Exception);
            return;
        }

        // Only the inner exception's type name decides. An aggregate wrapping a
        // TaskCanceledException is logged, marked observed and never reaches the dialog.
        var taskName = a.Exception.InnerException == null ? "Unknown" : a.Exception.InnerException.GetType().Name;
        switch (taskName)
        {
            case "ObjectDisposedException":
            case "OperationCanceledException":
            case "TaskCanceledException":
                Log.Warn($"Silently ignoring unobserved task exception from TaskScheduler", a.Exception.InnerException);
                a.SetObserved();
                break;
            default:
                ReportProblem(a.Exception, $"from {sender}");
                break;
        }
    }

    /// <summary>
    /// The named lock makes concurrent failures from several threads report one at a time. Each
    /// call ends by requesting termination with exit code -1 after the dialog step.
    /// </summary>
    private void ReportProblem(Exception ex, string tag = "")
    {
        Log.Error($"Exception intercepted {tag}", ex);
        using (var locker = mutex.Enter())
        {
            if (appArguments.IsDebugMode || Debugger.IsAttached)
            {
                Debugger.Break();
            }

            // Unhooking first means an exception raised while the dialog is shown no longer routes
            // back through these handlers.
            AppDomain.CurrentDomain.UnhandledException -= AppDomain_OnUnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskScheduler_OnUnobservedTaskException;
            System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException -= Dispatcher_OnUnhandledException;
            ShowExceptionDialog(ex);
            Log.Warn("Terminating application");
            applicationAccessor.Terminate(-1);
        }
    }

    /// <summary>
    /// The provider list is copied in a separate step. If enumerating it throws, the config is
    /// still returned, just without providers.
    /// </summary>
    private ExceptionDialogConfig CreateReportItemsEntry(Exception exception)
    {
        var timestamp = clock.Now;
        var entry = new ExceptionDialogConfig
        {
            AppName = appArguments.AppName,
            Title = $"{appArguments.AppTitle} crashed",
            Timestamp = timestamp,
            ReportHandler = reportHandler,
            Exception = exception,
        };
        try
        {
            return entry with
            {
                ItemProviders = itemProviders.Items.ToArray()
            };
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to collect report items", e);
            return entry;
        }
    }

    private void HandleException(Exception exception)
    {
        ReportProblem(exception, "");
    }
}

internal sealed partial class ExceptionDialogViewModel2 : DisposableReactiveObject, IExceptionDialogViewModel
{
    private static readonly IFluentLog Log = typeof(ExceptionDialogViewModel2).PrepareLogger();
    private static readonly int processId = Environment.ProcessId;

    private readonly SourceListEx<ExceptionReportItem> reportItems = new();
    private readonly ExceptionDialogConfig config;
    private readonly IClock clock;
    private readonly IAppArguments appArguments;
    private bool isReady;
    private string status;

    /// <summary>
    /// An invalid config is rejected before any work is queued. Adding the scheduled handle to
    /// Anchors ties the background work to this view model's disposal.
    /// </summary>
    public ExceptionDialogViewModel2(
        ExceptionDialogConfig config, 
        IClock clock,
        IAppArguments appArguments,
        [Dependency("BackgroundScheduler")] IScheduler scheduler)
    {
        Log.Info($"Exception report dialog created:\n\t{config}");
        if (!config.IsValid)
        {
            throw new ArgumentException($"Invalid exception dialog config {config}");
        }
        
        this.config = config;
        this.clock = clock;
        this.appArguments = appArguments;
        scheduler.Schedule(ProcessExceptions).AddTo(Anchors);
    }

    public bool IsReady
    {
        get => isReady;
        private set => this.RaiseAndSetIfChanged(ref isReady, value);
    }

    public string Status
    {
        get => status;
        private set => this.RaiseAndSetIfChanged(ref status, value);
    }

    public IObservableList<ExceptionReportItem> ReportItems => reportItems;

    /// <summary>
    /// IsReady is set in finally, so the dialog becomes ready even when preparation fails part way.
    /// After an outer failure, Status keeps its last message instead of being cleared.
    /// </summary>
    private void ProcessExceptions()
    {
        try
        {
            Log.Info("Discovery of system report services");
            Status = "Discovering Diagnostic Services And Preparing Reports";
            var timestamp = clock.Now;
            // Example: app Foo, version 1.0, debug mode, process 4321 gives
            // AppData/SupportData/Foo-1.0-debug/4321-<yyyy.MM.dd_HH.mm.ss>.
            var exceptionDirectory = new DirectoryInfo(
                Path.Combine(
                    appArguments.AppDataDirectory,
                    "SupportData",
                    $"{appArguments.AppName}-{appArguments.Version}{(appArguments.IsDebugMode ? "-debug" : string.Empty)}{Path.DirectorySeparatorChar}{processId}-{timestamp:yyyy.MM.dd_HH.mm.ss}"));

            // A leftover directory with the same process id and second-precision timestamp is
            // wiped recursively so the report starts empty.
            if (exceptionDirectory.Exists)
            {
                Log.Warn("Exception directory already exists: " + exceptionDirectory.FullName);
                exceptionDirectory.Delete(true);
            }

            Log.Debug(() => $"Creating exception directory {exceptionDirectory.FullName}");
            exceptionDirectory.Create();

            if (config.Exception != null)
            {
                DumpExceptionData(exceptionDirectory, reportItems, config.Exception);
            }

            var providers = config.ItemProviders;
            // Each provider runs in its own try, so a failing one is logged and skipped while
            // later providers still contribute. Items are added as they are yielded, so those
            // produced before a throw are kept.
            for (var i = 0; i < providers.Length; i++)
            {
                var provider = providers[i];
                try
                {
                    Log.Debug(() => $"Collecting data from exception report provider {provider}");
                    // With three providers the first pass shows "Collecting data from 1 / 3
                    // diagnostic provider".
                    Status = $"Collecting data from {i + 1} / {providers.Length} diagnostic provider";
                    foreach (var reportItem in provider.Prepare(exceptionDirectory))
                    {
                        Log.Debug(() => $"Provider {provider} created item: {reportItem.Id} {reportItem.Name}");
                        reportItems.Add(reportItem);
                    }
                }
                catch (Exception e)
                {
                    Log.Warn($"Failed to collect data from provider {provider}", e);
                }
            }

            // A null Status is reached only when directory setup and the provider loop finished
            // without an outer failure.
            Status = null;
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to prepare exception report", e);
        }
        finally
        {
            IsReady = true;
        }
    }
}
