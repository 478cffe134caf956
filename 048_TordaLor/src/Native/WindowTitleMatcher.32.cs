/*
 * Decides whether a window matches by passing its Title to the injected string matcher, so which
 * titles count as a match depends entirely on that matcher's rule.
 */
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Microsoft.Extensions.DependencyInjection;
using PInvoke;
using TordaLor.Audio;
using TordaLor.Native;
using TordaLor.Prism;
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
