/*
 * Backs the crash-report dialog. The constructor rejects an incomplete config and then queues
 * PrepareReport on a background scheduler, so it never runs on the constructing thread. The view
 * model exposes IsReady, Status and a read-only ReportItems list, each of which raises change
 * notifications.
 */
using System;
using System.ComponentModel;
using System.Reactive.Concurrency;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.UI;

internal sealed partial class ExceptionReportViewModel : DisposableReactiveObject, INotifyPropertyChanged, IExceptionDialogViewModel
{
    private static readonly IFluentLog Log = typeof(ExceptionReportViewModel).PrepareLogger();
    private static readonly int CurrentProcessId = Environment.ProcessId;

    private readonly ExceptionDialogConfig config;
    private readonly IClock clock;
    private readonly IAppArguments appArguments;
    private readonly SourceListEx<ExceptionReportItem> reportItems = new();
    private bool isReady;
    private string status;

    public ExceptionReportViewModel(ExceptionDialogConfig config, IClock clock, IAppArguments appArguments, [Dependency("BackgroundScheduler")] IScheduler backgroundScheduler)
    {
        Log.Info($"Construving crash: {config}");

        // Validation runs before any field is set or any work is scheduled, so an invalid config
        // never starts report preparation.
        if (!config.IsValid)
        {
            throw new ArgumentException($"Incomplete crash report config: {config}");
        }

        this.config = config;
        this.clock = clock;
        this.appArguments = appArguments;

        // Registering the scheduled work's handle with Anchors ties its lifetime to this object's
        // disposal.
        backgroundScheduler
                 .Schedule(PrepareReport)
                 .AddTo(Anchors);
    }

    public bool IsReady
    {
        get => isReady;
        private set
        {
            // PropertyChanged is raised only on a real change, so assigning the same value again
            // does not notify bindings.
            if (isReady == value)
            {
                return;
            }

            isReady = value;
            RaisePropertyChanged(nameof(IsReady));
        }
    }

    public string Status
    {
        get => status;
        private set
        {
            // Strings are compared ordinally, and two nulls count as equal.
            if (string.Equals(status, value, StringComparison.Ordinal))
            {
                return;
            }

            status = value;
            RaisePropertyChanged(nameof(Status));
        }
    }

    /// <summary>
    /// Exposed as IObservableList, so consumers can observe the backing SourceListEx but cannot
    /// edit it.
    /// </summary>
    public IObservableList<ExceptionReportItem> ReportItems => reportItems;
}
