/*
 * Hands out one hook wrapper per distinct argument set, caching results in a concurrent dictionary
 * keyed by the arguments. A first request delegates to the injected factory, and later requests
 * with equal arguments get the cached wrapper back.
 */
namespace TordaLor.Native
{
    using System.Collections.Concurrent;
    using TordaLor.Prism;
    
    internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> registeredArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
        public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
        {
            this.factory = factory;
        }
        public IWinEventHookWrapper Create(WinEventHookArguments hookArguments)
        {
            // Under concurrent first calls for equal arguments, GetOrAdd may run CreateInternal
            // more than once, but only one result is stored and returned to every caller.
            return registeredArguments.GetOrAdd(hookArguments, CreateInternal);
        }
        private IWinEventHookWrapper CreateInternal(WinEventHookArguments hookArguments)
        {
            return factory.Create(hookArguments);
        }
    }
}
