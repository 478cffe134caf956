/*
 * Extension methods that let callers search an IReadOnlyMemory for byte patterns directly by
 * forwarding to MemoryUtils, plus obsolete helpers kept for older call sites.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using TordaLor;

namespace LorraLia.Memory.Scaffolding;

public static class MemoryExtensions
{
    [Obsolete("Replaced with MemoryOfModule")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static IMemory Of(this IMemory memory, ProcessModuleInformation pmi)
    {
        // Builds a new accessor over the module's range that shares the existing context; any
        // memory that is not an IMemoryAccessor throws.
        if (memory is IMemoryAccessor memoryAccessor)
        {
            return MemoryAccessor.FromProcessMemory(memoryAccessor.Context, pmi.BaseAddress, pmi.Size);
        }
        throw new ArgumentOutOfRangeException($"Not supported: {memory}");
    }

    /// <summary>
    /// The Get methods throw when a pattern is missing; the Find methods instead return a negative
    /// offset or leave the pattern out of the dictionary.
    /// </summary>
    public static IReadOnlyDictionary<IBytePattern, int> GetOffsets(this IReadOnlyMemory m, params IBytePattern[] patterns)
    {
        return MemoryUtils.GetOffsets(m, patterns);
    }

    public static int GetOffset(this IReadOnlyMemory m, IBytePattern pattern)
    {
        return MemoryUtils.GetOffset(m, pattern);
    }
    
    public static IReadOnlyDictionary<IBytePattern, int> FindOffsets(this IReadOnlyMemory m, params IBytePattern[] patterns)
    {
        return MemoryUtils.FindOffsets(m, patterns);
    }

    public static int FindOffset(this IReadOnlyMemory m, IBytePattern pattern)
    {
        return MemoryUtils.FindOffset(m, pattern);
    }

    [Obsolete("Replaced with FindOffset")]
    public static long FindPattern(this IMemory m, IBytePattern pattern)
    {
        // Returns the int offset widened to long.
        return m.FindOffset(pattern);
    }
}
