/*
 * IsMatch ignores its argument and returns true for any handle.
 */
namespace TordaLor.Native;

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle rawWindowHandle)
    {
        return true;
    }
}
