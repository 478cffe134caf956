using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Standart.Hash.xxHash
{
    /// <summary>
    /// This class represents hash algorithm - xxHash64
    /// calculated with some speedup tweaks and a few 
    /// minor modifications in order to fit C# language and .NET
    /// </summary>
    public static class xxHash64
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
            // Hashes bytes 0 to length-1 of the array.
            return xxHash64Core.ComputeHash(data, length, seed);
        }

        /// <summary>   
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="offset">offset of start of hasming</param>
        /// <param name="length">length of data from offset</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(byte[] data, int offset, int length, ulong seed = 0)
        {
            // Hashes length bytes starting at offset within the array.
            return xxHash64Core.ComputeHash(data, offset, length, seed);
        }

        /// <summary>   
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// </summary>
        /// <param name="data">ArraySegment of byte</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(ArraySegment<byte> data, ulong seed = 0)
        {
            // The segment's own offset and count choose the bytes to hash.
            return xxHash64Core.ComputeHash(data, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// This method consumes Stream for computing hash
        /// </summary>
        /// <param name="stream">input stream</param>
        /// <param name="bufferSize">size of the read buffer</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static async ValueTask<ulong> ComputeHashAsync(Stream stream, int bufferSize = 8192, ulong seed = 0)
        {
            // Uses CancellationToken.None; the default buffer here is 8192 bytes, twice the 32-bit
            // default.
            return await xxHash64Core.ComputeHashAsync(stream, bufferSize, seed, CancellationToken.None);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// This method consumes Stream for computing hash
        /// </summary>
        /// <param name="stream">input stream</param>
        /// <param name="bufferSize">size of the read buffer</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <param name="cancellationToken">token to cancel the operation</param>
        /// <returns>Hash value</returns>
        public static async ValueTask<ulong> ComputeHashAsync(Stream stream, int bufferSize, ulong seed, CancellationToken cancellationToken)
        {
            // The token is passed through, so the core can stop reading between buffers.
            return await xxHash64Core.ComputeHashAsync(stream, bufferSize, seed, cancellationToken);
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
            // Span input is handed to the core unchanged.
            return xxHash64Core.ComputeHash(data, length, seed);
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
            // Read-only span variant of the same computation.
            return xxHash64Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// This method consumes Stream for computing hash
        /// </summary>
        /// <param name="stream">input stream</param>
        /// <param name="bufferSize">size of the read buffer</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(Stream stream, int bufferSize = 8192, ulong seed = 0)
        {
            // Synchronous stream hashing; the 8192-byte default matches the async overload.
            return xxHash64Core.ComputeHash(stream, bufferSize, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt64
        /// INT64 hash representation is calculated like xxHash UInt64 hash converted, not parsed
        /// This method accepts a string
        /// </summary>
        /// <param name="str">A string to be hashed</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(string str, uint seed = 0)
        {
            // The seed is declared uint here while the other overloads take ulong; it is widened
            // when passed on.
            return xxHash64Core.ComputeHash(str, seed);
        }
    }
}
