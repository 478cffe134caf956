/*
 * Decides whether a tracked window matches by passing its title to an injected string matcher, so
 * the matching rule itself lives entirely in that matcher.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;
using PInvoke;
using TordaLor.Bindings;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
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
        // The title is fetched on each call; nothing is cached here.
        return stringMatcher.IsMatch(windowHandle.Title);
    }
}
