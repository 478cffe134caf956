/*
 * Caches window-event hook wrappers so that arguments equal under the dictionary's key comparison
 * share one wrapper built by the inner factory; cached wrappers are never removed.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> argsRegistry = new();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
        {
            this.factory = factory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments args)
        {
            // With concurrent calls for the same new key, GetOrAdd may run CreateHook more than
            // once, but only one result is stored and every caller gets that one.
            return argsRegistry.GetOrAdd(args, CreateHook);
        }

        private IWinEventHookWrapper CreateHook(WinEventHookArguments args)
        {
            return factory.Create(args);
        }
    }
}
