/*
 * Decides whether a tracked window matches by passing its current title to the injected string
 * matcher, so all matching rules live in that matcher.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace TordaLor.Native;

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;
        
    public TitleWindowMatcher(IStringMatcher matchTitle)
    {
        titleMatcher = matchTitle;
    }

    public bool IsMatch(IWindowHandle hWnd)
    {
        return titleMatcher.IsMatch(hWnd.Title);
    }
}
