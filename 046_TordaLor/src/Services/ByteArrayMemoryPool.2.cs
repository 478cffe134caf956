/*
 * Hands out a freshly allocated byte array on every rent and ignores returned buffers, so nothing
 * is reused; pinned buffers are created over this pool.
 */
using Newtonsoft.Json;

namespace TordaLor.Services
{
    internal sealed class ByteArrayMemoryPool : IMemoryPool, IArrayPool<byte>
    {
        public byte[] Rent(int capacity)
        {
            return new byte[capacity];
        }

        public void Return(byte[] buffer)
        {
        }

        public PinnedMemoryBuffer RentPinnedBuffer(int capacity)
        {
            return new PinnedMemoryBuffer(this, capacity);
        }
    }
}
