/*
 * Shares one hook wrapper per distinct argument value. Create looks the arguments up in the
 * dictionary and calls the injected inner factory only when no wrapper is stored for an equal key
 * yet.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class WinEventHookWrapperFactory: IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> wrappers = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public WinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
        {
            this.factory = factory;
        }
            
        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // If several threads ask for the same new arguments at once, CreateInner may run more
            // than once, but every caller gets the one stored wrapper.
            return wrappers.GetOrAdd(arguments, CreateInner);
        }
            
        private IWinEventHookWrapper CreateInner(WinEventHookArguments arguments)
        {
            return factory.Create(arguments);
        }
    }
}
