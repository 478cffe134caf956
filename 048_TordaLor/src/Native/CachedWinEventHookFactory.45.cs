/*
 * Caches hook wrappers so that equal hook arguments share one wrapper, and hands creation to the
 * inner factory only on first request; entries are never removed.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

#pragma warning disable 612

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> map = new();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments args)
        {
            // Under concurrent first calls for the same key, GetOrAdd may run the factory more
            // than once, but only one wrapper is stored and returned to every caller.
            return map.GetOrAdd(args, CreateWinEventHook);
        }

        private IWinEventHookWrapper CreateWinEventHook(WinEventHookArguments args)
        {
            return winEventHookFactory.Create(args);
        }
    }
}
