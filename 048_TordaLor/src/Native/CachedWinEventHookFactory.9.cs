/*
 * Returns win-event hook wrappers from a thread-safe cache keyed by the hook arguments, asking the
 * inner factory only when no wrapper is cached yet for those arguments.
 */
using System.Collections.Concurrent;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly TordaLor.Prism.IFactory<global::TordaLor.Native.WinEventHookWrapper, global::TordaLor.Native.WinEventHookArguments> hookFactory;

        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

        public CachedWinEventHookFactory(TordaLor.Prism.IFactory<global::TordaLor.Native.WinEventHookWrapper, global::TordaLor.Native.WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Under concurrent calls with equal arguments, GetOrAdd may run CreateHook more than
            // once, but every caller gets the one wrapper that was stored.
            return hooksByArguments.GetOrAdd(arguments, CreateHook);
        }

        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }
    }
}
