using System;

namespace Standart.Hash.xxHash
{
    /// <summary>
    /// This class represents hash algorithm - xxHash3
    /// calculated with some speedup tweaks and a few 
    /// minor modifications in order to fit C# language and .NET
    /// </summary>
    public static class xxHash3
    {
        /// <summary>   
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(byte[] data, int length, ulong seed = 0)
        {
            // Thin wrapper; the 64-bit xxHash3 result comes directly from the core.
            return xxHash3Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// This method accepts reference to Span
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(Span<byte> data, int length, ulong seed = 0)
        {
            // Span input goes to the core unchanged, together with its length and seed.
            return xxHash3Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// This method accepts reference to ReadOnlySpan
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(ReadOnlySpan<byte> data, int length, ulong seed = 0)
        {
            // ReadOnlySpan input goes to the core, which is not expected to modify it.
            return xxHash3Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// </summary>
        /// <param name="unicode">unicode string</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(string unicode, ulong seed = 0)
        {
            // The string overload leaves the character-to-byte conversion to the core.
            return xxHash3Core.ComputeHash(unicode, seed);
        }
    }
}
