/*
 * Window matcher that accepts every handle regardless of its properties.
 */
using PInvoke;

namespace TordaLor.Native;

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle poeWindowHandle)
    {
        return true;
    }
}
