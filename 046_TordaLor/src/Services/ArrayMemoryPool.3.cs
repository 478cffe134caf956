using System;
using Newtonsoft.Json;

namespace TordaLor.Services;

/// <summary>
/// This helper class is used to force a GC memory allocation instead of a pooling one
/// </summary>
internal sealed class ArrayMemoryPool : IMemoryPool, IArrayPool<byte>
{
    public byte[] Rent(int minimumLength)
    {
        // Every rent allocates a new array of exactly the requested length.
        return new byte[minimumLength];
    }

    /// <summary>
    /// Arrays are never reused, so returning one only leaves it for the garbage collector.
    /// </summary>
    public void Return(byte[] array)
    {
        //intentionally left blank, check the XML documentation
    }

    public PinnedMemoryBuffer RentPinnedBuffer(int bufferSize)
    {
        return new PinnedMemoryBuffer(this, bufferSize);
    }
}
