/*
 * Supplies a window-tracker matcher that accepts any window handle without inspecting it, so
 * nothing is filtered out.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Security;
using System.Windows.Threading;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
