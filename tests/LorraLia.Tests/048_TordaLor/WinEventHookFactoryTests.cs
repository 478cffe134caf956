using System.Collections.Generic;
using PInvoke;
using TordaLor.Native;
using TordaLor.Prism;
using Xunit;

namespace LorraLia.Tests.TordaLorNative;

public class WinEventHookFactoryTests
{
    private const User32.WindowsEventHookType Foreground = (User32.WindowsEventHookType)0x0003;

    [Fact]
    public void EqualArgumentsShareOneHook()
    {
        var created = new List<WinEventHookArguments>();
        var factory = new CachedWinEventHookFactory(new WrapperFactory(created));

        var first = factory.Create(LocationChange());
        var second = factory.Create(LocationChange());
        var other = factory.Create(LocationChange() with { EventMin = Foreground });

        Assert.Same(first, second);
        Assert.NotSame(first, other);
        Assert.Equal(2, created.Count);
    }

    private static WinEventHookArguments LocationChange()
    {
        return new WinEventHookArguments
        {
            Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
            EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
            EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
        };
    }

    private sealed class WrapperFactory : IFactory<WinEventHookWrapper, WinEventHookArguments>
    {
        private readonly List<WinEventHookArguments> created;

        public WrapperFactory(List<WinEventHookArguments> created)
        {
            this.created = created;
        }

        public WinEventHookWrapper Create(WinEventHookArguments arguments)
        {
            created.Add(arguments);
            return new WinEventHookWrapper(arguments);
        }
    }
}
