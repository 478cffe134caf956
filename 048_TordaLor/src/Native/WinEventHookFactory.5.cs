/*
 * Caches hook wrappers by their arguments. The first request for an argument value builds a
 * wrapper through the inner factory, and later requests with an equal key get that same instance
 * back.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> handles = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
        {
            this.factory = factory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Nothing here removes entries, so each cached wrapper lives as long as this factory.
            return handles.GetOrAdd(arguments, x => factory.Create(x));
        }
    }
}
