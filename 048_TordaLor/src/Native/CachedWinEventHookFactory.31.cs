/*
 * Hands out one shared hook wrapper for each distinct argument value: the first request builds it
 * through the inner factory, and later equal requests reuse the cached wrapper.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
        {
            this.winEventHookFactory = winEventHookFactory; 
        }
        
        public IWinEventHookWrapper Create(WinEventHookArguments cfg)
        {
            // When first calls for equal arguments overlap, the delegate may run more than once,
            // yet every caller gets the single stored wrapper.
            return cache.GetOrAdd(cfg, w => winEventHookFactory.Create(w));
        }
    }
}
