using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Threading;
using PInvoke;

namespace TordaLor.Native;

/// <summary>
/// Installs the WinEvent hook described by its arguments on a thread of its own that pumps messages
/// (an out-of-context hook is called back through that thread's message loop). The hook is installed
/// on the first subscription and removed after the last one ends.
/// </summary>
internal sealed class WinEventHookWrapper : IWinEventHookWrapper
{
    private readonly WinEventHookArguments arguments;

    public WinEventHookWrapper(WinEventHookArguments arguments)
    {
        this.arguments = arguments;
        WhenWindowEventTriggered = Observable.Create<WinEventHookData>(Listen).Publish().RefCount();
    }

    public IObservable<WinEventHookData> WhenWindowEventTriggered { get; }

    private IDisposable Listen(IObserver<WinEventHookData> observer)
    {
        Dispatcher dispatcher = null;
        var ready = new ManualResetEventSlim();
        var thread = new Thread(() =>
        {
            // The delegate must stay referenced for as long as the hook exists.
            User32.WinEventProc callback = (hook, eventType, hwnd, idObject, idChild, eventThread, eventTime) =>
                observer.OnNext(new WinEventHookData(eventType, hwnd));
            var hookHandle = User32.SetWinEventHook(arguments.EventMin, arguments.EventMax, IntPtr.Zero, callback, 0, 0, arguments.Flags);
            dispatcher = Dispatcher.CurrentDispatcher;
            ready.Set();
            if (hookHandle == IntPtr.Zero)
            {
                observer.OnError(new InvalidOperationException($"Failed to install WinEvent hook {arguments}, error: {Kernel32.GetLastError()}"));
                return;
            }

            Dispatcher.Run();
            User32.UnhookWinEvent(hookHandle);
            GC.KeepAlive(callback);
        })
        {
            IsBackground = true,
            Name = $"WinEventHook {arguments.EventMin}..{arguments.EventMax}",
        };
        thread.Start();
        ready.Wait();
        return System.Reactive.Disposables.Disposable.Create(() => dispatcher.InvokeShutdown());
    }
}
