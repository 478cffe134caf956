/*
 * Caches hook wrappers by their arguments: the first request for an argument set builds one
 * through the wrapped factory, and equal later requests reuse that same instance.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> rawFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> knownEventHooks = new();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> rawFactory)
        {
            this.rawFactory = rawFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // If first requests for the same arguments run concurrently, CreateNew can run more
            // than once, but GetOrAdd keeps and returns only one result.
            return knownEventHooks.GetOrAdd(arguments, CreateNew);
        }

        private IWinEventHookWrapper CreateNew(WinEventHookArguments arguments)
        {
            return rawFactory.Create(arguments);
        }
    }
}
