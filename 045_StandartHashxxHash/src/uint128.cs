/*
 * Holds a 128-bit value as two 64-bit halves, low first.
 */
namespace Standart.Hash.xxHash
{
    public unsafe struct uint128
    {
        public ulong low64;
        public ulong high64;
    }
}
