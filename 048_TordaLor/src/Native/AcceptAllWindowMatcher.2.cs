/*
 * Window matcher that accepts every handle without inspecting it.
 */
namespace TordaLor.Native;

internal sealed class AcceptAllWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
