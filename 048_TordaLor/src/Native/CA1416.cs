/*
 * Wraps raw window handles in handle objects, tests a window's title against a supplied string
 * matcher, and caches event-hook wrappers so that equal hook arguments share one wrapper built by
 * an inner factory.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Web;
using System.Windows;
using System.Collections.Concurrent;
using Unity;

#region @TordaLor.Native
namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(nint windowHandle)
        {
            // Each call builds a new wrapper with no lookup, so two calls with the same handle
            // return distinct objects.
            return new WindowHandle(windowHandle);
        }
    }
}
#endregion

#region @TordaLor.Native
namespace TordaLor.Native
{
    internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher titleMatcher;
        public WindowTitleMatcher(IStringMatcher titleMatcher)
        {
            this.titleMatcher = titleMatcher;
        }

        public bool IsMatch(IWindowHandle window)
        {
            // The title is read at match time, so the result follows the window's current title.
            return titleMatcher.IsMatch(window.Title);
        }
    }
}
#endregion

#region @TordaLor.Native
namespace TordaLor.Native
{
    internal sealed class CachingWinEventHookWrapperFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
        /// <summary>
        /// Entries are keyed by the arguments' equality, so equal arguments share one wrapper.
        /// </summary>
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
        public CachingWinEventHookWrapperFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory) {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Under concurrent calls with the same key, CreateHook may run more than once, but
            // only one result is stored and every caller gets that one.
            return hooksByArguments.GetOrAdd(arguments, new Func<WinEventHookArguments, IWinEventHookWrapper>(CreateHook));
        }

        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }
    }
}
#endregion
