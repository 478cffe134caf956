/*
 * Window tracker matcher that accepts every window handle unconditionally.
 */
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class EmptyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hwnd)
    {
        // The handle is never inspected, so null also matches.
        return true;
    }
}
