using System;
using System.IO;
using System.Reactive.Linq;
using System.Windows;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed partial class ApplicationLifetime
{
    public ApplicationLifetime(Application app, IAppArguments appArguments)
    {
        this.app = app;
        this.appArguments = appArguments;

        // The tracker file lives while the process runs and goes on a normal exit; the monitor
        // file lives until the application reports itself loaded. Both are created by TrackRun.
        trackerLock = new FileLock(new FileInfo(Path.Combine(appArguments.AppDataDirectory, ".running.lock")));
        monitorLock = new FileLock(new FileInfo(Path.Combine(appArguments.AppDataDirectory, ".loading.lock")));
        lastExitWasGraceful = !trackerLock.ExistedBefore;
        lastLoadWasSuccessfull = !monitorLock.ExistedBefore;
        Log.Info($"Application lifetime started, last exit was graceful: {lastExitWasGraceful}, last load was successful: {lastLoadWasSuccessfull}");

        WhenExit = Observable
            .FromEventPattern<ExitEventHandler, ExitEventArgs>(h => app.Exit += h, h => app.Exit -= h)
            .Select(x => x.EventArgs.ApplicationExitCode)
            .Publish()
            .RefCount();

        WhenExit.Subscribe(exitCode =>
        {
            Log.Info($"Application exited with code {exitCode}");
            IsExiting = true;
            trackerLock.Dispose();
        }).AddTo(Anchors);
    }

    public string ApplicationName => appArguments.AppName;

    /// <summary>
    /// Marks this process as the running instance, for the next run to see how this one ended.
    /// </summary>
    public void TrackRun()
    {
        trackerLock.Acquire();
        monitorLock.Acquire();
    }

    public void Terminate(int exitCode)
    {
        Log.Warn($"Terminating application with exit code {exitCode}");
        IsExiting = true;
        whenTerminate.OnNext(exitCode);
        Environment.Exit(exitCode);
    }
}
