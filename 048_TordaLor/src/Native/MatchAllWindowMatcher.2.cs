/*
 * Accepts every window handle without filtering.
 */
using TordaLor.Scaffolding;
using DynamicData;
using PInvoke;
using PropertyBinder;
using TordaLor;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Windows.Threading;

namespace TordaLor.Native;

internal sealed class MatchAllWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // The handle is never inspected, so any argument, even null, returns true.
        return true;
    }
}
