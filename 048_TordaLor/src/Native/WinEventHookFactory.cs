/*
 * Caches one hook wrapper per distinct arguments value, building it through the injected factory
 * on first request and returning the cached one afterwards.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;
namespace TordaLor.Native
{
    internal sealed class WinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;

        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments =
            new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public WinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }
        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Under concurrent first requests for equal arguments, CreateHook can run more than
            // once, but only one result is stored and returned to every caller.
            return hooksByArguments.GetOrAdd(
                arguments,
                CreateHook);
        }
        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }
    }
}
