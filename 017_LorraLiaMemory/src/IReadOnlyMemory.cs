using System;

namespace LorraLia.Memory;

/// <summary>
/// Memory that can be read; MemoryUtils scans it for byte patterns.
/// </summary>
public interface IReadOnlyMemory : IMemoryReader
{
    bool TryReadMemory(nint address, Span<byte> target);
}
