/*
 * Accepts a handle exactly when IsOwnWindow reports true, without checking window styles.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return handle.IsOwnWindow();
    }
}
