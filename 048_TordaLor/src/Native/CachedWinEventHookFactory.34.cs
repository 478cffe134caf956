/*
 * Returns one shared hook wrapper per distinct argument set, asking the inner factory to build it
 * only on the first request for those arguments.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> eventHookFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> eventHookFactory)
        {
            this.eventHookFactory = eventHookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments eventHookFilter)
        {
            // Concurrent first requests may each run CreateNewHook, but GetOrAdd stores one result
            // and returns it to all of them.
            return cache.GetOrAdd(eventHookFilter, CreateNewHook);
        }

        private IWinEventHookWrapper CreateNewHook(WinEventHookArguments args)
        {
            return eventHookFactory.Create(args);
        }
    }
}
