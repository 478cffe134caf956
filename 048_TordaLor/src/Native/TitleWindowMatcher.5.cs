/*
 * Decides whether a tracked window matches by passing the window's title to an injected string
 * matcher, which holds the whole matching rule.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TordaLor.Native;

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public TitleWindowMatcher(IStringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return matcher.IsMatch(windowHandle.Title);
    }
}
