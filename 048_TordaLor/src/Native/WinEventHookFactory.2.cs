/*
 * Hands out hook wrappers keyed by their arguments, building each through an inner factory and
 * caching it so that equal arguments share one wrapper.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;

        private readonly ConcurrentDictionary<WinEventHookArguments,IWinEventHookWrapper> cache =
            new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
        {
            this.wrapperFactory = wrapperFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments args)
        {
            // If several threads request the same new key at once, the inner factory may run more
            // than once, but GetOrAdd stores and returns only one result.
            return cache.GetOrAdd(args, x => wrapperFactory.Create(x));
        }
    }
}
