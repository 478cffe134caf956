/*
 * Caches one hook wrapper per distinct argument set in a concurrent dictionary and only asks the
 * inner factory when a set is first seen, so equal requests share a wrapper. A static helper maps
 * a few event ids to negative codes.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native
{
    internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
    {
        private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory;
        private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments = new();

        public CachedWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> hookFactory)
        {
            this.hookFactory = hookFactory;
        }

        public IWinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            // Under concurrent first calls for the same arguments, GetOrAdd can run CreateHook
            // more than once, but it stores only one result and returns it to every caller.
            return hooksByArguments.GetOrAdd(arguments, CreateHook);
        }

        private IWinEventHookWrapper CreateHook(WinEventHookArguments arguments)
        {
            return hookFactory.Create(arguments);
        }

        internal static int NormalizeEventId(int eventId)
        {
            // Unlisted ids fall through to -1, the same value that 55 gets.
            switch (eventId)
            {
                case 53:
                    return -8;
                case 55:
                    return -1;
                case 57:
                    return -28;
                case 60:
                    return -6;
                case 65:
                    return -10;
                case 67:
                    return -2;
                case 69:
                    return -14;
                case 75:
                    return -13;
                default:
                    return -1;
            }
        }
    }
}
