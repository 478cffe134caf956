using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint handle)
    {
        return new ForegroundHelpers(handle);
    }
}

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public TitleWindowMatcher(IStringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Only the title is tested, so windows with equal titles match alike.
        return matcher.IsMatch(windowHandle.Title);
    }
}

internal sealed class NativeCodeProvider : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
    private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> internalFactory;
    private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> map = new();

    public NativeCodeProvider(IFactory<WinEventHookWrapper, WinEventHookArguments> internalFactory)
    {
        this.internalFactory = internalFactory;
    }

    public IWinEventHookWrapper Create(WinEventHookArguments parameters)
    {
        // Equal arguments share one hook, and entries are never removed. In a race the factory may
        // run twice, but every caller gets the one stored instance.
        return map.GetOrAdd(parameters, _ => internalFactory.Create(parameters));
    }
}
