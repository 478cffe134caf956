/*
 * Byte-pattern search over memory, plus helpers for native allocation and null-terminated strings.
 * The memory-based search reads the whole range from offset 0 into one pooled buffer, then scans
 * it linearly, either exactly or with a mask, trying each start position in turn. The Get variants
 * turn a miss into an exception, while the Find variants report it as a negative number or omit
 * it.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Memory.Scaffolding;

public static partial class MemoryUtils
{
    /// <summary>
    /// The returned disposable frees the native block, so ptr is usable only until it is disposed.
    /// </summary>
    public static IDisposable AllocHGlobal(int size, out nint ptr)
    {
        var allocatedPtr = Marshal.AllocHGlobal(size);
        ptr = allocatedPtr;
        var result = Disposable.Create(() => Marshal.FreeHGlobal(allocatedPtr));
        return result;
    } 
    
    /// <summary>
    /// Duplicate patterns map to one key, and the first pattern that is not found throws and
    /// discards the results so far.
    /// </summary>
    public static IReadOnlyDictionary<IBytePattern, int> GetOffsets(IReadOnlyMemory memory, params IBytePattern[] patterns)
    {
        var result = new Dictionary<IBytePattern, int>();
        foreach (var bytePattern in patterns)
        {
            var offset = GetOffset(memory, bytePattern);
            result[bytePattern] = offset;
        }

        return result;
    }

    public static int GetOffset(IReadOnlyMemory memory, IBytePattern pattern)
    {
        var result = FindOffset(memory, pattern);
        if (result < 0)
        {
            throw new ArgumentException($"Failed to resolve offset for byte pattern {pattern}");
        }
        return result;
    }
    
    public static int GetOffset(ReadOnlySpan<byte> data, IBytePattern pattern)
    {
        var result = FindOffset(data, pattern);
        if (result < 0)
        {
            throw new ArgumentException($"Failed to resolve offset for byte pattern {pattern}");
        }
        return result;
    }

    /// <summary>
    /// One read of the full range serves every pattern, and offsets are counted from the start of
    /// the range. Patterns that are not found are left out of the result.
    /// </summary>
    public static IReadOnlyDictionary<IBytePattern, int> FindOffsets(IReadOnlyMemory memory, params IBytePattern[] patterns)
    {
        var bufferSize = memory.MemorySize;
        memory.Log.Trace(() => $"Trying to find {patterns.Length} patterns inside buffer of size={bufferSize}");
        var memoryPool = memory.Context.MemoryPool;
        var buffer = memoryPool.Rent(bufferSize);
        if (!memory.TryReadMemory(0, buffer.AsSpan(0, bufferSize)))
        {
            throw new ArgumentException($"Failed to read memory to offset={0}, size={bufferSize}");
        }

        var bufferSpan = buffer.AsSpan(0, bufferSize);
        try
        {
            return FindOffsets(bufferSpan, memory.Log, patterns);
        }
        finally
        {
            memoryPool.Return(buffer);
        }
    } 
    
    /// <summary>
    /// Single-pattern form of the same read-then-scan.
    /// </summary>
    public static int FindOffset(IReadOnlyMemory memory, IBytePattern pattern)
    {
        var bufferSize = memory.MemorySize;
        memory.Log.Debug(() => $"Trying to read buffer of size {bufferSize}");
        var memoryPool = memory.Context.MemoryPool;
        var buffer = memoryPool.Rent(bufferSize);
        if (!memory.TryReadMemory(0, buffer.AsSpan(0, bufferSize)))
        {
            throw new ArgumentException($"Failed to read memory to offset={0}, size={bufferSize}");
        }

        var bufferSpan = buffer.AsSpan(0, bufferSize);
        try
        {
            return FindOffset(bufferSpan, memory.Log, pattern);
        }
        finally
        {
            memoryPool.Return(buffer);
        }
    }

    public static int FindOffset(ReadOnlySpan<byte> data, IBytePattern pattern)
    {
        return FindOffset(data, null, pattern);
    } 
    
    /// <summary>
    /// Tries each start offset from 0 upward and returns the first match; the result is the raw
    /// match start, with StartOffset and PatternOffset not applied. When fewer than the pattern
    /// length of bytes remain, it returns -2 - offset, so a miss is always at most -2. For example,
    /// 10 bytes and a 4-byte pattern try offsets 0 to 6 and then return -9; empty data gives -2.
    /// </summary>
    private static int FindOffset(ReadOnlySpan<byte> data, IFluentLog log, IBytePattern pattern)
    {
        var patternBytes = pattern.Bytes;
        var offset = 0;

        if (pattern.Mask is null)
        {
            var plen = patternBytes.Length;
            // The current window is copied into a pooled scratch array before comparing, and the
            // array goes back to the shared pool in finally.
            var buffer = ArrayPool<byte>.Shared.Rent(plen);
            var span = buffer.AsSpan(0, plen);
            try
            {
                do
                {
                    var currdata = data[offset..];
                    var diff = currdata.Length - plen;
                    if (diff < 0)
                    {
                        return -2 - offset;
                    }

                    currdata[..plen].CopyTo(span);
                    if (span.SequenceEqual(patternBytes))
                    {
                        return offset;
                    }

                    offset++;
                } while (true);
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer);
            }
        }
        else
        {
            var mask = pattern.Mask;
            var plen = patternBytes.Length;

            do
            {
                var currdata = data[offset..];
                var diff = currdata.Length - plen;
                if (diff < 0)
                {
                    return -2 - offset;
                }

                var found = true;
                for (int j = 0; j < plen; j++)
                {
                    // A true mask entry is a wildcard, so that byte is not compared.
                    if (mask[j])
                    {
                        continue;
                    }

                    if (patternBytes[j] != currdata[j])
                    {
                        found = false;
                        break;
                    }
                }

                if (found)
                {
                    return offset;
                }

                offset++;
            } while (true);
        }
    }
    
    /// <summary>
    /// Patterns that are not found are dropped, so callers must check for the key.
    /// </summary>
    private static IReadOnlyDictionary<IBytePattern, int> FindOffsets(ReadOnlySpan<byte> data, IFluentLog log, params IBytePattern[] patterns)
    {
        var result = new Dictionary<IBytePattern, int>();
        log.Trace($"Offset search through data block, size={data.Length}");
        foreach (var bytePattern in patterns)
        {
            var value = FindOffset(data, log, bytePattern);
            if (value >= 0)
            {
                log.Trace(() => $"Pattern found {bytePattern}: offset=0x{value:X}");
                result[bytePattern] = value;
            }
        }

        return result;
    }

    public static string ReadNullTerminatedString(ReadOnlySpan<byte> span)
    {
        return ReadNullTerminatedString(span, System.Text.Encoding.ASCII);
    }
    public static string ReadNullTerminatedStringU(ReadOnlySpan<byte> span)
    {
        // Reinterprets the bytes as UTF-16 chars, and a trailing odd byte is ignored by the cast;
        // on a little-endian machine, 41 00 42 00 00 00 yields "AB".
        var chars = MemoryMarshal.Cast<byte, char>(span);
        var indexOfNullTerminator = chars.IndexOf('\0');
        if (indexOfNullTerminator < 0)
        {
            // Throws when no zero char is found, as the byte version does.
            throw new TordaLorException($"Value {span.ToString()} is not NULL-terminated string");
        }

        return new string(chars.Slice(0, indexOfNullTerminator));
    }
    
    /// <summary>
    /// Decodes only the bytes before the first zero byte; anything after it is ignored.
    /// </summary>
    public static string ReadNullTerminatedString(ReadOnlySpan<byte> span, System.Text.Encoding encoding)
    {
        var indexOfNullTerminator = span.IndexOf((byte) 0);
        if (indexOfNullTerminator < 0)
        {
            throw new TordaLorException($"Value {span.ToString()} is not NULL-terminated string");
        }

        return encoding.GetString(span.Slice(0, indexOfNullTerminator));
    }
}
