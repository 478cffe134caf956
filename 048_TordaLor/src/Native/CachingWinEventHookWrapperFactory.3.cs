/*
 * Ensures equal hook arguments yield one shared wrapper: the first request builds it through the
 * inner factory, and a concurrent dictionary keeps it for later calls.
 */
namespace TordaLor.Native;

internal sealed class CachingWinEventHookWrapperFactory : TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> {
    private readonly TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> cache = new System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
    public CachingWinEventHookWrapperFactory(TordaLor.Prism.IFactory<WinEventHookWrapper, WinEventHookArguments> factory) {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments) {
        // If threads race on a new key, the inner factory may run twice, but only one wrapper is
        // stored and returned.
        return cache.GetOrAdd(arguments, new System.Func<WinEventHookArguments, IWinEventHookWrapper>(CreateWrapper));
    }

    private IWinEventHookWrapper CreateWrapper(WinEventHookArguments arguments) {
        return factory.Create(arguments);
    }
}
