/*
 * Caches hook wrappers so that equal WinEventHookArguments, as judged by that type's own equality,
 * share one wrapper that the inner factory creates on first request.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;

        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>
            trackers = new();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
        {
            this.factory = factory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Under concurrent calls for the same arguments, GetOrAdd may run the inner factory
            // more than once, but only one result is stored and returned to every caller.
            return trackers.GetOrAdd(arguments, x => factory.Create(x));
        }
    }
}
