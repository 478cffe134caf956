/*
 * Returns one shared hook wrapper per distinct set of hook arguments, building it through the
 * wrapped factory on first request and reusing it afterwards.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

        public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
        {
            this.factory = factory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Equal arguments get the same instance; under a race the inner factory may run twice
            // for one key, but only one result is stored.
            return cache.GetOrAdd(arguments, CreateWrapper);

            IWinEventHookWrapper CreateWrapper(WinEventHookArguments key) => factory.Create(key);
        }
    }
}
