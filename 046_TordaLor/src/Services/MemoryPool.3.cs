/*
 * Nothing is pooled here. `Rent` allocates a new array of exactly the requested length, and
 * `Return` discards whatever it receives.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace TordaLor.Services
{    
    internal sealed class MemoryPool : IMemoryPool, IArrayPool<byte>
    {
        [NotNull]
        public byte[] Rent(int minimumLength)
        {
            return new byte[minimumLength];
        }

        public void Return([CanBeNull] byte[] array)
        {
        }

        [NotNull]
        public PinnedMemoryBuffer RentPinnedBuffer(int minimumLength)
        {
            return new(this, minimumLength);
        }
    }
}
