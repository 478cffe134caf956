/*
 * Matches exactly the windows that the handle's IsOwnWindow check accepts, with no further
 * conditions.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle potentialWindow)
    {
        return potentialWindow.IsOwnWindow();
    }
}
