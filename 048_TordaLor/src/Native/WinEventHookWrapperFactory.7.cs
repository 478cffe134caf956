/*
 * Keeps one hook wrapper per distinct argument set, so equal arguments always get back the same
 * shared wrapper. Building the wrapper is left to the injected factory, and the concurrent
 * dictionary lets several threads request wrappers at once.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class WinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappersByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public WinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
        {
            this.wrapperFactory = wrapperFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Under a race for the same arguments, CreateWrapper may run more than once, but only
            // one result is stored and returned to every caller.
            return wrappersByArguments.GetOrAdd(arguments, CreateWrapper);
        }

        private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments)
        {
            return wrapperFactory.Create(arguments);
        }
    }
}
