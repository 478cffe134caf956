/*
 * Window matcher that accepts a handle exactly when IsOwnWindow is true, without checking window
 * styles.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle poeWindowHandle)
    {
        return poeWindowHandle.IsOwnWindow();
    }
}
