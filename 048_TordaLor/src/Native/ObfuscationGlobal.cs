/*
 * Wraps raw window handles, matches windows by title, and caches event hooks so that equal hook
 * arguments reuse one hook instead of building another.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        /// <summary>
        /// Builds a fresh wrapper on every call, so two calls with the same handle give two
        /// distinct objects.
        /// </summary>
        public IWindowHandle GetByWindowHandle(nint handle)
        {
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

        /// <summary>
        /// Only the window's title decides the match; the matching rule itself comes from the
        /// injected string matcher.
        /// </summary>
        public bool IsMatch(IWindowHandle window)
        {
            return titleMatcher.IsMatch(window.Title);
        }
    }

    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
        /// <summary>
        /// Keyed by the arguments' equality, so arguments that compare equal share one hook; this
        /// class never removes entries.
        /// </summary>
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            return hooksByArguments.GetOrAdd(arguments, CreateHook);
        }

        /// <summary>
        /// GetOrAdd calls this when no hook is stored yet for these arguments.
        /// </summary>
        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }
    }
}
