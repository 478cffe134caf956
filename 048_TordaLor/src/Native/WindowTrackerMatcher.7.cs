/*
 * Decides whether a window matches by testing only its title against the injected string matcher.
 */
namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher process;

    public WindowTrackerMatcher(IStringMatcher process)
    {
        this.process = process;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return process.IsMatch(windowHandle.Title);
    }
}
