/*
 * Disposable span source that does raw byte reads and writes at addresses and reports failure by
 * returning false.
 */
using System;
using System.Buffers;

namespace LorraLia.Memory;

public interface IMemoryBackend : IDisposable, IMemorySpan
{
    bool IsValid { get; }

    bool TryReadMemory(nint address, Span<byte> target);

    bool TryWriteMemory(nint address, ReadOnlySpan<byte> source);
}
