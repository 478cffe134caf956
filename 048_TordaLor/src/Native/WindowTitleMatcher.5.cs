/*
 * Decides whether a window matches by passing its title to the injected string matcher and
 * returning that matcher's answer unchanged.
 */
using TordaLor.WinApi;

using System.Runtime.Versioning;

using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTitleMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return stringMatcher.IsMatch(windowHandle.Title);
    }
}
