using System;
using TordaLor.Prism;
using WindowsHook;

namespace TordaLor.Native;

/// <summary>
/// Installs a new keyboard and mouse hook on each Create. The start registers one under each name: the global
/// hooks (System) and the application's own (Application), which KeyboardEventsSource takes.
/// </summary>
public sealed class KeyboardMouseEventsFactory : IFactory<IKeyboardMouseEvents>
{
    public const string System = "SystemHook";
    public const string Application = "ApplicationHook";

    private readonly Func<IKeyboardMouseEvents> create;

    public KeyboardMouseEventsFactory(Func<IKeyboardMouseEvents> create)
    {
        this.create = create;
    }

    public IKeyboardMouseEvents Create() => create();
}
