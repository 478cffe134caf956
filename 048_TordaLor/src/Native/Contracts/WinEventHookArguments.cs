using PInvoke;

namespace TordaLor.Native;

/// <summary>
/// Which window events a WinEvent hook listens to. Equal arguments describe the same hook, so the
/// caching factories share one hook per set of arguments.
/// </summary>
public sealed record WinEventHookArguments
{
    public User32.WindowsEventHookType EventMin { get; init; }

    public User32.WindowsEventHookType EventMax { get; init; }

    public User32.WindowsEventHookFlags Flags { get; init; }
}
