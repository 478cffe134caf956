using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using DynamicData;
using ReactiveUI;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

/// <summary>
/// Follows the windows of the window list that match TargetWindow: a handle ("%handle:..%") must be equal,
/// a "_regex:" title is a case-insensitive pattern, a "_strict:" title must equal the window title, any other
/// title is a case-insensitive part of it. ActiveWindow is the match at the expression's index (zero-based).
/// </summary>
public sealed class WindowSelector : DisposableReactiveObject, IWindowSelector
{
    private readonly IWindowListProvider windowListProvider;

    public WindowSelector(IWindowListProvider windowListProvider)
    {
        this.windowListProvider = windowListProvider;

        windowListProvider.WindowList.Connect().Select(_ => Unit.Default)
            .Merge(this.WhenAnyValue(x => x.TargetWindow, x => x.WindowFilter, x => x.OnlyVisible).Select(_ => Unit.Default))
            .Subscribe(_ => UpdateMatches())
            .AddTo(Anchors);
    }

    public IWindowHandle ActiveWindow { get; private set; }

    public ImmutableArray<IWindowHandle> MatchingWindowList { get; private set; } = ImmutableArray<IWindowHandle>.Empty;

    public IObservableList<IWindowHandle> WindowList => windowListProvider.WindowList;

    public WindowMatchExpression TargetWindow { get; set; }

    public Predicate<IWindowHandle> WindowFilter { get; set; }

    public string WindowTitle
    {
        get => TargetWindow.Expression;
        set => TargetWindow = WindowMatchExpression.FromExpression(value);
    }

    public bool OnlyVisible { get; set; }

    public IWindowHandle ResolveByHandle(IntPtr hWnd) => windowListProvider.ResolveByHandle(hWnd);

    public IWindowHandle GetForegroundWindow() => windowListProvider.GetForegroundWindow();

    public bool IsIgnored(nint hWnd) => windowListProvider.IgnoredWindows.Lookup(hWnd).HasValue;

    private void UpdateMatches()
    {
        var matchParams = TargetWindow.IsEmpty ? WindowMatchParams.Empty : WindowMatchParams.FromExpression(TargetWindow);
        var filter = WindowFilter;
        var matches = matchParams.IsEmpty
            ? ImmutableArray<IWindowHandle>.Empty
            : windowListProvider.WindowList.Items
                .Where(x => x != null && (!OnlyVisible || x.IsVisible) && (filter == null || filter(x)) && IsMatch(x, matchParams))
                .ToImmutableArray();
        MatchingWindowList = matches;
        ActiveWindow = matchParams.Index < matches.Length ? matches[matchParams.Index] : null;
    }

    private static bool IsMatch(IWindowHandle window, WindowMatchParams matchParams)
    {
        if (matchParams.Handle != 0 && window.Handle != matchParams.Handle)
        {
            return false;
        }

        if (string.IsNullOrEmpty(matchParams.Title))
        {
            return matchParams.Handle != 0;
        }

        var title = window.Title ?? string.Empty;
        if (matchParams.IsRegex)
        {
            try
            {
                return Regex.IsMatch(title, matchParams.Title, RegexOptions.IgnoreCase);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        return matchParams.IsStrict
            ? string.Equals(title, matchParams.Title, StringComparison.Ordinal)
            : title.Contains(matchParams.Title, StringComparison.OrdinalIgnoreCase);
    }
}
