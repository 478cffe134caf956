using System;

namespace LorraLia.Memory;

/// <summary>
/// Backend over a byte array: addresses are indexes into the array, so BaseAddress is 0. Reads and
/// writes that do not fit inside the array fail.
/// </summary>
internal sealed class ByteArrayBackend : IMemoryBackend
{
    private readonly byte[] data;

    public ByteArrayBackend(byte[] data)
    {
        this.data = data;
    }

    public bool IsValid => true;

    public long BaseAddress => 0;

    public int MemorySize => data.Length;

    public bool TryReadMemory(nint address, Span<byte> target)
    {
        if (address < 0 || address + target.Length > data.Length)
        {
            return false;
        }

        data.AsSpan((int)address, target.Length).CopyTo(target);
        return true;
    }

    public bool TryWriteMemory(nint address, ReadOnlySpan<byte> source)
    {
        if (address < 0 || address + source.Length > data.Length)
        {
            return false;
        }

        source.CopyTo(data.AsSpan((int)address, source.Length));
        return true;
    }

    public void Dispose()
    {
    }
}
