/*
 * Tracks whether the WPF application has finished loading and runs its shutdown. Exit sets an
 * exiting flag under a lock on the Application object, so only the first request goes ahead.
 * ExitInternal then either closes the main window or calls Shutdown(0). A background watchdog
 * thread calls Terminate(-1) if the process is still alive after MaxExitTime. Any exception while
 * starting the exit also falls back to Terminate(-1).
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Threading;

namespace TordaLor.Services;

internal sealed partial class ApplicationLifetime: DisposableReactiveObject, IApplicationAccessor
{
    private static readonly Process CurrentProcess;
    private static readonly IFluentLog Log;
    private static readonly TimeSpan MaxExitTime;
    private readonly IAppArguments appArguments;
    private readonly Application application;
    private readonly FileLock lockerFile;
    private readonly FileLock lockerFileNoMemory;
    private readonly ISubject<int> terminateSubject;
    private bool appIsLoaded;
    private readonly bool lastExitWasGraceful;
    private readonly bool lastLoadWasSuccessful;
    private readonly IObservable<int> WhenExitEvent;
    private bool isExiting;

    public bool IsLoaded => appIsLoaded;

    public bool LastExitWasGraceful => lastExitWasGraceful;

    public bool LastLoadWasSuccessful => lastLoadWasSuccessful;

    /// <summary>
    /// Can succeed only once: appIsLoaded is never reset here, so a second call finds IsLoaded true
    /// and throws.
    /// </summary>
    public void ReportIsLoaded()
    {
        if (IsLoaded)
        {
            throw new InvalidOperationException("App loaded flag must be reported only once, please refer to the application lifecycle documentation");
        }
        Log.Info($"App is loaded, clearing lock files");
        appIsLoaded = true;
    }
    
    public IObservable<int> WhenExit => WhenExitEvent;
    public IObservable<int> WhenTerminate => terminateSubject;

    public bool IsExiting => isExiting;

    public void Exit()
    {
        Log.Info($"[AppKiller] Exit request received");
        var application = this.application;
        // The lock on the shared Application instance makes checking and setting isExiting one
        // atomic step. Of two concurrent Exit calls, only one proceeds; the other logs a warning
        // and returns.
        lock (application)
        {
            if (IsExiting)
            {
                Log.Warn($"[AppKiller] Exit was already requested and accepted, skipping");
                return;
            }
            isExiting = true;   
        }
        // If ExitInternal throws, for example when called off the UI thread, the outer catch
        // terminates with -1 at once. isExiting stays true, so later Exit calls are skipped.
        try
        {
            ExitInternal();
            Log.Info($"[AppKiller] Exit thread initiated, max allowed exit time {MaxExitTime}");
            // If the process is still running after MaxExitTime, the throw below (on a background
            // thread, so the dispatcher stays free) sends control to a catch that forces Terminate(-1).
            var exitWatchdog = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(MaxExitTime);
                    Log.Warn($"[AppKiller] Application did not manage to exit in allowed time, forcing kill right now");
                    throw new InvalidStateException(StringResolver.Resolve(5776));
                }
                catch (Exception e)
                {
                    Log.Warn($"Exit finished with error", e);
                    Terminate(-1);
                }
            }) { IsBackground = true };
            // IsBackground means the watchdog does not keep the process alive, so a shutdown that
            // finishes in time ends the thread too.
            exitWatchdog.Start();
        }
        catch (Exception e)
        {
            Log.Warn($"Exit finished with error", e);
            Terminate(-1);
        }
    }

    private void ExitInternal()
    {
        if (!application.CheckAccess())
        {
            throw new InvalidOperationException($"Attempting to initiate closing in a non-UI thread");
        }
        Log.Info($"[AppKiller] Exit thread initialized {Application.Current?.ShutdownMode}");
        
        var mainWindow = application.MainWindow;
        
        switch (application.ShutdownMode)
        {
            // The main window is closed only under OnMainWindowClose with a loaded main window,
            // which lets closing it end the app. Every other case, such as OnExplicitShutdown or
            // an unloaded window, falls through to Shutdown(0).
            case ShutdownMode.OnMainWindowClose when mainWindow is {} && mainWindow.IsLoaded:
                Log.Info($"[AppKiller] Closing main window forcibly, exiting right away");
                mainWindow?.Close();
                return;
            default:
                break;
        }
        
        Log.Info(() => "[AppKiller] Exit: exiting with code 0");
        application.Shutdown(0);
    }
}
