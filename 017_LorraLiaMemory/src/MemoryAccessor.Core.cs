using System;
using System.Collections.Generic;
using TordaLor;

namespace LorraLia.Memory;

public sealed partial class MemoryAccessor
{
    private MemoryAccessor(IMemoryContext context, nint baseAddress, int memorySize)
    {
        Context = context;
        Log = context.Log;
        BaseAddress = baseAddress;
        MemorySize = memorySize;
    }

    /// <summary>
    /// Reads one T; description names the value in the log.
    /// </summary>
    private bool TryRead<T>(nint addr, out T target, Func<string> description) where T : unmanaged
    {
        Log.Debug(() => $"Trying to read {description()}");
        Span<T> buffer = stackalloc T[1];
        var result = TryRead(addr, buffer);
        target = buffer[0];
        return result;
    }

    /// <summary>
    /// Throws TordaLorException when the read fails.
    /// </summary>
    private void ReadMemory(nint address, Span<byte> target)
    {
        if (!TryReadMemory(address, target))
        {
            throw new TordaLorException($"Failed to read {target.Length} bytes from 0x{address.ToInt64():X}");
        }
    }

    /// <summary>
    /// Reads count 8-byte values, the first at startAddress and each next one offset bytes further.
    /// </summary>
    private IList<long> ReadPointersArray(long startAddress, int count, int offset)
    {
        var result = new long[count];
        for (var idx = 0; idx < count; idx++)
        {
            result[idx] = Read<long>(startAddress + (long)idx * offset);
        }

        return result;
    }
}
