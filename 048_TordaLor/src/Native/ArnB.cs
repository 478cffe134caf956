/*
 * Wraps native window handles, matches windows by title, and caches WinEvent hook wrappers.
 * WindowHandleProvider builds a new WindowHandle on every call. WindowTitleMatcher passes a
 * window's current title to an injected string matcher. CachingWinEventHookFactory keeps one hook
 * wrapper per distinct arguments value and calls the inner factory only when that value is first
 * requested.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(nint windowHandle)
        {
            return new WindowHandle(windowHandle);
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
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Keys are compared by WinEventHookArguments equality. If two threads first ask for
            // the same arguments at once, CreateHook may run more than once, but only one wrapper
            // is stored and every caller receives that one.
            return hooksByArguments.GetOrAdd(arguments, CreateHook);
        }

        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }
    }
}
