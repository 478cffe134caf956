using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows;
using Application = System.Windows.Application;

namespace TordaLor.Services;

internal sealed partial class SingleInstanceGuard
{
    /// <summary>
    /// False when another process holds the mutex; that process has been asked to show itself.
    /// </summary>
    public bool IsFirstInstance { get; private set; }

    /// <summary>
    /// Opens the named mutex. The first instance also listens on a named event, set by every later
    /// instance, and brings its main window to the front when it is set.
    /// </summary>
    private IDisposable PrepareEventObservable(string mutexId, IApplicationAccessor applicationAccessor, Application application)
    {
        var mutex = new Mutex(false, mutexId, out var createdNew);
        IsFirstInstance = createdNew;
        var activationEventName = $"{mutexId}-activate";
        if (!createdNew)
        {
            Log.Warn($"Another instance holds mutex {mutexId}, asking it to activate");
            if (EventWaitHandle.TryOpenExisting(activationEventName, out var existingEvent))
            {
                using (existingEvent)
                {
                    existingEvent.Set();
                }
            }

            return mutex;
        }

        Log.Info($"Acquired single instance mutex {mutexId}");
        var activationEvent = new EventWaitHandle(false, EventResetMode.AutoReset, activationEventName);
        var registration = ThreadPool.RegisterWaitForSingleObject(
            activationEvent,
            (_, _) => application.Dispatcher.BeginInvoke(() => ActivateMainWindow(application, applicationAccessor)),
            null,
            Timeout.Infinite,
            false);
        return Disposable.Create(() =>
        {
            registration.Unregister(null);
            activationEvent.Dispose();
            mutex.Dispose();
        });
    }

    private static void ActivateMainWindow(Application application, IApplicationAccessor applicationAccessor)
    {
        var mainWindow = application.MainWindow;
        if (mainWindow == null || applicationAccessor.IsExiting)
        {
            return;
        }

        Log.Info("Another instance asked to activate the main window");
        if (mainWindow.WindowState == WindowState.Minimized)
        {
            mainWindow.WindowState = WindowState.Normal;
        }

        mainWindow.Show();
        mainWindow.Activate();
    }

    private string SelectTerminateMessage(int exitCode)
    {
        return $"Application is terminated with exit code {exitCode}, releasing mutex {MutexId}";
    }

    private void HandleTerminateRequest(string message)
    {
        Log.Info(message);
        Dispose();
    }
}
