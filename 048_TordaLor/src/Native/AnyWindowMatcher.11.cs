/*
 * Implements a window-tracker matcher that accepts every window handle it is given, so a tracker
 * using it applies no filtering.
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

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Returns true without reading the handle, so the result never depends on its state, and a
        // null argument is also accepted.
        return true;
    }
}
