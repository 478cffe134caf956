/*
 * Tests a window against a text rule using only its title. IsMatch reads the handle's Title and
 * passes it to the injected string matcher, returning that matcher's answer unchanged, so all
 * matching behaviour lives in that matcher.
 */
using PInvoke;
using TordaLor.Scaffolding;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Runtime.ExceptionServices;
using Color = System.Windows.Media.Color;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;
using Brushes = System.Windows.Media.Brushes;
using Rect = System.Drawing.Rectangle;
using DrawSize = System.Drawing.Size;
using DynamicData;
using System.Reactive.Disposables;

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
