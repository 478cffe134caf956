/*
 * Wraps raw native handles as window objects, matches windows by title through an injected string
 * matcher, and caches hook wrappers so each distinct set of hook arguments yields one shared
 * instance.
 */
using System.Collections.Concurrent;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(nint windowHandle)
        {
            // Each call creates a new wrapper, even for a handle seen before.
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
        public bool IsMatch(IWindowHandle window)
        {
            return this.stringMatcher.IsMatch(window.Title);
        }
    }
    internal sealed class CachingWinEventHookFactory : Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
        /// <summary>
        /// Keys are compared by argument equality, and entries are never removed.
        /// </summary>
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
        public CachingWinEventHookFactory(Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
        {
            this.factory = factory;
        }
        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // If first calls race, the inner factory may run more than once, but every caller gets
            // the single stored result.
            return cache.GetOrAdd(arguments, arg => factory.Create(arg));
        }
    }
}
