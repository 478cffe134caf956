/*
 * Accepts every window for which IsOwnWindow returns true, with no style check.
 */
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle w)
    {
        return w.IsOwnWindow();
    }
}
