/*
 * Hands out a newly allocated byte array on every rent and ignores returns, so nothing is reused;
 * pinned buffers are built around this same instance.
 */
using System;
using Newtonsoft.Json;
using Buffer = System.Buffer;
using GC = System.GC;
using Type = System.Type;

namespace TordaLor.Services;

internal sealed class BufferPool : IMemoryPool, IArrayPool<byte>
{
    public byte[] Rent(int minimumLength)
    {
        return new byte[minimumLength];
    }

    public void Return(byte[] array)
    {
        return;
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int minimumLength)
    {
        return new PinnedMemoryBuffer(this, minimumLength);
    }
}
