/*
 * Hands out byte arrays by allocating a new array of exactly the requested length on every rent,
 * and builds pinned buffers that receive this pool.
 */
using Newtonsoft.Json;

namespace TordaLor.Services
{
    internal sealed class BytePool : TordaLor.Services.IMemoryPool, global::Newtonsoft.Json.IArrayPool<byte>
    {
        public byte[] Rent(int minimumLength) => new byte[minimumLength];

        public void Return(byte[] array)
        {
        }

        public TordaLor.Services.PinnedMemoryBuffer RentPinnedBuffer(int size) => new TordaLor.Services.PinnedMemoryBuffer(this, size);
    }
}
