using System;
using System.Buffers.Binary;
using System.Numerics;
using System.Runtime.InteropServices;

namespace Standart.Hash.xxHash
{
    /// <summary>
    /// XXH3 (64-bit result) as the xxHash specification describes it, with the default secret;
    /// a non-zero seed is mixed into the short inputs and derives a custom secret for the long ones.
    /// The helpers shared with the 128-bit variant live here.
    /// </summary>
    internal static class xxHash3Core
    {
        internal const uint Prime32_1 = 0x9E3779B1U;
        internal const uint Prime32_2 = 0x85EBCA77U;
        internal const uint Prime32_3 = 0xC2B2AE3DU;
        internal const ulong Prime64_1 = xxHash64Core.Prime1;
        internal const ulong Prime64_2 = xxHash64Core.Prime2;
        internal const ulong Prime64_3 = xxHash64Core.Prime3;
        internal const ulong Prime64_4 = xxHash64Core.Prime4;
        internal const ulong Prime64_5 = xxHash64Core.Prime5;
        internal const ulong PrimeMx1 = 0x165667919E3779F9UL;
        internal const ulong PrimeMx2 = 0x9FB21C651E98DF25UL;

        internal const int StripeLength = 64;
        internal const int SecretConsumeRate = 8;
        internal const int SecretSizeMin = 136;
        internal const int MidSizeMax = 240;

        /// <summary>
        /// The default secret of the specification (192 bytes).
        /// </summary>
        internal static readonly byte[] DefaultSecret =
        {
            0xb8, 0xfe, 0x6c, 0x39, 0x23, 0xa4, 0x4b, 0xbe, 0x7c, 0x01, 0x81, 0x2c, 0xf7, 0x21, 0xad, 0x1c,
            0xde, 0xd4, 0x6d, 0xe9, 0x83, 0x90, 0x97, 0xdb, 0x72, 0x40, 0xa4, 0xa4, 0xb7, 0xb3, 0x67, 0x1f,
            0xcb, 0x79, 0xe6, 0x4e, 0xcc, 0xc0, 0xe5, 0x78, 0x82, 0x5a, 0xd0, 0x7d, 0xcc, 0xff, 0x72, 0x21,
            0xb8, 0x08, 0x46, 0x74, 0xf7, 0x43, 0x24, 0x8e, 0xe0, 0x35, 0x90, 0xe6, 0x81, 0x3a, 0x26, 0x4c,
            0x3c, 0x28, 0x52, 0xbb, 0x91, 0xc3, 0x00, 0xcb, 0x88, 0xd0, 0x65, 0x8b, 0x1b, 0x53, 0x2e, 0xa3,
            0x71, 0x64, 0x48, 0x97, 0xa2, 0x0d, 0xf9, 0x4e, 0x38, 0x19, 0xef, 0x46, 0xa9, 0xde, 0xac, 0xd8,
            0xa8, 0xfa, 0x76, 0x3f, 0xe3, 0x9c, 0x34, 0x3f, 0xf9, 0xdc, 0xbb, 0xc7, 0xc7, 0x0b, 0x4f, 0x1d,
            0x8a, 0x51, 0xe0, 0x4b, 0xcd, 0xb4, 0x59, 0x31, 0xc8, 0x9f, 0x7e, 0xc9, 0xd9, 0x78, 0x73, 0x64,
            0xea, 0xc5, 0xac, 0x83, 0x34, 0xd3, 0xeb, 0xc3, 0xc5, 0x81, 0xa0, 0xff, 0xfa, 0x13, 0x63, 0xeb,
            0x17, 0x0d, 0xdd, 0x51, 0xb7, 0xf0, 0xda, 0x49, 0xd3, 0x16, 0x55, 0x26, 0x29, 0xd4, 0x68, 0x9e,
            0x2b, 0x16, 0xbe, 0x58, 0x7d, 0x47, 0xa1, 0xfc, 0x8f, 0xf8, 0xb8, 0xd1, 0x7a, 0xd0, 0x31, 0xce,
            0x45, 0xcb, 0x3a, 0x8f, 0x95, 0x16, 0x04, 0x28, 0xaf, 0xd7, 0xfb, 0xca, 0xbb, 0x4b, 0x40, 0x7e,
        };

