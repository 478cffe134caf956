/*
 * Shows an exception dialog modally on the UI thread. ShowDialog never lets an exception escape:
 * it calls ShowDialogCore, tries a fallback dialog if that throws, and only logs a failure of the
 * fallback. ShowDialogCore re-invokes itself on the dispatcher when called from another thread and
 * holds a named lock while the dialog is open. A close controller given to the view model disposes
 * a composite disposable whose entry closes the window.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI;

internal sealed partial class ExceptionDialogPresenter : DisposableReactiveObject, IExceptionDialogDisplayer
{
    public void ShowDialog(ExceptionDialogConfig config)
    {
        try
        {
            ShowDialogCore(config);
        }
        catch (Exception e)
        {
            Log.Error(StringResolver.Resolve(14328), e);
            try
            {
                ShowFallbackDialog(config);
            }
            catch (Exception fallbackException)
            {
                Log.Error(StringResolver.Resolve(14245), fallbackException);
            }
        }
    }

    private void ShowDialogCore(ExceptionDialogConfig config)
    {
        try
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no Application the dispatcher is null, the comparison is false, and the dialog
            // is shown on the calling thread.
            if (dispatcher?.CheckAccess() == false)
            {
                Log.Warn(StringResolver.Resolve(14236));
                // Invoke blocks until the nested call has shown and closed the dialog, and any
                // exception it throws reaches the outer catch below.
                dispatcher.Invoke(() => ShowDialogCore(config), DispatcherPriority.Send);
                Log.Debug(() => StringResolver.Resolve(14044) + config.Exception.Message);
                return;
            }

            Log.Info(() => StringResolver.Resolve(13853));
            // The handle is held until the method returns, which is after the modal dialog closes.
            using var dialogLockHandle = dialogLock.Enter();
            Log.Info(() => StringResolver.Resolve(13964));

            var disposables = new CompositeDisposable();
            Window window = null;
            try
            {
                window = new ExceptionDialogView();
                var mw = Application.Current?.MainWindow;
                // The main window becomes the owner only if it is loaded and visible, so the
                // dialog never centers on a hidden window.
                if (mw?.IsLoaded == true && mw.IsVisible == true)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = mw;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                Disposable.Create(() =>
                {
                    Log.Debug(() => StringResolver.Resolve(14435) + JsonConvert.SerializeObject(config));
                    window.Close();
                }).AddTo(disposables);

                // Disposing the composite, whether the model does it through the controller or
                // anything else does, runs the logging entry above and closes the window.
                var closeController = new CloseController(disposables.Dispose);

                var model = viewModelFactory.Create(closeController, dialogContext);
                model.Config = config;

                window.DataContext = model;
                // Blocks until the window closes.
                window.ShowDialog();
            }
            catch (Exception e)
            {
                Log.HandleException(new ApplicationException(StringResolver.Resolve(13892), e));
                // The window is null if the view's constructor threw.
                window?.Close();
                // The rethrown exception is wrapped and logged a second time by the outer catch.
                throw;
            }
        }
        catch (Exception ex)
        {
            Log.HandleException(new ApplicationException(StringResolver.Resolve(13881), ex));
            throw;
        }
    }

    private static readonly IFluentLog Log = typeof(ExceptionDialogPresenter).PrepareLogger();

    private readonly IAppArguments appArguments;

    private readonly IExceptionDialogViewModel dialogContext;

    private readonly IFactory<ExceptionDialogViewModel, ICloseController, IExceptionDialogViewModel> viewModelFactory;

    private readonly SerialDisposable activeDialogAnchor;

    private readonly NamedLock dialogLock;
}
