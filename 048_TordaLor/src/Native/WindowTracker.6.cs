/*
 * Three IWindowTrackerMatcher predicates decide which window handles pass: this process's own
 * windows, own windows that are layered, or any window.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using DynamicData;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Short-circuit means the extended-style flag is read only for own windows; a foreign
        // layered window fails.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Ignores the handle entirely.
        return true;
    }
}
