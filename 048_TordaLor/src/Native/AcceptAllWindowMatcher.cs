/*
 * Matcher that accepts every window handle unconditionally, filtering nothing out.
 */
using PInvoke;
using TordaLor.Logging;

namespace TordaLor.Native;

internal sealed class AcceptAllWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
