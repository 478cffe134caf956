/*
 * Wraps another hook factory so that each distinct argument set yields one shared hook wrapper,
 * created on first request and served from a thread-safe cache afterwards.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Concurrent first calls for one key may each run CreateHook, but only one result is
            // stored and returned to every caller.
            return hooksByArguments.GetOrAdd(arguments, CreateHook);
        }

        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }
    }
}
