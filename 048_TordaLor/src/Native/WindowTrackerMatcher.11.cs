/*
 * Decides whether a window matches by testing only its title against the injected string matcher.
 */
using TordaLor.Native;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTrackerMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle) => stringMatcher.IsMatch(windowHandle.Title);
}
