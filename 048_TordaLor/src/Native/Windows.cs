/*
 * Wraps raw Win32 window and monitor handles in wrapper objects, matches windows by title through
 * an injected string matcher, and caches WinEvent hook wrappers by their arguments. A window's
 * monitor is found with MonitorFromWindow, then wrapped the same way as a raw monitor handle. The
 * inner hook factory runs only when no hook is stored for equal arguments.
 */
using System;
using System.Collections.Concurrent;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.Wpf.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        /// <summary>
        /// Each call builds a new wrapper, so two calls with the same handle give distinct objects.
        /// </summary>
        public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
        {
            return new WindowHandle(windowHandle);
        }

        public IMonitorHandle GetByMonitorHandle(IntPtr monitorHandle)
        {
            return new MonitorHandle(monitorHandle);
        }

        public IMonitorHandle GetMonitorByWindowHandle(IntPtr windowHandle)
        {
            // MONITOR_DEFAULTTONEAREST returns the closest monitor when the window lies on none,
            // rather than a null handle.
            var monitorHandle = User32.MonitorFromWindow(windowHandle, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            return GetByMonitorHandle(monitorHandle);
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

    internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        /// <summary>
        /// Entries are never removed, so cached hooks live as long as this factory.
        /// </summary>
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

        public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Equal arguments return the stored wrapper, so callers share one hook.
            return hooksByArguments.GetOrAdd(arguments, CreateHook);
        }

        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }
    }
}
