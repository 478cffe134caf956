/*
 * Accepts every window handle passed to it, applying no filtering at all.
 */
namespace TordaLor.Native;

internal sealed class MatchAllMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle) => true;
}
