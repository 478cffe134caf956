/*
 * Caches hook wrappers by their arguments, so equal arguments share one wrapper built by the inner
 * factory.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> ActiveWinEventHookWrappers = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookWrapperFactory)
        {
            this.winEventHookWrapperFactory = winEventHookWrapperFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments eventArgs)
        {
            // When calls race, the inner factory may run more than once for one key, but only one
            // result is stored and returned to every caller.
            return ActiveWinEventHookWrappers.GetOrAdd(
                eventArgs,
                arguments => winEventHookWrapperFactory.Create(arguments));
        }
    }
}
