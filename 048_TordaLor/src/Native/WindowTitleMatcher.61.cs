/*
 * Decides whether a tracked window matches by passing its current title to an injected string
 * matcher, which holds the whole matching rule.
 */
using PropertyBinder;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher processMatcher;

    public WindowTitleMatcher(IStringMatcher processMatcher)
    {
        this.processMatcher = processMatcher;
    }

    public bool IsMatch(IWindowHandle window)
    {
        return processMatcher.IsMatch(window.Title);
    }
}
