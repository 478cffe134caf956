/*
 * Matches any tracked window for which IsOwnWindow is true, whatever its styles.
 */
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}
