/*
 * Rent allocates a new byte array each time and Return keeps nothing, so no buffers are reused.
 */
using Newtonsoft.Json;

namespace TordaLor.Services
{
    internal sealed class MemoryPool : IMemoryPool, IArrayPool<byte>
    {
        public byte[] Rent(int size)
        {
            return new byte[size];
        }

        public void Return(byte[] bytes)
        {
        }

        public PinnedMemoryBuffer RentPinnedBuffer(int bufferSize)
        {
            return new PinnedMemoryBuffer(this, bufferSize);
        }
    }
}
