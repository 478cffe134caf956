/*
 * Shows a modal exception dialog for an ExceptionDialogConfig. Calls from a thread other than the
 * application's dispatcher are re-invoked on that dispatcher at Send priority. A named lock held
 * until the dialog closes keeps only one dialog open at a time. The window is centered on the main
 * window when that window is loaded and visible, and on the screen otherwise. A close controller
 * disposes a composite token, and that disposal closes the window. When showing fails, ShowDialog
 * logs the error and calls StopWorkingThreads instead of letting the exception escape.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI;

internal sealed partial class ExceptionDialogPresenter : DisposableReactiveObject, IExceptionDialogDisplayer
{
    private readonly TordaLor.Modularity.IAppArguments appArguments;
    private readonly IExceptionDialogViewModel exceptionDialogViewModel;
    /// <summary>
    /// Builds the dialog's view model from the close controller and the injected
    /// exceptionDialogViewModel.
    /// </summary>
    private readonly TordaLor.Prism.IFactory<ExceptionDialogViewModel, TordaLor.Scaffolding.ICloseController, IExceptionDialogViewModel> viewModelFactory;
    private readonly System.Reactive.Disposables.SerialDisposable activeDialog;
    /// <summary>
    /// Held for the whole time a dialog is open, so concurrent callers queue behind it.
    /// </summary>
    private readonly TordaLor.Services.NamedLock dialogLock;
    private static readonly IFluentLog Log = typeof(ExceptionDialogPresenter).PrepareLogger();

    /// <summary>
    ///     Displays exception dialog
    /// </summary>
    public void ShowDialog(ExceptionDialogConfig exceptionConfig)
    {
        // ShowDialog never throws. A failure to show leads to StopWorkingThreads, and a failure
        // there is only logged.
        try
        {
            ShowDialogInternal(exceptionConfig);
        }
        catch (Exception exception)
        {
            Log.Error("Exception occured while invoking uncaught exception dialog", exception);
            try
            {
                StopWorkingThreads(exceptionConfig);
            }
            catch (Exception closeException)
            {
                Log.Error("Failed to close application after uncaught exception occured", closeException);
            }
        }
    }

    private void ShowDialogInternal(ExceptionDialogConfig exceptionConfig)
    {
        try
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null)
            {
                // check that we're running from the same thread as Application instance
                if (dispatcher.CheckAccess())
                {
                    // main thread is free, so new window could be showed
                }
                else
                {
                    Log.Warn($"Could not attach thread straight to main thread (Dispatcher = {dispatcher})");
                    // Invoke blocks the calling thread until the nested call returns. Because the
                    // dialog is modal, that happens only after it closes. On the dispatcher thread
                    // CheckAccess passes, so the nested call reaches the lock.
                    dispatcher.Invoke(() => ShowDialogInternal(exceptionConfig), DispatcherPriority.Send);
                    Log.Debug(() => $"Exception dialog was shown via main thread: {exceptionConfig.Exception.Message}");
                    return;
                }
            }
            Log.Info(() => $"[DialogService] Waiting for lock: {dialogLock}");
            // The using declaration releases the lock only when this method returns, which is
            // after the modal dialog closes.
            using var _ = dialogLock.Enter();
            Log.Info(() => $"Got {dialogLock}");

            var closeToken = new CompositeDisposable();
            Window exceptionPage = null;
            try
            {
                exceptionPage = new ExceptionDialogView();
                var owner = Application.Current?.MainWindow;
                if (owner != null && owner.IsLoaded && owner.IsVisible)
                {
                    // open within windows bounds
                    exceptionPage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    exceptionPage.Owner = owner;
                }
                else
                {
                    // open as a separate window
                    exceptionPage.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                // Closing the window is tied to the disposal of closeToken. CompositeDisposable
                // runs its members only once, so repeated close requests close the window a single
                // time.
                Disposable.Create(() =>
                {
                    Log.Debug(() => "Closing exception dialog");
                    exceptionPage.Close();
                }).AddTo(closeToken);

                var controller = new CloseController(() => closeToken.Dispose());
                
                var exceptionPageConfig = viewModelFactory.Create(controller, exceptionDialogViewModel);
                exceptionPageConfig.Config = exceptionConfig;
                exceptionPage.DataContext = exceptionPageConfig;
                // Blocks until the window is closed, either by the user or through the controller.
                exceptionPage.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.HandleException(new ApplicationException("Failed to show exception dialog", ex));
                // A window that was created but failed while being set up or shown is closed
                // before the exception is rethrown.
                exceptionPage?.Close();
                throw;
            }
        }
        catch (Exception ex)
        {
            // Also catches failures from the dispatcher hop and from waiting for the lock, and
            // rethrows them to ShowDialog.
            Log.HandleException(new ApplicationException("Failed to show exception dialog", ex));
            throw;
        }
    }
}
