/*
 * Decides whether a tracked window matches by testing its current title against an injected string
 * matcher.
 */
using Meziantou.Framework.Win32;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }
    
    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}
