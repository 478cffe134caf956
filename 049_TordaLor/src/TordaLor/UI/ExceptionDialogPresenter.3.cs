/*
 * Shows a modal exception dialog on the WPF UI thread, one at a time, and falls back to
 * ShowFallbackDialog when that fails. ShowDialog is the entry point. ShowExceptionWindow moves
 * itself onto the dispatcher thread, takes dialogLock, builds the view with a view model from
 * viewModelFactory that shares reportModel, and blocks until the window closes. Failures are
 * logged and rethrown up to ShowDialog, which then hands the same config to the fallback.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI;

internal sealed partial class ExceptionDialogPresenter : DisposableReactiveObject, IExceptionDialogDisplayer
{
    private readonly IAppArguments appArguments;
    /// <summary>
    /// Shared by every dialog this presenter creates, because each new view model is given this
    /// same instance.
    /// </summary>
    private readonly ExceptionReportModel reportModel;
    private readonly IFactory<ExceptionDialogViewModel, ICloseController, ExceptionReportModel> viewModelFactory;
    private readonly SerialDisposable dialogAnchors = new();
    /// <summary>
    /// Entered around the whole modal ShowDialog call, so it stays held until the dialog window
    /// closes.
    /// </summary>
    private readonly NamedLock dialogLock = new("ExceptionDialogLock");
    private static readonly IFluentLog Log = typeof(ExceptionDialogPresenter).PrepareLogger();

    public ExceptionDialogPresenter(IAppArguments options, ExceptionReportModel exceptionReportModel, IFactory<ExceptionDialogViewModel, ICloseController, ExceptionReportModel> exceptionDialogViewModelFactory)
    {
        // Added to the base class's Anchors so it is disposed together with the presenter.
        dialogAnchors.AddTo(Anchors);
        appArguments = options;
        viewModelFactory = exceptionDialogViewModelFactory;
        reportModel = exceptionReportModel;
    }

    /// <summary>
    /// If the main path throws, the same config goes to ShowFallbackDialog. Exceptions from the
    /// fallback are only logged, so neither failure reaches the caller.
    /// </summary>
    public void ShowDialog(ExceptionDialogConfig exceptionDialogConfig)
    {
        try
        {
            ShowExceptionWindow(exceptionDialogConfig);
        }
        catch (Exception ex1)
        {
            Log.Error($"[ExceptionWindow][Queue] Failed to enqueue exception dialog window", ex1);
            try
            {
                ShowFallbackDialog(exceptionDialogConfig);
            }
            catch (Exception ex2)
            {
                Log.Error("[ExceptionWindow][CriticalFailure] Failed to start backup showDialog method", ex2);
            }
        }
    }

    private void ShowExceptionWindow(ExceptionDialogConfig exceptionDialogConfig)
    {
        CloseController closeController;
        ExceptionDialogViewModel viewModel;
        try
        {
            // Application.Current is null when no WPF Application exists, and then the dialog is
            // shown on the calling thread without marshalling.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && dispatcher.CheckAccess() == false)
            {
                Log.Warn("[ExceptionWindow][Thread] Cannot use WPF dispatcher - WPF Application is not running (WPF thread by default is STA thread)");
                // Invoke is synchronous, so the caller blocks until the re-entered call, which now
                // passes CheckAccess, has shown and closed the dialog. An exception from that call
                // comes back out of Invoke into the outer catch.
                dispatcher.Invoke(() => ShowExceptionWindow(exceptionDialogConfig), DispatcherPriority.Send);
                Log.Debug(() => "[ExceptionWindow] Exception: " + exceptionDialogConfig.Exception.Message);
                return;
            }
            Log.Info(() => "[ExceptionWindow] Acquiring named lock for exception dialog");
            // ShowDialog below is modal, so the lock is released only after the window has closed.
            using (dialogLock.Enter())
            {
                Log.Info(() => $"[ExceptionWindow] Create exception window");
                var disposable = new CompositeDisposable();
                ExceptionDialogView exceptionDialogView = null;
                try
                {
                    exceptionDialogView = new ExceptionDialogView();
                    var mainWindow = Application.Current?.MainWindow;
                    // The main window becomes the dialog's owner only when it is loaded and
                    // visible. Otherwise the dialog has no owner and is centered on the screen.
                    if (mainWindow != null && mainWindow.IsLoaded && mainWindow.IsVisible)
                    {
                        exceptionDialogView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        exceptionDialogView.Owner = mainWindow;
                    }
                    else
                    {
                        exceptionDialogView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    // Disposing the composite closes the window, so any Dispose call on it acts as
                    // the close action.
                    Disposable.Create(() =>
                    {
                        Log.Debug(() => $"[ExceptionWindow] Exception window closing");
                        exceptionDialogView.Close();
                    }).AddTo(disposable);
                    // The view model closes the dialog through closeController, which calls
                    // disposable.Dispose and so runs the Close registered above.
                    closeController = new CloseController(disposable.Dispose);
                    viewModel = viewModelFactory.Create(closeController, reportModel);
                    viewModel.Config = exceptionDialogConfig;
                    exceptionDialogView.DataContext = viewModel;
                    exceptionDialogView.ShowDialog();
                }
                catch (Exception ex)
                {
                    // Logs the failure, closes the window if it was created, and rethrows so that
                    // ShowDialog can try the fallback.
                    LogExtensions.HandleException(Log, new ApplicationException("Exception dialog for user failed to show", ex));
                    exceptionDialogView?.Close();
                    throw;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure from the block above, including one rethrown by the inner catch or
            // surfaced by dispatcher.Invoke, is logged again here before it propagates.
            LogExtensions.HandleException(Log, new ApplicationException("Should-be unreachable path, exception window thread failed", ex));
            throw;
        }
    }
}
