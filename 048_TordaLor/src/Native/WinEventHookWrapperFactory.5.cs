/*
 * Returns one shared hook wrapper per distinct WinEventHookArguments value, creating it through
 * the injected factory on first request and caching it in a concurrent dictionary for every later
 * request.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WinEventHookWrapperFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

    public WinEventHookWrapperFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> winEventHookFactory)
    {
        hookFactory = winEventHookFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments arguments)
    {
        // Under concurrent first calls with equal arguments, GetOrAdd may run CreateInternal more
        // than once, but only one result is stored and returned to all callers.
        return hooksByArguments.GetOrAdd(arguments, (key) => CreateInternal(key));
    }

    private IWinEventHookWrapper CreateInternal(WinEventHookArguments arguments)
    {
        return hookFactory.Create(arguments);
    }

    /// <summary>
    /// Maps twelve specific codes to fixed negative values, e.g. 87 gives -10 and 108 gives -64;
    /// any other code, such as 88, gives -1.
    /// </summary>
    internal static int MapCode(int code)
    {
        switch (code)
        {
            case 87:
                return -10;
            case 89:
                return -61;
            case 91:
                return -13;
            case 93:
                return -4;
            case 96:
                return -55;
            case 97:
                return -14;
            case 98:
                return -56;
            case 99:
                return -16;
            case 101:
                return -59;
            case 104:
                return -63;
            case 106:
                return -60;
            case 108:
                return -64;
            default:
                return -1;
        }
    }
}
