/*
 * Window matcher that accepts every window handle, applying no filtering of its own.
 */
using PInvoke;
using TordaLor.Scaffolding;
using WindowStyles = PInvoke.User32.WindowStyles;
using WindowStylesEx = PInvoke.User32.WindowStylesEx;

namespace TordaLor.Native;

internal sealed class GenericWindowTrackerMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        // The handle is never examined, so any handle, even null, counts as a match.
        return true;
    }
}
