/*
 * Turns raw window pointers into window handle objects, and decides whether a window matches by
 * testing its title against a supplied string matcher.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Prism;
using WindowsHook;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr ptr)
        {
            // Each call builds a new handle object, and none is cached here.
            return new WindowHandle(ptr);
        }
    }
    
    internal sealed class TitleWindowTrackerMatcher : IWindowTrackerMatcher
    {
        private readonly IStringMatcher titleMatcher;

        public TitleWindowTrackerMatcher(IStringMatcher titleMatcher)
        {
            this.titleMatcher = titleMatcher;
        }
        
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return titleMatcher.IsMatch(windowHandle.Title);
        }
    }
}
