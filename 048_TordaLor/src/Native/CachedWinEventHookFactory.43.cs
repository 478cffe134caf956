/*
 * Caches hook wrappers from an inner factory so that each distinct argument set yields one shared
 * wrapper, which is built on its first request.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;
using WindowsHook;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> decoratedFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> instances = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> decoratedFactory)
        {
            this.decoratedFactory = decoratedFactory;
        }
        
        public IWinEventHookWrapper Create(WinEventHookArguments args)
        {
            // Concurrent first calls with equal arguments may each run the inner factory, but
            // every caller gets the single wrapper that ends up stored.
            return instances.GetOrAdd(args, _ => decoratedFactory.Create(_));
        }
    }
}
