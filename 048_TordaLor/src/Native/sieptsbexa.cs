using System.Collections.Concurrent;
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class sieptsbexa : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> factory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> mutex = new();

    public sieptsbexa(IFactory<WinEventHookWrapper, WinEventHookArguments> factory)
    {
        this.factory = factory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments hookArgs)
    {
        return mutex.GetOrAdd(hookArgs, x => factory.Create(x));
    }
}
