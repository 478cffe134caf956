/*
 * Caches hook wrappers so arguments that compare equal as dictionary keys share one wrapper, built
 * by the inner factory on first request and reused afterwards.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // If several threads request a new key at once, GetOrAdd may run the inner factory
            // more than once, but only one result is stored and returned.
            return hooksByArguments.GetOrAdd(arguments, x => hookFactory.Create(x));
        }
    }
}
