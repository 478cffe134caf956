/*
 * Wraps another hook factory so that each distinct set of hook arguments yields one shared
 * wrapper, built on the first request and handed back on every later one.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Native
{
    internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments hooked)
        {
            // A cache hit depends on how WinEventHookArguments compares for equality. Under
            // contention GetOrAdd may call CreateHook more than once for a key, yet every caller
            // receives the single stored wrapper.
            return hooksByArguments.GetOrAdd(hooked, CreateHook);
        }

        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }
    }
}
