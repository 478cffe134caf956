/*
 * Window tracker filter that accepts every handle, so nothing is excluded.
 */
namespace TordaLor.Native;

internal sealed class EveryWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return true;
    }
}
