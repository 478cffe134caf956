/*
 * Matches window handles for which IsOwnWindow returns true, with no style check.
 */
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}
