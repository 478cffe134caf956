/*
 * Wraps another hook factory so equal argument sets share one wrapper, created on first request
 * and reused afterwards from the cache.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
        {
            this.factory = factory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // If several threads first ask for the same arguments together, CreateInternal may run
            // more than once, but only one result is stored and returned to all.
            return cache.GetOrAdd(arguments, CreateInternal);
        }

        private IWinEventHookWrapper CreateInternal(WinEventHookArguments arguments)
        {
            return factory.Create(arguments);
        }
    }
}
