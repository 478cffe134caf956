using System;

namespace Standart.Hash.xxHash
{
    /// <summary>
    /// This class represents hash algorithm - xxHash128
    /// calculated with some speedup tweaks and a few 
    /// minor modifications in order to fit C# language and .NET
    /// </summary>
    public static class xxHash128
    {
        /// <summary>   
        /// Compute xxHash hash converting computed value representation from hexadecimal to uint128
        /// uint128 hash representation is calculated like xxHash 128-bit hash converted, not parsed
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint128 ComputeHash(byte[] data, int length, ulong seed = 0)
        {
            // Thin wrapper; the hashing and any length checks happen in the core class.
            return xxHash128Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to uint128
        /// uint128 hash representation is calculated like xxHash 128-bit hash converted, not parsed
        /// This method accepts reference to Span
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint128 ComputeHash(Span<byte> data, int length, ulong seed = 0)
        {
            // Delegates to the core with the same length and seed.
            return xxHash128Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to uint128
        /// uint128 hash representation is calculated like xxHash 128-bit hash converted, not parsed
        /// This method accepts reference to ReadOnlySpan
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint128 ComputeHash(ReadOnlySpan<byte> data, int length, ulong seed = 0)
        {
            // Delegates to the core; read-only input is never written.
            return xxHash128Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to uint128
        /// uint128 hash representation is calculated like xxHash 128-bit hash converted, not parsed
        /// </summary>
        /// <param name="str">unicode string</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint128 ComputeHash(string str, ulong seed = 0)
        {
            // The string is hashed by the core class; its encoding is decided there.
            return xxHash128Core.ComputeHash(str, seed);
        } 

        /// <summary>
        /// Same hash as ComputeHash, returned as the 16 raw bytes of the struct.
        /// </summary>
        public static byte[] ComputeHashBytes(byte[] data, int length, ulong seed = 0)
        {
            return ComputeHash(data, length, seed).ToBytes();
        }

        /// <summary>
        /// Span variant; the result matches the byte array overload for the same bytes and seed.
        /// </summary>
        public static byte[] ComputeHashBytes(Span<byte> data, int length, ulong seed = 0)
        {
            return ComputeHash(data, length, seed).ToBytes();
        }

        /// <summary>
        /// ReadOnlySpan variant, with the result laid out the same way as the other byte overloads.
        /// </summary>
        public static byte[] ComputeHashBytes(ReadOnlySpan<byte> data, int length, ulong seed = 0)
        {
            return ComputeHash(data, length, seed).ToBytes();
        }

        /// <summary>
        /// String variant; the bytes come from the uint128 produced by the string overload.
        /// </summary>
        public static byte[] ComputeHashBytes(string str, ulong seed = 0)
        {
            return ComputeHash(str, seed).ToBytes();
        }
    }
}
