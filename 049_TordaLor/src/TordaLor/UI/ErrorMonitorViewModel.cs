/*
 * View model for the error monitor. It offers a command that reports a problem through the
 * exception reporting service, and, only in debug mode, a command that throws a test exception on
 * the UI scheduler.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;
using ReactiveUI;
using Unity;

namespace TordaLor.UI;

internal sealed class ErrorMonitorViewModel : DisposableReactiveObject, IErrorMonitorViewModel
{
    private static readonly PropertyBinder.Binder<ErrorMonitorViewModel> Binder = new();
    
    private readonly IExceptionReportingService _exceptionReportingService;

    public ErrorMonitorViewModel(IAppArguments appArguments, IExceptionReportingService exceptionReportingService, [Dependency("UiScheduler")] IScheduler uiScheduler)
    {
        _exceptionReportingService = exceptionReportingService;

        // ReportProblem runs on a thread-pool thread through Task.Run, off the UI thread.
        ReportProblemCommand = CommandWrapper.Create(async () => await Task.Run(() => _exceptionReportingService.ReportProblem()));
        // Null outside debug mode. The exception is raised inside an action scheduled on the UI
        // scheduler, not inside the command itself.
        ThrowExceptionCommand = appArguments.IsDebugMode ? CommandWrapper.Create(() => uiScheduler.Schedule(() => throw new ApplicationException("Exceptions.ExceptionDialog Test test test"))) : null;
        
        // The binder attachment is added to Anchors, so it is disposed with the view model.
        Binder.Attach(this).AddTo(Anchors);
    }

    public CommandWrapper ReportProblemCommand { get; }

    public CommandWrapper ThrowExceptionCommand { get; }
}