        public static ulong ComputeHash(byte[] data, int length, ulong seed)
        {
            return ComputeHash(new ReadOnlySpan<byte>(data, 0, length), length, seed);
        }

        public static ulong ComputeHash(Span<byte> data, int length, ulong seed)
        {
            return ComputeHash((ReadOnlySpan<byte>)data, length, seed);
        }

        /// <summary>
        /// The string is hashed as its UTF-16 code units in memory (little endian).
        /// </summary>
        public static ulong ComputeHash(string unicode, ulong seed)
        {
            var bytes = MemoryMarshal.AsBytes(unicode.AsSpan());
            return ComputeHash(bytes, bytes.Length, seed);
        }

        public static ulong ComputeHash(ReadOnlySpan<byte> data, int length, ulong seed)
        {
            var input = data.Slice(0, length);
            ReadOnlySpan<byte> secret = DefaultSecret;
            var len = (ulong)length;

            if (length == 0)
            {
                return xxHash64Core.Avalanche(seed ^ (Read64(secret, 56) ^ Read64(secret, 64)));
            }

            if (length <= 3)
            {
                var combined = ((uint)input[0] << 16) | ((uint)input[length >> 1] << 24) | input[length - 1] | ((uint)length << 8);
                var bitflip = (Read32(secret, 0) ^ Read32(secret, 4)) + seed;
                return xxHash64Core.Avalanche(combined ^ bitflip);
            }

            if (length <= 8)
            {
                seed ^= (ulong)BinaryPrimitives.ReverseEndianness((uint)seed) << 32;
                var bitflip = (Read64(secret, 8) ^ Read64(secret, 16)) - seed;
                var input64 = Read32(input, length - 4) + ((ulong)Read32(input, 0) << 32);
                return RrmXmx(input64 ^ bitflip, len);
            }

            if (length <= 16)
            {
                var bitflip1 = (Read64(secret, 24) ^ Read64(secret, 32)) + seed;
                var bitflip2 = (Read64(secret, 40) ^ Read64(secret, 48)) - seed;
                var inputLow = Read64(input, 0) ^ bitflip1;
                var inputHigh = Read64(input, length - 8) ^ bitflip2;
                var acc = len + BinaryPrimitives.ReverseEndianness(inputLow) + inputHigh + MulFold64(inputLow, inputHigh);
                return Avalanche(acc);
            }

            if (length <= 128)
            {
                var acc = len * Prime64_1;
                if (length > 32)
                {
                    if (length > 64)
                    {
                        if (length > 96)
                        {
                            acc += Mix16(input, 48, secret, 96, seed);
                            acc += Mix16(input, length - 64, secret, 112, seed);
                        }

                        acc += Mix16(input, 32, secret, 64, seed);
                        acc += Mix16(input, length - 48, secret, 80, seed);
                    }

                    acc += Mix16(input, 16, secret, 32, seed);
                    acc += Mix16(input, length - 32, secret, 48, seed);
                }

                acc += Mix16(input, 0, secret, 0, seed);
                acc += Mix16(input, length - 16, secret, 16, seed);
                return Avalanche(acc);
            }

            if (length <= MidSizeMax)
            {
                var acc = len * Prime64_1;
                var rounds = length / 16;
                for (var i = 0; i < 8; i++)
                {
                    acc += Mix16(input, 16 * i, secret, 16 * i, seed);
                }

                acc = Avalanche(acc);
                for (var i = 8; i < rounds; i++)
                {
                    acc += Mix16(input, 16 * i, secret, 16 * (i - 8) + 3, seed);
                }

                acc += Mix16(input, length - 16, secret, SecretSizeMin - 17, seed);
                return Avalanche(acc);
            }

            secret = SecretFor(seed);
            var accs = HashLong(input, secret);
            return MergeAccs(accs, secret, 11, len * Prime64_1);
        }

        /// <summary>
        /// The default secret for seed 0, else the secret derived from the seed.
        /// </summary>
        internal static byte[] SecretFor(ulong seed)
        {
            if (seed == 0)
            {
                return DefaultSecret;
            }

            var custom = new byte[DefaultSecret.Length];
            for (var i = 0; i < custom.Length; i += 16)
            {
                BinaryPrimitives.WriteUInt64LittleEndian(custom.AsSpan(i), Read64(DefaultSecret, i) + seed);
                BinaryPrimitives.WriteUInt64LittleEndian(custom.AsSpan(i + 8), Read64(DefaultSecret, i + 8) - seed);
            }

            return custom;
        }

