/*
 * Copies a uint128's raw 16 bytes into an array, and those bytes into a Guid.
 */
using System;

namespace Standart.Hash.xxHash
{
    public static class Utils
    {
        public static Guid ToGuid(this uint128 value)
        {
            var bytes = value.ToBytes();

            return new Guid(bytes);
        }

        public static byte[] ToBytes(this uint128 value)
        {
            unsafe
            {
                var bytes = new byte[16];

                // Pinned, the array takes the struct in one write: low64 first, each half in
                // machine byte order.
                fixed (byte* PtrData = &bytes[0])
                {
                    *(uint128*)PtrData = value;
                }

                return bytes;
            }
        }
    }
}
