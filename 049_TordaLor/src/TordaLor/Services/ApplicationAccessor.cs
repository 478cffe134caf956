/*
 * Wraps the WPF Application to request a shutdown once, watch for its Exit event and report
 * whether an exit is under way. Exit has to be called on the UI thread. It closes the main window
 * or calls Shutdown, then waits for the Exit event. Every path past the once-only check ends in
 * Environment.Exit(0) unless the process ends first. IsExiting raises change notifications and is
 * set both by Exit and by OnExit.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ApplicationAccessor : DisposableReactiveObject, IApplicationAccessor
{
    private static readonly IFluentLog Log = typeof(ApplicationAccessor).PrepareLogger();

    private static readonly TimeSpan TimeoutDelay = TimeSpan.FromSeconds(10);

    private readonly Application application;
    private readonly IObservable<ExitEventArgs> whenExit;

    private bool isExiting;

    public IObservable<Unit> WhenExit => whenExit.ToUnit();

    public bool IsExiting
    {
        get => isExiting;
        private set => RaiseAndSetIfChanged(ref isExiting, value);
    }

    private void AddExitHandler(ExitEventHandler action)
    {
        application.Exit += action;
    }

    private void RemoveExitHandler(ExitEventHandler action)
    {
        application.Exit -= action;
    }

    /// <summary>
    /// Locking on the application object with the IsExiting flag lets only the first caller, even
    /// across threads, proceed; any later call logs a warning and returns at once.
    /// </summary>
    public async Task Exit()
    {
        Log.Debug($"Exit of application requested (IsExiting: {IsExiting})");
        lock (application)
        {
            if (IsExiting)
            {
                Log.Warn($"Exit of application already requested - skipping attempt to 'Exit'");
                return;
            }

            IsExiting = true;
        }

        try
        {
            // A call from another thread throws here, and the catch below turns that into an
            // immediate Environment.Exit(0).
            if (!application.CheckAccess())
            {
                throw new InvalidOperationException($"Exit can be issued only on UI thread");
            }

            Log.Debug($"Exiting application (ShutdownMode: {application.ShutdownMode}, MainWindow: { application.MainWindow})");

            // With ShutdownMode.OnMainWindowClose, closing the main window is what starts the
            // shutdown; in any other case Shutdown(0) is called directly.
            if (application.MainWindow != null && application.ShutdownMode == ShutdownMode.OnMainWindowClose)
            {
                Log.Debug($"Closing MainWindow {application.MainWindow}");
                application.MainWindow.Close();
            }
            else
            {
                Log.Debug($"Exit code for the entire application: 'ShutdownMode.OnMainWindowClose'");
                application.Shutdown(0);
            }

            Log.Info($"Waiting application to gracefully exit, timeout: {TimeoutDelay}");
            // If no Exit event arrives within 10 seconds, Timeout makes this await throw, and the
            // catch forces the process to exit.
            var exitArgs = await whenExit.Take(1).Timeout(TimeoutDelay);
            Log.Info($"Exit event received: {exitArgs.ApplicationExitCode}");

            // Reaching this line means the Exit event fired but the process is still running.
            // After another 10 seconds the exception below is caught and forces the exit, so the
            // worst case is about 20 seconds.
            await Task.Delay(TimeoutDelay);
            
            Log.Warn($"Application did not exit gracefully before timeout, force-closing from Task");
            throw new ApplicationException("Application did not exit gracefully");
        }
        catch (Exception ex)
        {
            Log.Warn("Exception during app.Exit", ex);   
            Environment.Exit(0);
        }
    }

    /// <summary>
    /// Marks the accessor as exiting and logs the exit code taken from the event arguments.
    /// </summary>
    private void OnExit(ExitEventArgs args)
    {
        Log.Info($"Application exiting, Exit code: {args.ApplicationExitCode}");
        IsExiting = true;
    }
}
