using System;
using System.Buffers.Binary;
using System.Numerics;
using System.Runtime.InteropServices;

namespace Standart.Hash.xxHash
{
    /// <summary>
    /// XXH3 with a 128-bit result (XXH128) as the xxHash specification describes it, with the default
    /// secret and the same seed handling as the 64-bit variant, whose helpers it uses.
    /// </summary>
    internal static class xxHash128Core
    {
        public static uint128 ComputeHash(byte[] data, int length, ulong seed)
        {
            return ComputeHash(new ReadOnlySpan<byte>(data, 0, length), length, seed);
        }

        public static uint128 ComputeHash(Span<byte> data, int length, ulong seed)
        {
            return ComputeHash((ReadOnlySpan<byte>)data, length, seed);
        }

        /// <summary>
        /// The string is hashed as its UTF-16 code units in memory (little endian).
        /// </summary>
        public static uint128 ComputeHash(string str, ulong seed)
        {
            var bytes = MemoryMarshal.AsBytes(str.AsSpan());
            return ComputeHash(bytes, bytes.Length, seed);
        }

        public static uint128 ComputeHash(ReadOnlySpan<byte> data, int length, ulong seed)
        {
            var input = data.Slice(0, length);
            ReadOnlySpan<byte> secret = xxHash3Core.DefaultSecret;
            var len = (ulong)length;

            if (length == 0)
            {
                return new uint128
                {
                    low64 = xxHash64Core.Avalanche(seed ^ (Read64(secret, 64) ^ Read64(secret, 72))),
                    high64 = xxHash64Core.Avalanche(seed ^ (Read64(secret, 80) ^ Read64(secret, 88))),
                };
            }

            if (length <= 3)
            {
                var combinedLow = ((uint)input[0] << 16) | ((uint)input[length >> 1] << 24) | input[length - 1] | ((uint)length << 8);
                var combinedHigh = BitOperations.RotateLeft(BinaryPrimitives.ReverseEndianness(combinedLow), 13);
                var bitflipLow = (Read32(secret, 0) ^ Read32(secret, 4)) + seed;
                var bitflipHigh = (Read32(secret, 8) ^ Read32(secret, 12)) - seed;
                return new uint128
                {
                    low64 = xxHash64Core.Avalanche(combinedLow ^ bitflipLow),
                    high64 = xxHash64Core.Avalanche(combinedHigh ^ bitflipHigh),
                };
            }

            if (length <= 8)
            {
                seed ^= (ulong)BinaryPrimitives.ReverseEndianness((uint)seed) << 32;
                var input64 = Read32(input, 0) + ((ulong)Read32(input, length - 4) << 32);
                var bitflip = (Read64(secret, 16) ^ Read64(secret, 24)) + seed;
                var high = Math.BigMul(input64 ^ bitflip, xxHash3Core.Prime64_1 + (len << 2), out var low);
                high += low << 1;
                low ^= high >> 3;
                low ^= low >> 35;
                low *= xxHash3Core.PrimeMx2;
                low ^= low >> 28;
                return new uint128 { low64 = low, high64 = xxHash3Core.Avalanche(high) };
            }

            if (length <= 16)
            {
                var bitflipLow = (Read64(secret, 32) ^ Read64(secret, 40)) - seed;
                var bitflipHigh = (Read64(secret, 48) ^ Read64(secret, 56)) + seed;
                var inputLow = Read64(input, 0);
                var inputHigh = Read64(input, length - 8);
                var mHigh = Math.BigMul(inputLow ^ inputHigh ^ bitflipLow, xxHash3Core.Prime64_1, out var mLow);
                mLow += (len - 1) << 54;
                inputHigh ^= bitflipHigh;
                mHigh += inputHigh + (inputHigh & 0xFFFFFFFFUL) * (xxHash3Core.Prime32_2 - 1);
                mLow ^= BinaryPrimitives.ReverseEndianness(mHigh);
                var high = Math.BigMul(mLow, xxHash3Core.Prime64_2, out var low);
                high += mHigh * xxHash3Core.Prime64_2;
                return new uint128 { low64 = xxHash3Core.Avalanche(low), high64 = xxHash3Core.Avalanche(high) };
            }

            if (length <= 128)
            {
                var accLow = len * xxHash3Core.Prime64_1;
                var accHigh = 0UL;
                if (length > 32)
                {
                    if (length > 64)
                    {
                        if (length > 96)
                        {
                            Mix32(ref accLow, ref accHigh, input, 48, length - 64, secret, 96, seed);
                        }

                        Mix32(ref accLow, ref accHigh, input, 32, length - 48, secret, 64, seed);
                    }

                    Mix32(ref accLow, ref accHigh, input, 16, length - 32, secret, 32, seed);
                }

                Mix32(ref accLow, ref accHigh, input, 0, length - 16, secret, 0, seed);
                return Finish(accLow, accHigh, len, seed);
            }

            if (length <= xxHash3Core.MidSizeMax)
            {
                var accLow = len * xxHash3Core.Prime64_1;
                var accHigh = 0UL;
                var rounds = length / 32;
                for (var i = 0; i < 4; i++)
                {
                    Mix32(ref accLow, ref accHigh, input, 32 * i, 32 * i + 16, secret, 32 * i, seed);
                }

                accLow = xxHash3Core.Avalanche(accLow);
                accHigh = xxHash3Core.Avalanche(accHigh);
                for (var i = 4; i < rounds; i++)
                {
                    Mix32(ref accLow, ref accHigh, input, 32 * i, 32 * i + 16, secret, 3 + 32 * (i - 4), seed);
                }

                Mix32(ref accLow, ref accHigh, input, length - 16, length - 32, secret, xxHash3Core.SecretSizeMin - 17 - 16, 0UL - seed);
                return Finish(accLow, accHigh, len, seed);
            }

            secret = xxHash3Core.SecretFor(seed);
            var acc = xxHash3Core.HashLong(input, secret);
            return new uint128
            {
                low64 = xxHash3Core.MergeAccs(acc, secret, 11, len * xxHash3Core.Prime64_1),
                high64 = xxHash3Core.MergeAccs(acc, secret, secret.Length - xxHash3Core.StripeLength - 11, ~(len * xxHash3Core.Prime64_2)),
            };
        }

        private static void Mix32(ref ulong accLow, ref ulong accHigh, ReadOnlySpan<byte> input, int offset1, int offset2, ReadOnlySpan<byte> secret, int secretOffset, ulong seed)
        {
            accLow += xxHash3Core.Mix16(input, offset1, secret, secretOffset, seed);
            accLow ^= Read64(input, offset2) + Read64(input, offset2 + 8);
            accHigh += xxHash3Core.Mix16(input, offset2, secret, secretOffset + 16, seed);
            accHigh ^= Read64(input, offset1) + Read64(input, offset1 + 8);
        }

        private static uint128 Finish(ulong accLow, ulong accHigh, ulong len, ulong seed)
        {
            var low = accLow + accHigh;
            var high = accLow * xxHash3Core.Prime64_1 + accHigh * xxHash3Core.Prime64_4 + (len - seed) * xxHash3Core.Prime64_2;
            return new uint128 { low64 = xxHash3Core.Avalanche(low), high64 = 0UL - xxHash3Core.Avalanche(high) };
        }

        private static ulong Read64(ReadOnlySpan<byte> span, int offset)
        {
            return xxHash3Core.Read64(span, offset);
        }

        private static uint Read32(ReadOnlySpan<byte> span, int offset)
        {
            return xxHash3Core.Read32(span, offset);
        }
    }
}
