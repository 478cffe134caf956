/*
 * Holds the current foreground window handle as a reactive property; assigning it raises a change
 * notification only when the handle differs.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DynamicData;
using PInvoke;
using TordaLor;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class ForegroundWindowTracker(
    IMainThreadScheduler mainThreadScheduler,
    ISharedResourceFactory sharedResourceFactory,
    IWindowTracker windowTracker,
    IWindowHandleProvider windowHandleProvider) : DisposableReactiveObjectWithLogger, IForegroundWindowTracker
{
    /// <summary>
    /// A 250 millisecond interval, shared by all instances.
    /// </summary>
    private static readonly TimeSpan TimeThrottling = 250.Milliseconds();
    
    private IWindowHandle foregroundWindow;
    public IWindowHandle ForegroundWindow
    {
        get => foregroundWindow;
        // Only this class can assign the handle, so outside code can only read it and observe
        // changes.
        private set => this.RaiseAndSetIfChanged(ref foregroundWindow, value);
    }
}
