/*
 * Wraps an inner hook factory so that equal argument values share one hook wrapper. Create looks
 * the arguments up in a concurrent cache and calls the inner factory only on a miss. Later calls
 * with equal arguments get the stored wrapper back.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksCache =
            new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments hookArguments)
        {
            // If threads race on the same key, GetOrAdd may run onCreate more than once, but it
            // stores and returns only one result.
            return hooksCache.GetOrAdd(hookArguments, onCreate);
        }

        private IWinEventHookWrapper onCreate(WinEventHookArguments hookArguments)
        {
            return hookFactory.Create(hookArguments);
        }
    }
}
