/*
 * Decides whether a tracked window matches by passing that window's current title to an injected
 * string matcher and returning its answer unchanged.
 */
using System.Collections.Concurrent;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public TitleWindowMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return stringMatcher.IsMatch(windowHandle.Title);
    }
}
