/*
 * Caches hook wrappers per argument value, building each through the inner factory on first
 * request and returning the stored instance afterwards.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> HooksCache = new();

        public CachedWinEventHookFactory(
            IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments eventArgs)
        {
            // Concurrent first calls for one key may each run CreateHookInternal, but GetOrAdd
            // stores only one result and returns that one to every caller.
            return HooksCache.GetOrAdd(eventArgs, CreateHookInternal);
        }

        private IWinEventHookWrapper CreateHookInternal(WinEventHookArguments eventArgs)
        {
            return winEventHookFactory.Create(eventArgs);
        }
    }
}
