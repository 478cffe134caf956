/*
 * A window tracker matcher that accepts every handle, so a tracker using it filters nothing out.
 */
using System.Reactive.Linq;
using TordaLor.Extensions.Hooks;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PropertyBinder;

namespace TordaLor.Native;

internal sealed class AlwaysMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
