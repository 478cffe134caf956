/*
 * Supplies window services: it wraps raw handles as IWindowHandle objects, matches windows by
 * passing their title to a string matcher, and hands out WinEvent hook wrappers. The hook factory
 * caches what the inner factory builds, so equal arguments share one wrapper.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Principal;
using System.Web;
using System.Windows;
using System.Windows.Interop;
using DynamicData;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using User32 = PInvoke.User32;
using Win32Exception = System.ComponentModel.Win32Exception;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        // Each call builds a new wrapper, even for a handle seen before.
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

    public bool IsMatch(IWindowHandle target)
    {
        // Only the title is tested; no other window property affects the match.
        return stringMatcher.IsMatch(target.Title);
    }
}

internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> baseFactory;
    /// <summary>
    /// Keyed by argument equality, and entries are never removed, so each wrapper lives as long as
    /// this factory.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooks = new();

    public WinEventHookFactory(
        IFactory<WinEventHookWrapper, WinEventHookArguments> baseFactory)
    {
        this.baseFactory = baseFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        return hooks.GetOrAdd(args, CreateOrGetFromCacheInternal);
    }

    private IWinEventHookWrapper CreateOrGetFromCacheInternal(WinEventHookArguments key)
    {
        return baseFactory.Create(key);
    }
}
