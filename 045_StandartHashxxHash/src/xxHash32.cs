using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Standart.Hash.xxHash
{
    /// <summary>
    /// This class represents hash algorithm - xxHash32
    /// calculated with some speedup tweaks and a few 
    /// minor modifications in order to fit C# language and .NET
    /// </summary>
    public static class xxHash32
    {
        /// <summary>   
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint ComputeHash(byte[] data, int length, uint seed = 0)
        {
            // Hashes the first length bytes of the array, starting at offset 0.
            return xxHash32Core.ComputeHash(data, length, seed);
        }

        /// <summary>   
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="offset">offset of start of hasming</param>
        /// <param name="length">length of data from offset</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint ComputeHash(byte[] data, int offset, int length, uint seed = 0)
        {
            // Hashes length bytes starting at offset; range checks are left to the core.
            return xxHash32Core.ComputeHash(data, offset, length, seed);
        }

        /// <summary>   
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// </summary>
        /// <param name="data">ArraySegment of byte</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static ulong ComputeHash(ArraySegment<byte> data, uint seed = 0)
        {
            // Returns ulong although a 32-bit hash is computed; the uint value is widened, so the
            // upper 32 bits are zero.
            return xxHash32Core.ComputeHash(data, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// This method consumes Stream for computing hash
        /// </summary>
        /// <param name="stream">input stream</param>
        /// <param name="bufferSize">size of the read buffer</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static async ValueTask<uint> ComputeHashAsync(Stream stream, int bufferSize = 4096, uint seed = 0)
        {
            // Uses CancellationToken.None, so this overload cannot be cancelled; use the
            // four-argument version for that.
            return await xxHash32Core.ComputeHashAsync(stream, bufferSize, seed, CancellationToken.None);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// This method consumes Stream for computing hash
        /// </summary>
        /// <param name="stream">input stream</param>
        /// <param name="bufferSize">size of the read buffer</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <param name="cancellationToken">token to cancel the operation</param>
        /// <returns>Hash value</returns>
        public static async ValueTask<uint> ComputeHashAsync(Stream stream, int bufferSize, uint seed, CancellationToken cancellationToken)
        {
            // The stream is read from its current position by the core; its state afterwards
            // depends on the core.
            return await xxHash32Core.ComputeHashAsync(stream, bufferSize, seed, cancellationToken);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// This method accepts reference to Span
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint ComputeHash(Span<byte> data, int length, uint seed = 0)
        {
            // Same result as the array overload for the same bytes and seed.
            return xxHash32Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// This method accepts reference to ReadOnlySpan
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="length">length of data from offset 0</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint ComputeHash(ReadOnlySpan<byte> data, int length, uint seed = 0)
        {
            // Read-only span variant; it produces the same result as the Span overload.
            return xxHash32Core.ComputeHash(data, length, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// This method consumes Stream for computing hash
        /// </summary>
        /// <param name="stream">input stream</param>
        /// <param name="bufferSize">size of the read buffer</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint ComputeHash(Stream stream, int bufferSize = 4096, uint seed = 0)
        {
            // Synchronous stream hashing with a 4096-byte default buffer; the buffer size changes
            // only the read sizes.
            return xxHash32Core.ComputeHash(stream, bufferSize, seed);
        }

        /// <summary>
        /// Compute xxHash hash converting computed value representation from hexadecimal to UInt32
        /// UInt32 hash representation is calculated like xxHash UInt32 hash converted, not parsed
        /// This method accepts a string
        /// </summary>
        /// <param name="str">A string to be hashed</param>
        /// <param name="seed">The seed to decrease hash collision risk</param>
        /// <returns>Hash value</returns>
        public static uint ComputeHash(string str, uint seed = 0)
        {
            // The 32-bit seed is passed to the core unchanged.
            return xxHash32Core.ComputeHash(str, seed);
        }
    }
}
