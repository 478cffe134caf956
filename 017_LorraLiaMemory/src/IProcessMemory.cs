using System;

namespace LorraLia.Memory;

/// <summary>
/// Memory of a process, released on Dispose.
/// </summary>
public interface IProcessMemory : IMemory, IDisposable
{
}
