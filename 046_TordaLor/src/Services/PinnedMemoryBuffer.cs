using System;
using System.Runtime.InteropServices;

namespace TordaLor.Services;

/// <summary>
/// Pool of byte arrays; RentPinnedBuffer hands out an array pinned in memory until the buffer is disposed.
/// </summary>
public interface IMemoryPool
{
    byte[] Rent(int minimumLength);

    void Return(byte[] array);

    PinnedMemoryBuffer RentPinnedBuffer(int minimumLength);
}

/// <summary>
/// Array rented from a pool and pinned, so its address stays valid for native code; disposing
/// unpins it and gives the array back to the pool.
/// </summary>
public sealed class PinnedMemoryBuffer : IDisposable
{
    private readonly IMemoryPool pool;
    private GCHandle handle;

    public PinnedMemoryBuffer(IMemoryPool pool, int size)
    {
        this.pool = pool ?? throw new ArgumentNullException(nameof(pool));
        Data = pool.Rent(size);
        Size = size;
        handle = GCHandle.Alloc(Data, GCHandleType.Pinned);
    }

    public byte[] Data { get; }

    public int Size { get; }

    public IntPtr Pointer => handle.IsAllocated ? handle.AddrOfPinnedObject() : IntPtr.Zero;

    public Span<byte> Span => Data.AsSpan(0, Size);

    public void Dispose()
    {
        if (!handle.IsAllocated)
        {
            return;
        }

        handle.Free();
        pool.Return(Data);
    }
}