        /// <summary>
        /// The accumulation loop of inputs longer than 240 bytes: blocks of stripes, a scramble after each
        /// full block, then the last partial block and the last stripe.
        /// </summary>
        internal static ulong[] HashLong(ReadOnlySpan<byte> input, ReadOnlySpan<byte> secret)
        {
            var acc = new ulong[] { Prime32_3, Prime64_1, Prime64_2, Prime64_3, Prime64_4, Prime32_2, Prime64_5, Prime32_1 };
            var stripesPerBlock = (secret.Length - StripeLength) / SecretConsumeRate;
            var blockLength = StripeLength * stripesPerBlock;
            var blocks = (input.Length - 1) / blockLength;

            for (var n = 0; n < blocks; n++)
            {
                for (var s = 0; s < stripesPerBlock; s++)
                {
                    Accumulate512(acc, input.Slice(n * blockLength + s * StripeLength), secret.Slice(s * SecretConsumeRate));
                }

                Scramble(acc, secret.Slice(secret.Length - StripeLength));
            }

            var lastStripes = (input.Length - 1 - blockLength * blocks) / StripeLength;
            for (var s = 0; s < lastStripes; s++)
            {
                Accumulate512(acc, input.Slice(blocks * blockLength + s * StripeLength), secret.Slice(s * SecretConsumeRate));
            }

            Accumulate512(acc, input.Slice(input.Length - StripeLength), secret.Slice(secret.Length - StripeLength - 7));
            return acc;
        }

        internal static ulong MergeAccs(ulong[] acc, ReadOnlySpan<byte> secret, int secretOffset, ulong start)
        {
            var result = start;
            for (var i = 0; i < 4; i++)
            {
                result += MulFold64(acc[2 * i] ^ Read64(secret, secretOffset + 16 * i), acc[2 * i + 1] ^ Read64(secret, secretOffset + 16 * i + 8));
            }

            return Avalanche(result);
        }

        internal static ulong Mix16(ReadOnlySpan<byte> input, int inputOffset, ReadOnlySpan<byte> secret, int secretOffset, ulong seed)
        {
            return MulFold64(Read64(input, inputOffset) ^ (Read64(secret, secretOffset) + seed),
                Read64(input, inputOffset + 8) ^ (Read64(secret, secretOffset + 8) - seed));
        }

        internal static ulong MulFold64(ulong left, ulong right)
        {
            var high = Math.BigMul(left, right, out var low);
            return low ^ high;
        }

        internal static ulong Avalanche(ulong h)
        {
            h ^= h >> 37;
            h *= PrimeMx1;
            h ^= h >> 32;
            return h;
        }

        internal static ulong Read64(ReadOnlySpan<byte> span, int offset)
        {
            return BinaryPrimitives.ReadUInt64LittleEndian(span.Slice(offset));
        }

        internal static uint Read32(ReadOnlySpan<byte> span, int offset)
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(offset));
        }

        private static ulong RrmXmx(ulong h, ulong length)
        {
            h ^= BitOperations.RotateLeft(h, 49) ^ BitOperations.RotateLeft(h, 24);
            h *= PrimeMx2;
            h ^= (h >> 35) + length;
            h *= PrimeMx2;
            h ^= h >> 28;
            return h;
        }

        private static void Accumulate512(ulong[] acc, ReadOnlySpan<byte> stripe, ReadOnlySpan<byte> secret)
        {
            for (var i = 0; i < 8; i++)
            {
                var value = Read64(stripe, 8 * i);
                var key = value ^ Read64(secret, 8 * i);
                acc[i ^ 1] += value;
                acc[i] += (key & 0xFFFFFFFFUL) * (key >> 32);
            }
        }

        private static void Scramble(ulong[] acc, ReadOnlySpan<byte> secret)
        {
            for (var i = 0; i < 8; i++)
            {
                var value = acc[i];
                value ^= value >> 47;
                value ^= Read64(secret, 8 * i);
                value *= Prime32_1;
                acc[i] = value;
            }
        }
    }
}
