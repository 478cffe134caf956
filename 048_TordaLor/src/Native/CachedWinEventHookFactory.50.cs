/*
 * Caches hook wrappers per set of arguments, so repeated requests with equal arguments get the
 * same wrapper back instead of creating another hook through the inner factory.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory)
        {
            this.winEventHookWrapperFactory = winEventHookWrapperFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // When threads race on a new key, GetOrAdd can call the inner factory more than once,
            // but only one result is stored and returned to every caller.
            return cache.GetOrAdd(arguments, GetOrCreateByHandle);
        }

        private IWinEventHookWrapper GetOrCreateByHandle(WinEventHookArguments arguments)
        {
            return winEventHookWrapperFactory.Create(arguments);
        }
    }
}
