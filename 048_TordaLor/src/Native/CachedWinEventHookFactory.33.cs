/*
 * Caches hook wrappers by their arguments. The first request for a given argument set builds a
 * wrapper through the wrapped factory, and later requests with equal arguments reuse that stored
 * wrapper.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrappedFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> registry = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrappedFactory)
        {
            this.wrappedFactory = wrappedFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments instance)
        {
            // If several threads ask for the same key at once, the delegate may run more than
            // once, but only one result is stored and returned to every caller.
            return registry.GetOrAdd(instance, x => wrappedFactory.Create(x));
        }
    }
}
