using System;
using System.Collections.Generic;
using TordaLor.Scaffolding;

namespace LorraLia.Memory;

/// <summary>
/// A running process on this machine and the module that was selected in it.
/// </summary>
public interface ILocalProcess : IDisposableReactiveObject
{
    bool IsValid { get; }

    string ProcessName { get; }

    int ProcessId { get; }

    IntPtr MainWindowHandle { get; }

    IntPtr OpenProcessHandle { get; }

    long BaseAddress { get; }

    long MemorySize { get; }

    IMemory Memory { get; }

    IReadOnlyList<ProcessModuleInformation> GetProcessModules();
}
