/*
 * Wraps another factory so each distinct argument value yields one shared hook wrapper, created on
 * first request and cached thereafter.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper,WinEventHookArguments> wrapperFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cached = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachingWinEventHookFactory(IFactory<WinEventHookWrapper,WinEventHookArguments> wrapperFactory)
        {
            this.wrapperFactory = wrapperFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments args)
        {
            // Racing first calls may each invoke the inner factory, but only one wrapper is kept
            // and returned.
            return cached.GetOrAdd(args, _ => wrapperFactory.Create(_));
        }
    }
}
