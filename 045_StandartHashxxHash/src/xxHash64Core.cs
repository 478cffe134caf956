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
    /// XXH64 as the xxHash specification describes it: four lanes over 32-byte stripes,
    /// the lane merge, then the remaining bytes and the final avalanche.
    /// </summary>
    internal static class xxHash64Core
    {
        internal const ulong Prime1 = 11400714785074694791UL;
        internal const ulong Prime2 = 14029467366897019727UL;
        internal const ulong Prime3 = 1609587929392839161UL;
        internal const ulong Prime4 = 9650029242287828579UL;
        internal const ulong Prime5 = 2870177450012600261UL;

        public static ulong ComputeHash(byte[] data, int length, ulong seed)
        {
            return ComputeHash(new ReadOnlySpan<byte>(data, 0, length), length, seed);
        }

        public static ulong ComputeHash(byte[] data, int offset, int length, ulong seed)
        {
            return ComputeHash(new ReadOnlySpan<byte>(data, offset, length), length, seed);
        }

        public static ulong ComputeHash(ArraySegment<byte> data, ulong seed)
        {
            return ComputeHash(data.AsSpan(), data.Count, seed);
        }

        public static ulong ComputeHash(Span<byte> data, int length, ulong seed)
        {
            return ComputeHash((ReadOnlySpan<byte>)data, length, seed);
        }

        /// <summary>
        /// The string is hashed as its UTF-16 code units in memory (little endian).
        /// </summary>
        public static ulong ComputeHash(string str, ulong seed)
        {
            var bytes = MemoryMarshal.AsBytes(str.AsSpan());
            return ComputeHash(bytes, bytes.Length, seed);
        }

        public static ulong ComputeHash(ReadOnlySpan<byte> data, int length, ulong seed)
        {
            var state = new State(seed);
            state.Update(data.Slice(0, length));
            return state.Digest();
        }

        public static ulong ComputeHash(Stream stream, int bufferSize, ulong seed)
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

        public static async ValueTask<ulong> ComputeHashAsync(Stream stream, int bufferSize, ulong seed, CancellationToken cancellationToken)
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

        /// <summary>
        /// The final mix of XXH64, also used by the short inputs of XXH3.
        /// </summary>
        internal static ulong Avalanche(ulong acc)
        {
            acc ^= acc >> 33;
            acc *= Prime2;
            acc ^= acc >> 29;
            acc *= Prime3;
            acc ^= acc >> 32;
            return acc;
        }

        private static ulong Round(ulong acc, ulong lane)
        {
            return BitOperations.RotateLeft(acc + lane * Prime2, 31) * Prime1;
        }

        private static ulong MergeRound(ulong acc, ulong lane)
        {
            return (acc ^ Round(0, lane)) * Prime1 + Prime4;
        }

        /// <summary>
        /// Running state: the four lane accumulators, the bytes of an unfinished stripe and the total length.
        /// </summary>
        private sealed class State
        {
            private readonly ulong seed;
            private readonly byte[] pending = new byte[32];
            private int pendingCount;
            private long totalLength;
            private ulong v1, v2, v3, v4;

            public State(ulong seed)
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
                    var take = Math.Min(32 - pendingCount, input.Length);
                    input.Slice(0, take).CopyTo(pending.AsSpan(pendingCount));
                    pendingCount += take;
                    input = input.Slice(take);
                    if (pendingCount < 32)
                    {
                        return;
                    }

                    ProcessStripe(pending);
                    pendingCount = 0;
                }

                while (input.Length >= 32)
                {
                    ProcessStripe(input);
                    input = input.Slice(32);
                }

                input.CopyTo(pending);
                pendingCount = input.Length;
            }

            public ulong Digest()
            {
                ulong acc;
                if (totalLength >= 32)
                {
                    acc = BitOperations.RotateLeft(v1, 1) + BitOperations.RotateLeft(v2, 7) + BitOperations.RotateLeft(v3, 12) + BitOperations.RotateLeft(v4, 18);
                    acc = MergeRound(acc, v1);
                    acc = MergeRound(acc, v2);
                    acc = MergeRound(acc, v3);
                    acc = MergeRound(acc, v4);
                }
                else
                {
                    acc = seed + Prime5;
                }

                acc += (ulong)totalLength;

                var rest = new ReadOnlySpan<byte>(pending, 0, pendingCount);
                while (rest.Length >= 8)
                {
                    acc ^= Round(0, BinaryPrimitives.ReadUInt64LittleEndian(rest));
                    acc = BitOperations.RotateLeft(acc, 27) * Prime1 + Prime4;
                    rest = rest.Slice(8);
                }

                if (rest.Length >= 4)
                {
                    acc ^= BinaryPrimitives.ReadUInt32LittleEndian(rest) * Prime1;
                    acc = BitOperations.RotateLeft(acc, 23) * Prime2 + Prime3;
                    rest = rest.Slice(4);
                }

                foreach (var b in rest)
                {
                    acc ^= b * Prime5;
                    acc = BitOperations.RotateLeft(acc, 11) * Prime1;
                }

                return Avalanche(acc);
            }

            private void ProcessStripe(ReadOnlySpan<byte> stripe)
            {
                v1 = Round(v1, BinaryPrimitives.ReadUInt64LittleEndian(stripe));
                v2 = Round(v2, BinaryPrimitives.ReadUInt64LittleEndian(stripe.Slice(8)));
                v3 = Round(v3, BinaryPrimitives.ReadUInt64LittleEndian(stripe.Slice(16)));
                v4 = Round(v4, BinaryPrimitives.ReadUInt64LittleEndian(stripe.Slice(24)));
            }
        }
    }
}
