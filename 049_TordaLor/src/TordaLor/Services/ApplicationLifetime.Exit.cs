/*
 * Runs the application's exit sequence behind a lock-guarded flag, so only the first Exit call
 * goes on to shut down. Exit stops the WPF application on its dispatcher thread through
 * StopMainWindow. It then starts a background watchdog that calls Terminate(-1) if the process is
 * still running after five seconds. Any exception while stopping also leads to Terminate(-1).
 * ReportIsLoaded marks startup as complete once and releases the monitor file lock.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty", Justification = "Fody PropertyChanged")]
internal sealed partial class ApplicationLifetime : DisposableReactiveObject, IApplicationAccessor, INotifyPropertyChanged
{
    private static readonly IFluentLog Log = typeof(ApplicationLifetime).PrepareLogger();
    private static readonly Process CurrentProcess = Process.GetCurrentProcess();
    private static readonly TimeSpan ProcessExitTimeout = TimeSpan.FromSeconds(5);

    private readonly IAppArguments appArguments;
    private readonly Application app;
    private readonly FileLock trackerLock;
    private readonly FileLock monitorLock;
    /// <summary>
    /// Handed out as WhenTerminate typed as IObservable, so subscribers only see the observable
    /// side.
    /// </summary>
    private readonly ISubject<int> whenTerminate = new Subject<int>();

    private bool isLoaded;
    private readonly bool lastExitWasGraceful;
    private readonly bool lastLoadWasSuccessfull;

    public bool IsLoaded => isLoaded;

    public bool LastExitWasGraceful => lastExitWasGraceful;
    public bool LastLoadWasSuccessful => lastLoadWasSuccessfull;

    public void ReportIsLoaded()
    {
        // A second call throws, so the monitor lock is disposed only once here.
        if (IsLoaded)
        {
            throw new InvalidOperationException("Application was already reported as Loaded");
        }
            
        Log.Info("Application is reported as loaded");
        isLoaded = true;
        monitorLock.Dispose();
    }
        
    public IObservable<int> WhenExit { get; }

    public IObservable<int> WhenTerminate => whenTerminate;

    public bool IsExiting { get; private set; }

    public void Exit()
    {
        Log.Info(() => "Exiting");
        // Locking on the Application instance makes the check-and-set of IsExiting atomic, so
        // concurrent Exit calls shut down only once and later callers log a warning and return.
        lock (app)
        {
            if (IsExiting)
            {
                Log.Warn("Duplicate Exit command detected, breaking");
                return;
            }

            IsExiting = true;
        }

        try
        {
            // Throws when called off the dispatcher thread, and the catch below turns that into
            // Terminate(-1).
            StopMainWindow();
                    
            Log.Info($"Monitor lock requested, waiting {ProcessExitTimeout}");
            // Normal shutdown is expected to end the process during this wait, which runs off the
            // dispatcher thread; reaching the end of the wait means it did not exit in time.
            new Thread(() =>
            {
                // IsBackground keeps this watchdog from holding the process open, so a completed
                // shutdown ends it before the wait finishes.
                Thread.Sleep(ProcessExitTimeout);
                Log.Warn("Process did not exit in time");
                // A timeout is handled the same way as a failed stop, by terminating with -1.
                Log.Warn("Force exit due to error", new TordaLor.Scaffolding.InvalidStateException("Exit Monitor lock was not released"));
                Terminate(-1);
            }) { IsBackground = true }.Start();
        }
        catch (Exception ex)
        {
            Log.Warn("Force exit due to error", ex);
            Terminate(-1);
        }
    }

    private void StopMainWindow()
    {
        if (!app.CheckAccess())
        {
            throw new InvalidOperationException("Application must be stopped on its dispatcher thread");
        }

        Log.Info(() => "Closing tray icon");
        // Closing the main window is relied on only when shutdown is tied to it and the window is
        // loaded; otherwise Shutdown(0) is called explicitly.
        if (app.MainWindow != null && app.ShutdownMode == ShutdownMode.OnMainWindowClose && app.MainWindow.IsLoaded)
        {
            Log.Info(() => $"App.ShutdownMode is {app.ShutdownMode}, closing the MainWindow");
            app.MainWindow.Close();
            return;
        }

        Log.Info(() => "Shutting down the application");
        app.Shutdown(0);
    }
}
