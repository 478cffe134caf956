using System;
using System.Buffers.Binary;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Standart.Hash.xxHash
{
    /// <summary>
    /// XXH32 as the xxHash specification describes it: four lanes over 16-byte stripes,
    /// then the remaining bytes and the final avalanche.
    /// </summary>
    internal static class xxHash32Core
    {
        private const uint Prime1 = 2654435761U;
        private const uint Prime2 = 2246822519U;
        private const uint Prime3 = 3266489917U;
        private const uint Prime4 = 668265263U;
        private const uint Prime5 = 374761393U;

        public static uint ComputeHash(byte[] data, int length, uint seed)
        {
            return ComputeHash(new ReadOnlySpan<byte>(data, 0, length), length, seed);
        }

        public static uint ComputeHash(byte[] data, int offset, int length, uint seed)
        {
            return ComputeHash(new ReadOnlySpan<byte>(data, offset, length), length, seed);
        }

        public static uint ComputeHash(ArraySegment<byte> data, uint seed)
        {
            return ComputeHash(data.AsSpan(), data.Count, seed);
        }

        public static uint ComputeHash(Span<byte> data, int length, uint seed)
        {
            return ComputeHash((ReadOnlySpan<byte>)data, length, seed);
        }

        /// <summary>
        /// The string is hashed as its UTF-16 code units in memory (little endian).
        /// </summary>
        public static uint ComputeHash(string str, uint seed)
        {
            var bytes = MemoryMarshal.AsBytes(str.AsSpan());
            return ComputeHash(bytes, bytes.Length, seed);
        }

        public static uint ComputeHash(ReadOnlySpan<byte> data, int length, uint seed)
        {
            var state = new State(seed);
            state.Update(data.Slice(0, length));
            return state.Digest();
        }

        public static uint ComputeHash(Stream stream, int bufferSize, uint seed)
        {
            var state = new State(seed);
            var buffer = new byte[bufferSize];
            int read;
            while ((read = stream.Read(buffer, 0, bufferSize)) > 0)
            {
                state.Update(buffer.AsSpan(0, read));
            }

            return state.Digest();
        }

        public static async ValueTask<uint> ComputeHashAsync(Stream stream, int bufferSize, uint seed, CancellationToken cancellationToken)
        {
            var state = new State(seed);
            var buffer = new byte[bufferSize];
            int read;
            while ((read = await stream.ReadAsync(buffer.AsMemory(0, bufferSize), cancellationToken).ConfigureAwait(false)) > 0)
            {
                state.Update(buffer.AsSpan(0, read));
            }

            return state.Digest();
        }

        private static uint Round(uint acc, uint lane)
        {
            return BitOperations.RotateLeft(acc + lane * Prime2, 13) * Prime1;
        }

        /// <summary>
        /// Running state: the four lane accumulators, the bytes of an unfinished stripe and the total length.
        /// </summary>
        private sealed class State
        {
            private readonly uint seed;
            private readonly byte[] pending = new byte[16];
            private int pendingCount;
            private long totalLength;
            private uint v1, v2, v3, v4;

            public State(uint seed)
            {
                this.seed = seed;
                v1 = seed + Prime1 + Prime2;
                v2 = seed + Prime2;
                v3 = seed;
                v4 = seed - Prime1;
            }

            public void Update(ReadOnlySpan<byte> input)
            {
                totalLength += input.Length;
                if (pendingCount > 0)
                {
                    var take = Math.Min(16 - pendingCount, input.Length);
                    input.Slice(0, take).CopyTo(pending.AsSpan(pendingCount));
                    pendingCount += take;
                    input = input.Slice(take);
                    if (pendingCount < 16)
                    {
                        return;
                    }

                    ProcessStripe(pending);
                    pendingCount = 0;
                }

                while (input.Length >= 16)
                {
                    ProcessStripe(input);
                    input = input.Slice(16);
                }

                input.CopyTo(pending);
                pendingCount = input.Length;
            }

            public uint Digest()
            {
                uint acc = totalLength >= 16
                    ? BitOperations.RotateLeft(v1, 1) + BitOperations.RotateLeft(v2, 7) + BitOperations.RotateLeft(v3, 12) + BitOperations.RotateLeft(v4, 18)
                    : seed + Prime5;
                acc += (uint)totalLength;

                var rest = new ReadOnlySpan<byte>(pending, 0, pendingCount);
                while (rest.Length >= 4)
                {
                    acc = BitOperations.RotateLeft(acc + BinaryPrimitives.ReadUInt32LittleEndian(rest) * Prime3, 17) * Prime4;
                    rest = rest.Slice(4);
                }

                foreach (var b in rest)
                {
                    acc = BitOperations.RotateLeft(acc + b * Prime5, 11) * Prime1;
                }

                acc ^= acc >> 15;
                acc *= Prime2;
                acc ^= acc >> 13;
                acc *= Prime3;
                acc ^= acc >> 16;
                return acc;
            }

            private void ProcessStripe(ReadOnlySpan<byte> stripe)
            {
                v1 = Round(v1, BinaryPrimitives.ReadUInt32LittleEndian(stripe));
                v2 = Round(v2, BinaryPrimitives.ReadUInt32LittleEndian(stripe.Slice(4)));
                v3 = Round(v3, BinaryPrimitives.ReadUInt32LittleEndian(stripe.Slice(8)));
                v4 = Round(v4, BinaryPrimitives.ReadUInt32LittleEndian(stripe.Slice(12)));
            }
        }
    }
}
