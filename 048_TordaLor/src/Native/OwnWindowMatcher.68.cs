/*
 * Matches windows by ownership alone, delegating the whole decision to the handle's IsOwnWindow
 * check.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Security;
using System.Windows.Threading;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Unlike the layered matcher, window styles are ignored; any own window matches.
        return windowHandle.IsOwnWindow();
    }
}
