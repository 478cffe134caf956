/*
 * Adapts a plain string matcher to window matching by testing only the window title; the window
 * handle and process id are ignored.
 */
using System;
using System.Reactive.Linq;
using PInvoke;

namespace TordaLor.Native;

internal sealed class StringWindowTrackerMatcher : IWindowTrackerMatcher
{
private readonly IStringMatcher stringMatcher;
public StringWindowTrackerMatcher(IStringMatcher stringMatcher)
{
this.stringMatcher = stringMatcher;
}

public bool IsMatch(string title, nint hwnd, int processId)
{
return this.stringMatcher.IsMatch(title);
}
}
