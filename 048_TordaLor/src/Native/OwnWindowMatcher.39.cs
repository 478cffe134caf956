/*
 * A window tracker matcher that accepts exactly the handles for which IsOwnWindow returns true,
 * with no style check.
 */
using System.Reactive.Linq;
using TordaLor.Extensions.Hooks;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PropertyBinder;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}
