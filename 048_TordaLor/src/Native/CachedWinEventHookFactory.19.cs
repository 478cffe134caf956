using System.Collections.Concurrent;
using TordaLor.Prism;
using PInvoke;

namespace TordaLor.Native;

/// <summary>
/// Ensures that only one instance of Hook would be created for particular set of params within <see cref="WinEventHookArguments"/>. 
/// </summary>
internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookWrapperFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> knownHooks = new();
    
    public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookWrapperFactory)
    {
        this.hookWrapperFactory = hookWrapperFactory;
    }
    
    public IWinEventHookWrapper Create(WinEventHookArguments param)
    {
        return knownHooks.GetOrAdd(param, CreateInternal);
    }

    private IWinEventHookWrapper CreateInternal(WinEventHookArguments arg)
    {
        return hookWrapperFactory.Create(arg);
    }
}
