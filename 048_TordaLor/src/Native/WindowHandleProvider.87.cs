/*
 * Provides three window helpers: one wraps a raw handle in a window object, one matches windows by
 * comparing their title through an injected string matcher, and one caches win-event hooks so that
 * equal arguments share a single hook.
 */
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        // Each call returns a new wrapper, so two calls with the same handle give two distinct
        // objects.
        return new WindowHandle(handle);
    }
}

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

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments =
        new System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

    public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // GetOrAdd keys on argument equality, so equal arguments get the cached hook back; if two
        // threads ask for the same new key at once, CreateHook may run twice, but only one result
        // is stored and returned.
        return hooksByArguments.GetOrAdd(arguments, CreateHook);
    }

    private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }
}
