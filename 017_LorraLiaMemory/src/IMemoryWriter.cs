using System;

namespace LorraLia.Memory;

/// <summary>
/// Try* methods report failure by returning false, while Write methods throw in MemoryAccessor.
/// </summary>
public interface IMemoryWriter
{
    bool TryWriteMemory(nint address, ReadOnlySpan<byte> source);

    bool TryWrite<T>(nint addr, ReadOnlySpan<T> source) where T : unmanaged;

    bool TryWriteManaged<T>(nint addr, ReadOnlySpan<T> source) where T : struct;

    void Write<T>(nint addr, T value) where T : unmanaged;

    void Write<T>(nint addr, T[] value) where T : unmanaged;
}
