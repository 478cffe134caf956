/*
 * Implements a window-tracker matcher that accepts a window exactly when IsOwnWindow reports it as
 * its own, whatever its styles.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using static PInvoke.User32;
using WindowsHookEx = WindowsHook.WindowsHookEx;
using static TordaLor.Native.OsHelper;
using TordaLor.WinApi;
using Unity;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Unlike OwnLayeredWindowMatcher, no extended-style check follows, so every window passing
        // IsOwnWindow matches, whether layered or not.
        return windowHandle.IsOwnWindow();
    }
}
