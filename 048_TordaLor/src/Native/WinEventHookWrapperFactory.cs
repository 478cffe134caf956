/*
 * Hands out one hook wrapper per distinct argument set. It builds the wrapper through the injected
 * inner factory on the first request and returns the cached instance after that.
 */
using System.Collections.Concurrent;
using System.Windows;
using DynamicData;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.UI;
using WindowHook.Win32;
using static PInvoke.User32;
using PInvokeRect = PInvoke.RECT;
using PDisplayMode = System.Drawing.Size;

namespace TordaLor.Native;

sealed class WinEventHookWrapperFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
    /// <summary>
    /// Keys compare by WinEventHookArguments' own equality, so equal arguments share one wrapper.
    /// Entries are never removed here.
    /// </summary>
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> instances = new();

    public WinEventHookWrapperFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
    {
        this.wrapperFactory = wrapperFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // When several threads ask for a new key at once, GetOrAdd may run CreateInternal more
        // than once, but only one result is stored and returned to every caller.
        return instances.GetOrAdd(arguments, CreateInternal);
    }

    private IWinEventHookWrapper CreateInternal(WinEventHookArguments arguments)
    {
        return wrapperFactory.Create(arguments);
    }
}
