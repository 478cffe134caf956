/*
 * Caches hooks per arguments value: the first Create for a key builds one through the wrapped
 * factory, and later calls with an equal key get that same instance.
 */
using System.Collections.Concurrent;
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> realFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> realFactory)
        {
            this.realFactory = realFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments args)
        {
            // Under a race on a new key GetOrAdd may call CreateInternal more than once, yet every
            // caller receives the one stored result.
            return cache.GetOrAdd(args, CreateInternal);
        }

        private IWinEventHookWrapper CreateInternal(WinEventHookArguments args)
        {
            return realFactory.Create(args);
        }
    }
}
