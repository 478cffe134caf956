using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI;

internal sealed partial class ExceptionDialogPresenter
{
    public ExceptionDialogPresenter(
        IAppArguments appArguments,
        IExceptionDialogViewModel exceptionDialogViewModel,
        IFactory<ExceptionDialogViewModel, ICloseController, IExceptionDialogViewModel> viewModelFactory)
    {
        this.appArguments = appArguments;
        this.exceptionDialogViewModel = exceptionDialogViewModel;
        this.viewModelFactory = viewModelFactory;
        activeDialog = new SerialDisposable().AddTo(Anchors);
        dialogLock = new NamedLock("ExceptionDialog");
    }

    /// <summary>
    /// When the dialog cannot be shown: logs the exception and shuts the UI dispatcher down, so no
    /// more UI work runs before the process ends.
    /// </summary>
    private void StopWorkingThreads(ExceptionDialogConfig config)
    {
        Log.Error($"Stopping {appArguments.AppName} after an exception that could not be reported", config.Exception);
        Application.Current?.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
    }
}
