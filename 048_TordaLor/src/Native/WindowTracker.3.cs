/*
 * Turns raw window handles into handle objects and tests a window by passing its title to a string
 * matcher.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Logging;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Prism;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        // Each call builds a new object, so two calls with the same handle never return the same
        // instance.
        return new WindowHandle(windowHandle);
    }
}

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
