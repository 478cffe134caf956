/*
 * Wraps another hook factory so that each distinct argument value is turned into a wrapper once,
 * and later requests with an equal argument get that same stored wrapper back.
 */
using System;
using System.Collections.Concurrent;
using PInvoke;
using TordaLor.Strings;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WinEventHookFactoryCache : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrappedFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

    public WinEventHookFactoryCache(IFactory<WinEventHookWrapper, WinEventHookArguments> wrappedFactory)
    {
        this.wrappedFactory = wrappedFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments args)
    {
        // The static lambda gets this as state, so no closure is allocated; with concurrent
        // callers the wrapped factory can run more than once for one key, but only one result is
        // kept.
        return cache.GetOrAdd(args, static (arg, factory) => factory.wrappedFactory.Create(arg), this);
    }
}
