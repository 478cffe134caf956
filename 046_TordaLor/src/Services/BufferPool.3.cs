/*
 * Hands out a newly allocated byte array on each rent, and wraps this pool into pinned buffers of
 * a requested size.
 */
using Newtonsoft.Json;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class BufferPool : IMemoryPool, IArrayPool<byte>
    {
        public byte[] Rent(int size)
        {
            // A negative size throws OverflowException.
            return new byte[size];
        }
        
        public void Return(byte[] buffer)
        {
        }

        public PinnedMemoryBuffer RentPinnedBuffer(int size)
        {
            return new PinnedMemoryBuffer(this, size);
        }
    }
}
